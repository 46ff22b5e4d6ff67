using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using NJsonSchema;
using RenveFen.Data;
using RenveFen.Data.JsonSchemas;
using RenveFen.Framework;

namespace RenveFen.Client.Helpers.Integration.Parameters
{
    /// <summary>
    /// Process-wide registry of placeholder delimiters, data object parameters, type processors and
    /// JSON schema registrations. Placeholders are looked up against all four when templates are
    /// parsed or resolved.
    /// </summary>
    public class IntegrationSystemParameterRegistry
    {
        #region Singleton Initialisation
        /// <summary>
        /// Lazy&lt;T&gt; defaults to thread-safe, run-once creation, so the default registrations
        /// happen once, on first access to Instance.
        /// </summary>
        private static readonly Lazy<IntegrationSystemParameterRegistry> Lazy =
            new Lazy<IntegrationSystemParameterRegistry>(() => new IntegrationSystemParameterRegistry());

        public static IntegrationSystemParameterRegistry Instance { get { return Lazy.Value; } }
        #endregion

        #region Pattern Constants
        /// <summary>
        /// A single-placeholder form with one identifier and an optional ":format". Register
        /// delimiters with DELIMITER_NEW_REGEX_PATTERN instead.
        /// </summary>
        private const string DELIMITER_REGEX_PATTERN = @"{0}(?<identifier>[\w\ ]+)(?::(?<formatString>.*))?{1}";
        private const string DELIMITER_REPEAT_PATTERN = @"(?<={0})\.(?={1})";
        /// <summary>
        /// Matches a chain of placeholders joined by '.', such as "[[Journal Object]].[[Some
        /// Field:fmt]]". Each link adds one capture to "identifier" and one to "formatString". The
        /// (?(:)...|(?&lt;formatString&gt;)) branch adds an empty formatString capture when a link
        /// has no ':'. That keeps both capture lists the same length, so index i gives the same
        /// link in each. {0} and {1} take the escaped start and end text. Atomic groups stop
        /// backtracking into a link once it has matched.
        /// </summary>
        private const string DELIMITER_NEW_REGEX_PATTERN =
            @"(?>(?<parameter>(?>{0}(?<identifier>(?>[\w\'\ \--[:]]+))(?(:):(?>(?<formatString>[^\]}}\r\n\t:]+))|(?<formatString>)){1})))(?:\.(?>(?<parameter>(?>{0}(?<identifier>(?>[\w\'\ \--[:]]+))(?(:):(?>(?<formatString>[^\]}}\r\n\t:]+))|(?<formatString>)){1}))))*";
        #endregion

        private readonly List<ParameterTypeProcessingObject> _typeProcessingRegistry;
        private readonly List<DataObjectParameter> _parameterRegistry;
        private readonly Dictionary<ParameterDelimiter, Regex> _delimiterRegistry;
        private readonly List<IJsonSchemaRegistration> _jsonSchemas;

        #region Constructor and Destructor
        /// <summary>
        /// Private so that Instance is the only way to get a registry. The collections must exist
        /// before InitialiseDefaultRegistry calls the Register methods.
        /// </summary>
        private IntegrationSystemParameterRegistry()
        {
            _typeProcessingRegistry = new List<ParameterTypeProcessingObject>();
            _parameterRegistry = new List<DataObjectParameter>();
            _delimiterRegistry = new Dictionary<ParameterDelimiter, Regex>();
            _jsonSchemas = new List<IJsonSchemaRegistration>();

            InitialiseDefaultRegistry();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Returns all of the currently registered parameter delimiters
        /// </summary>
        public IReadOnlyCollection<ParameterDelimiter> RegisteredParameterDelimiters => _delimiterRegistry.Keys.ToList().AsReadOnly();

        /// <summary>
        /// Returns the regular expression for the supplied parameter delimiter.
        /// </summary>
        /// <param name="parameterDelimiter">
        /// The parameter delimiter.
        /// </param>
        /// <returns>
        /// The <see cref="Regex"/>.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown if the delimiter's regex is not registered.
        /// </exception>
        public Regex GetDelimiterRegex(ParameterDelimiter parameterDelimiter)
        {
            // Keys are compared with ParameterDelimiter's own equality, the same check
            // RegisterDelimiter uses to refuse duplicates.
            if (_delimiterRegistry.ContainsKey(parameterDelimiter) == false)
                throw new ArgumentException("Delimiter not registered.");

            return _delimiterRegistry[parameterDelimiter];
        }

        /// <summary>
        /// Returns the JSON schema registered for the supplied <see cref="System.Type"/> if one exists in
        /// our registry.  Will return null if not.
        /// </summary>
        /// <param name="type">
        /// The <see cref="System.Type"/> to find.
        /// </param>
        /// <returns>
        /// The <see cref="JsonSchema"/> of the matching registration.
        /// </returns>
        public JsonSchema GetJsonSchemaForType(Type type)
        {
            // Registrations are unique per type and property, not per type alone, so a type with
            // several (Journal has one per credit and debit property) gives its first registration.
            var match = _jsonSchemas.FirstOrDefault(x => x.TargetType == type);
            return match?.Schema;
        }

        /// <summary>
        /// Returns all the recognised data parameters associated with the supplied data objects.
        /// </summary>
        /// <param name="dataObjects">
        /// The data objects.
        /// </param>
        /// <returns>
        /// The <see cref="IReadOnlyCollection{String}"/>.
        /// </returns>
        public IReadOnlyCollection<string> GetAvailableParameterIdentifiers(params object[] dataObjects)
        {
            // Types are matched exactly, so a derived type does not pick up its base type's
            // parameters. A null entry in dataObjects throws NullReferenceException here.
            var dataObjectTypes = dataObjects.Select(x => x.GetType()).ToList();
            var parameterIdentifers = _parameterRegistry.Where(x => dataObjectTypes.Contains(x.InputType)).Select(x => x.Identifier).ToList();
            // Schema-provided parameters come after the coded ones, in registration order.
            parameterIdentifers.AddRange(_jsonSchemas.Where(x => dataObjectTypes.Contains(x.TargetType)).SelectMany(x => x.AvailableDataParameters).Select(x => x.Identifier));

            return parameterIdentifers.AsReadOnly();
        }

        /// <summary>
        /// Returns all the recognised data parameter for display info associated with the supplied data objects.
        /// </summary>
        /// <param name="dataObjects">
        /// The data objects.
        /// </param>
        /// <returns>
        /// The <see cref="IReadOnlyCollection{ParameterDisplayInfo}"/>.
        /// </returns>
        public IReadOnlyCollection<ParameterDisplayInfo> GetAvailableParameterInfos(params object[] dataObjects)
        {
            // Same type filter and ordering as GetAvailableParameterIdentifiers, returning display
            // info instead of identifiers.
            var dataObjectTypes = dataObjects.Select(x => x.GetType()).ToList();
            var parameterInfos = _parameterRegistry.Where(x => dataObjectTypes.Contains(x.InputType)).Select(x => x.DisplayInfo).ToList();
            parameterInfos.AddRange(_jsonSchemas.Where(x => dataObjectTypes.Contains(x.TargetType)).SelectMany(x => x.AvailableDataParameters).Select(x => x.DisplayInfo));

            return parameterInfos.AsReadOnly();
        }

        /// <summary>
        /// Registers a type processing object with the registry.
        /// </summary>
        /// <param name="typeProcessingObject">
        /// The type processing object.
        /// </param>
        /// <param name="overrideExistingRegistration">
        /// Whether or not to override an existing type processing registration.
        /// </param>
        public void RegisterTypeProcessingObject(ParameterTypeProcessingObject typeProcessingObject, bool overrideExistingRegistration = false)
        {
            if (typeProcessingObject == null)
                throw new ArgumentNullException(nameof(typeProcessingObject));

            // There is at most one processor per InputType. Resolution and validation look it up
            // with SingleOrDefault and depend on that.
            var matchingTypeProcessingObject = _typeProcessingRegistry.SingleOrDefault(x => x.InputType == typeProcessingObject.InputType);
            if (matchingTypeProcessingObject != null)
            {
                if (overrideExistingRegistration == false)
                    throw new ArgumentException($"A type processing object has already been registered for that the type [{typeProcessingObject.InputType.Name}].  Please use the override flag if you wish to replace it.");

                // Replacing an entry removes it and appends the new one at the end of the list.
                _typeProcessingRegistry.Remove(matchingTypeProcessingObject);
            }

            _typeProcessingRegistry.Add(typeProcessingObject);
        }

        /// <summary>
        /// Registers a data object parameter with the registry.
        /// </summary>
        /// <param name="parameter">
        /// The data object parameter.
        /// </param>
        /// <param name="overrideExistingRegistration">
        /// Whether or not to override an existing data object registration.
        /// </param>
        public void RegisterDataObjectParameter(DataObjectParameter parameter, bool overrideExistingRegistration = false)
        {
            if (parameter == null)
                throw new ArgumentNullException(nameof(parameter));

            // The duplicate check is ordinal, but lookups ignore case. Two identifiers that differ
            // only in case would make the lookup's SingleOrDefault throw.
            var matchingParameter = _parameterRegistry.SingleOrDefault(x => x.Identifier == parameter.Identifier);
            if (matchingParameter != null)
            {
                if (overrideExistingRegistration == false)
                    throw new ArgumentException($"A parameter with the identifier [{parameter.Identifier}] has already been registered.  Please use the override flag if you wish to replace it.");

                _parameterRegistry.Remove(matchingParameter);
            }

            _parameterRegistry.Add(parameter);
        }

        /// <summary>
        /// Registers or updates a JSON schema registration.
        /// </summary>
        /// <param name="registration">
        /// The registration to add.
        /// </param>
        public void RegisterOrUpdateJsonSchema(IJsonSchemaRegistration registration)
        {
            if (registration == null)
                throw new ArgumentNullException(nameof(registration));

            // The key is TargetType plus TargetProperty, so one type can carry several schemas on
            // different properties.
            var match = _jsonSchemas.SingleOrDefault(x => x.TargetType == registration.TargetType &&
                                                          x.TargetProperty == registration.TargetProperty);

            if (match != null)
                _jsonSchemas.Remove(match);

            _jsonSchemas.Add(registration);
        }

        /// <summary>
        /// Registers a parameter delimiter with the registry.
        /// </summary>
        /// <param name="parameterDelimiter">
        /// The parameter delimiter.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the supplied parameter delimiter is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Thrown if the parameter delimiter is already registered.
        /// </exception>
        public void RegisterDelimiter(ParameterDelimiter parameterDelimiter)
        {
            if (parameterDelimiter == null)
                throw new ArgumentNullException(nameof(parameterDelimiter));

            // Refused rather than replaced, because the compiled Regex is stored against the
            // existing key.
            if (_delimiterRegistry.ContainsKey(parameterDelimiter))
                throw new ArgumentException("A functionally similar parameter delimiter has already been registered");

            // Escaping lets delimiters such as "[[" or "{{" match literally instead of as regex
            // syntax.
            _delimiterRegistry.Add(parameterDelimiter, new Regex(
                string.Format(DELIMITER_NEW_REGEX_PATTERN, Regex.Escape(parameterDelimiter.StartText), Regex.Escape(parameterDelimiter.EndText))));
        }

        /// <summary>
        /// Parses the newly regexed parameter string into a collection of usable Parameter objects.
        /// </summary>
        /// <param name="input">
        /// The input.
        /// </param>
        /// <param name="delimiter">
        /// The parameter delimiter.
        /// </param>
        /// <returns>
        /// The list of parsed parameter objects.
        /// </returns>
        public IReadOnlyList<ParsedParameterInfo> ParseParameterString(string input, ParameterDelimiter delimiter)
        {
            // Unlike ResolveParameters, a null delimiter is not checked first. Dictionary lookup
            // throws ArgumentNullException for it.
            if (_delimiterRegistry.ContainsKey(delimiter) == false)
                throw new ArgumentException("Unknown delimiter format");

            // Only the first chain in the input is parsed, and null means nothing matched. Callers
            // must tell null apart from an empty list.
            var match = _delimiterRegistry[delimiter].Match(input);
            if (match.Success == false)
            {
                //If this isn't a match, we return a null list.
                return null;
            }

            var parameters = new List<ParsedParameterInfo>();

            Type lastType = null;

            // Relies on the identifier and formatString capture lists being equal in length, as
            // the pattern guarantees.
            for (var i = 0; i < match.Groups["identifier"].Captures.Count; i++)
            {
                var identifier = match.Groups["identifier"].Captures[i].Value;
                var formatString = match.Groups["formatString"].Captures[i].Value;
                var hasFormat = string.IsNullOrEmpty(formatString) == false;

                // Coded parameters win over schema parameters with the same identifier. More than
                // one case-insensitive match in either source throws.
                var dataObjectParameter = _parameterRegistry.SingleOrDefault(x => string.Equals(x.Identifier, identifier, StringComparison.InvariantCultureIgnoreCase))
                                          ?? _jsonSchemas.SelectMany(x => x.AvailableDataParameters).SingleOrDefault(x =>
                                              string.Equals(x.Identifier, identifier, StringComparison.InvariantCultureIgnoreCase));

                // With no known parameter there is no output type, so lastType is left unchanged
                // and the next link is checked against the last known type.
                if (dataObjectParameter is null)
                {
                    //If we can't find a match, we don't have a specified input type and so we can't validate the format string
                    parameters.Add(new ParsedParameterInfo(identifier, false, formatString, new List<string>(), false, hasFormat ? false : (bool?)null));
                    continue;
                }

                // A link must take as input the type the previous link produced. The first link is
                // unrestricted.
                if (lastType != null && dataObjectParameter.InputType != lastType)
                {
                    //If we've supplied an unexpected input type, lets record it and continue to the next one
                    parameters.Add(new ParsedParameterInfo(identifier, true, formatString, new List<string>(), false, hasFormat ? false : (bool?)null));
                    continue;
                }

                // Without a format, the next link is checked against this parameter's output type.
                lastType = dataObjectParameter.OutputType;
                IEnumerable<string> validationError = new List<string>();

                //Once we've determined the output type, we can now do the formatting validation if we have a found match
                if (hasFormat)
                {
                    // The processor is chosen by the parameter's output type. A format on a type
                    // with no processor is reported as not valid.
                    var typeProcessingObject = _typeProcessingRegistry.SingleOrDefault(x => x.InputType == dataObjectParameter.OutputType);
                    if (typeProcessingObject == null)
                    {
                        parameters.Add(new ParsedParameterInfo(identifier, true, formatString, new List<string>(), true, false));
                        continue;
                    }

                    // A null result from the processor counts as no errors.
                    validationError = typeProcessingObject.ValidateFormatString(formatString) ?? new List<string>();
                    // A formatted link hands on the processor's output type, for example a
                    // formatted DateTime becoming a string.
                    lastType = typeProcessingObject.OutputType;
                }

                parameters.Add(new ParsedParameterInfo(identifier, true, formatString, validationError, true, hasFormat ? true : (bool?)null));
            }

            return parameters.AsReadOnly();
        }

        /// <summary>
        /// Attempts to resolve the parameters in the target string, iterating through the supplied collection of data objects.
        /// </summary>
        /// <param name="targetString">
        /// The target string.
        /// </param>
        /// <param name="delimiter">
        /// The parameter delimiter.
        /// </param>
        /// <param name="throwIfNotAllResolved">
        /// The flag indicating whether or not to throw an exception if we can't resolve all of the parameters.
        /// </param>
        /// <param name="dataObjects">
        /// The data objects.
        /// </param>
        /// <returns>
        /// The <see cref="T:System.String" />.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        /// Thrown if the supplied delimiter or collection of data objects is null.
        /// </exception>
        /// <exception cref="ArgumentException">
        /// Thrown if we can't match one of the parameters and the auto exception flag was set.
        /// </exception>
        public string ResolveParameters(string targetString, ParameterDelimiter delimiter, bool throwIfNotAllResolved = false, params object[] dataObjects)
        {
            // Checked before the argument checks, so an empty template returns empty even when the
            // delimiter or data objects are null.
            if (string.IsNullOrEmpty(targetString))
                return String.Empty;

            if (delimiter == null)
                throw new ArgumentNullException(nameof(delimiter));

            if (dataObjects == null)
                throw new ArgumentNullException(nameof(dataObjects));

            if (_delimiterRegistry.ContainsKey(delimiter) == false)
                throw new ArgumentException("Unknown delimiter format");

            var outputString = targetString;
            // Every chain in the template is resolved separately, left to right.
            var matches = _delimiterRegistry[delimiter].Matches(targetString);
            if (matches.Count == 0)
                return targetString;

            foreach (Match match in matches)
            {
                if (match.Success == false)
                {
                    if (throwIfNotAllResolved)
                        throw new ArgumentException("Cannot match one or more of the parameters.");

                    continue;
                }

                // currentType is null only for the first resolved link, which takes its value from
                // dataObjects. Later links take the previous value instead.
                Type currentType = null;
                object parameterValue = null;

                // When a link is skipped without throwing, parameterValue and currentType keep
                // what the last resolved link produced.
                for (var i = 0; i < match.Groups["identifier"].Captures.Count; i++)
                {
                    var identifier = match.Groups["identifier"].Captures[i].Value;
                    var formatString = match.Groups["formatString"].Captures[i].Value;
                    var isValueParameter = string.IsNullOrEmpty(formatString) == false;

                    // Same lookup rules as ParseParameterString: coded parameters first, with
                    // case-insensitive unique identifiers.
                    var dataObjectParameter = _parameterRegistry.SingleOrDefault(x => string.Equals(x.Identifier, identifier, StringComparison.InvariantCultureIgnoreCase))
                                              ?? _jsonSchemas.SelectMany(x => x.AvailableDataParameters).SingleOrDefault(x =>
                                                  string.Equals(x.Identifier, identifier, StringComparison.InvariantCultureIgnoreCase));

                    if (dataObjectParameter is null)
                    {
                        if (throwIfNotAllResolved)
                            throw new ArgumentException($"Cannot match parameter [{identifier}].");

                        continue;
                    }

                    //Now we try to find the object that relates to the current input type.
                    try
                    {
                        if (currentType != null)
                        {
                            if (dataObjectParameter.InputType != currentType)
                            {
                                if (throwIfNotAllResolved)
                                    throw new ArgumentException($"The input type for parameter [{identifier}] does not match the output type of the previous parameter.");

                                continue;
                            }

                            parameterValue = dataObjectParameter.ExtractParameterValue(parameterValue);
                        }
                        else
                        {
                            // Exact runtime type match. Exactly one data object of the input type
                            // must be supplied, or the link cannot be resolved.
                            var matchedObject = dataObjects.Where(x => x.GetType() == dataObjectParameter.InputType).ToList();
                            if (matchedObject.Count == 0)
                            {
                                if (throwIfNotAllResolved)
                                    throw new ArgumentException($"The input type for parameter [{identifier}] cannot be found in the data objects supplied.");

                                continue;
                            }

                            if (matchedObject.Count > 1)
                            {
                                if (throwIfNotAllResolved)
                                    throw new ArgumentException($"There are multiple data objects that match the input type for parameter [{identifier}].");

                                continue;
                            }

                            parameterValue = dataObjectParameter.ExtractParameterValue(matchedObject[0]);
                        }
                    }
                    catch (Exception e)
                    {
                        if (throwIfNotAllResolved)
                            throw new ArgumentException($"An error occurred trying to resolve the value for parameter [{identifier}].  The error was [{e.Message}].");

                        continue;
                    }

                    // Set only after a successful extract, so a failed link does not change the
                    // type the next link is checked against.
                    currentType = dataObjectParameter.OutputType;

                    if (isValueParameter)
                    {
                        var typeProcessingObject = _typeProcessingRegistry.SingleOrDefault(x => x.InputType == dataObjectParameter.OutputType);
                        if (typeProcessingObject == null)
                        {
                            if (throwIfNotAllResolved)
                                throw new ArgumentException($"A type processor for the parameter's output type [{dataObjectParameter.OutputType.Name}] cannot be found.");

                            continue;
                        }

                            try
                            {
                                // The format string is applied to the value extracted for this
                                // link, and the result becomes the value passed along the chain.
                                parameterValue = typeProcessingObject.ProcessParameter(parameterValue, formatString);
                            }
                            catch (Exception e)
                            {
                                if (throwIfNotAllResolved)
                                    throw new ArgumentException($"An error occurred trying to process the format string for [{formatString}].  The error was [{e.Message}].");

                                continue;
                            }

                        // The next link must accept the processor's output type, not the raw
                        // parameter type.
                        currentType = typeProcessingObject.OutputType;
                    }
                }

                // A chain that resolved nothing stays in the template as written. String.Replace
                // swaps every occurrence of the chain's text, so later identical chains have
                // already been replaced.
                if (parameterValue != null)
                    outputString = outputString.Replace(match.Value, parameterValue.ToString());
            }

            return outputString;
        }

        /// <summary>
        /// Searches the target string for unresolved parameters and returns the collection.
        /// </summary>
        /// <param name="targetString">
        /// The target string.
        /// </param>
        /// <param name="delimiter">
        /// The parameter delimiter.
        /// </param>
        /// <returns>
        /// The list of unresolved parameters.
        /// </returns>
        public IReadOnlyCollection<string> FindUnresolvedParameters(string targetString, ParameterDelimiter delimiter)
        {
            // Returns every placeholder chain the delimiter matches, whether or not it could be
            // resolved. It is normally run on text that has already been resolved.
            if (string.IsNullOrEmpty(targetString))
                return new List<string>();

            if (delimiter == null)
                throw new ArgumentNullException(nameof(delimiter));

            if (_delimiterRegistry.ContainsKey(delimiter) == false)
                throw new ArgumentException("Unknown delimiter format");

            return new List<string>(_delimiterRegistry[delimiter].Matches(targetString).Cast<Match>().Select(x => x.Value)).AsReadOnly();
        }

        /// <summary>
        /// Loads any available JSON schemas from the server.
        /// </summary>
        public void LoadJsonSchemasFromServer()
        {
            // Each reference code holds a JSON schema store. A null deserialisation result, for
            // example from an empty response, falls back to an empty store, so a registration is
            // always made.
            var endpoint = "Manager/GetReferenceCodeValue";
            var parameters = new Dictionary<string, object>();
            JsonSchemaStoreData jsonData;

            parameters.Add("ReferenceCode", "UserJsonSchemaData");
            jsonData = JsonConvert.DeserializeObject<JsonSchemaStoreData>(Utils.ServerPostCall<string>(endpoint, parameters)) ??
                       new JsonSchemaStoreData();
            
            // Registering again replaces the earlier schema for the same type and property, so
            // reloading refreshes rather than duplicates.
            RegisterOrUpdateJsonSchema(new JsonSchemaRegistration<User>(jsonData.GetSchema(), x => x.AdditionalData, nameof(User.AdditionalData)));

            parameters.Clear();
            parameters.Add("ReferenceCode", "AccountJsonSchemaData");
            jsonData = JsonConvert.DeserializeObject<JsonSchemaStoreData>(Utils.ServerPostCall<string>(endpoint, parameters)) ??
                       new JsonSchemaStoreData();
            
            RegisterOrUpdateJsonSchema(new JsonSchemaRegistration<AccountDetails>(jsonData.GetSchema(), account => account.AdditionalJsonData, nameof(AccountDetails.AdditionalJsonData)));

            parameters.Clear();
            parameters.Add("ReferenceCode", "JournalJsonSchemaDataCredit");
            jsonData = JsonConvert.DeserializeObject<JsonSchemaStoreData>(Utils.ServerPostCall<string>(endpoint, parameters)) ??
                       new JsonSchemaStoreData();
            
            // Journal gets two registrations, one per property, which stay separate because
            // TargetProperty differs.
            RegisterOrUpdateJsonSchema(new JsonSchemaRegistration<Journal>(jsonData.GetSchema(), account => account.AdditionalJsonDataCredit, nameof(Journal.AdditionalJsonDataCredit)));

            parameters.Clear();
            parameters.Add("ReferenceCode", "JournalJsonSchemaDataDebit");
            jsonData = JsonConvert.DeserializeObject<JsonSchemaStoreData>(Utils.ServerPostCall<string>(endpoint, parameters)) ??
                       new JsonSchemaStoreData();
            
            RegisterOrUpdateJsonSchema(new JsonSchemaRegistration<Journal>(jsonData.GetSchema(), account => account.AdditionalJsonDataDebit, nameof(Journal.AdditionalJsonDataDebit)));
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Initialises the default registry.
        /// </summary>
        private void InitialiseDefaultRegistry()
        {
            // These two delimiters must exist before any ParameterisedInputValue overload can find
            // its delimiter by display value.
            RegisterDelimiter(new ParameterDelimiter("[[", "]]"));
            RegisterDelimiter(new ParameterDelimiter("{{", "}}"));

            /* ------------------ *
             * CODED PARAMETERS
             * ------------------
             * It's important registering any new General parameters with a Prefix, so that any
             * JSON file parameters can't conflict with it.
             */
            RegisterDataObjectParameter(new GenericDataObjectParameter<TaxYearAndPeriodObject, DateTime>("Today's Date", tp => DateTime.Now));
            // Identifiers must stay unique ignoring case across coded and schema parameters, or
            // lookups will throw.
            RegisterDataObjectParameter(new GenericDataObjectParameter<Company, string>("Company Name", company => company.Name));
            RegisterDataObjectParameter(new GenericDataObjectParameter<Company, string>("Company Reference", company => company.CompanyReference));
            RegisterDataObjectParameter(new GenericDataObjectParameter<Journal, decimal>("Journal Amount", o => o.Amount));
            RegisterDataObjectParameter(new GenericDataObjectParameter<Journal, string>("Debit Journal Account Number", o => o.DebitAccountDetails.AccountNumber));
            RegisterDataObjectParameter(new GenericDataObjectParameter<Journal, string>("Credit Journal Account Number", o => o.CreditAccountDetails.AccountNumber));
            RegisterDataObjectParameter(new GenericDataObjectParameter<TaxYearAndPeriodObject, DateTime>("Tax Period End Date", tp => tp.TaxPeriod.EndDate));
            RegisterDataObjectParameter(new GenericDataObjectParameter<TaxYearAndPeriodObject, DateTime>("Tax Year End Date", tp => tp.TaxYear.EndDate));
            // Counts tax periods, inclusive, from the tax year's start month to the period's end
            // month. Start month 4 of year Y to end month 6 of year Y+1 gives 1*12 + (6-4) + 1 =
            // 15. Days are ignored.
            RegisterDataObjectParameter(new GenericDataObjectParameter<TaxYearAndPeriodObject, int>("Tax Period Count", taxYearAndPeriod =>
            {
                var (taxYearEndYear, taxYearEndMonth) = (taxYearAndPeriod.TaxYear.StartDate.Year, taxYearAndPeriod.TaxYear.StartDate.Month);
                var (taxPeriodEndYear, taxPeriodEndMonth) = (taxYearAndPeriod.TaxPeriod.EndDate.Year, taxYearAndPeriod.TaxPeriod.EndDate.Month);

                var yearMonthDifference = taxPeriodEndYear - taxYearEndYear;
                var monthDifference = taxPeriodEndMonth - taxYearEndMonth;

                return yearMonthDifference * 12 + monthDifference + 1;
            }));
            // Object-valued parameters are chain starting points, for example leading into schema
            // fields on AccountDetails. They have no type processor, so a format on them is
            // reported as not valid.
            RegisterDataObjectParameter(new GenericDataObjectParameter<Journal, AccountDetails>("Debit Account Details Object", journal => journal.DebitAccountDetails,
                new ParameterDisplayInfo("JSON Source Objects...", "Debit Account Details Object")));
            RegisterDataObjectParameter(new GenericDataObjectParameter<Journal, AccountDetails>("Credit Account Details Object", journal => journal.CreditAccountDetails,
                new ParameterDisplayInfo("JSON Source Objects...", "Credit Account Details Object")));
            // Identity parameter, so a chain can start from the Journal itself and go on to its
            // schema fields.
            RegisterDataObjectParameter(new GenericDataObjectParameter<Journal, Journal>("Journal Object", journal => journal,
                new ParameterDisplayInfo("JSON Source Objects...", "Journal Object")));

            // Only decimal and DateTime outputs accept format strings by default. Formats on
            // string and int parameters have no processor.
            RegisterTypeProcessingObject(new DecimalParameterTypeProcessingObject());
            RegisterTypeProcessingObject(new DateTimeParameterTypeProcessingObject());
        }

        /// <summary>
        /// Finds the registered or JSON schema data object parameter matching the supplied identifier.
        /// </summary>
        /// <param name="identifier">
        /// The parameter identifier.
        /// </param>
        /// <returns>
        /// The matching <see cref="DataObjectParameter"/>, or null if none is found.
        /// </returns>
        private DataObjectParameter FindDataObjectParameter(string identifier)
        {
            // The lookup that ParseParameterString and ResolveParameters also perform: coded
            // parameters first, and more than one case-insensitive match throws.
            return _parameterRegistry.SingleOrDefault(x => string.Equals(x.Identifier, identifier, StringComparison.InvariantCultureIgnoreCase))
                   ?? _jsonSchemas.SelectMany(x => x.AvailableDataParameters).SingleOrDefault(x =>
                       string.Equals(x.Identifier, identifier, StringComparison.InvariantCultureIgnoreCase));
        }
        #endregion

        /// <summary>
        /// Resolves the parameters.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="throwIfNotAllResolved">
        /// if set to <c>true</c> [throw if not all resolved].
        /// </param>
        /// <param name="dataObjects">
        /// The data objects.
        /// </param>
        /// <returns>
        /// The <see cref="string" />.
        /// </returns>
        public string ResolveParameters(ParameterisedInputValue value, bool throwIfNotAllResolved = false, params object[] dataObjects)
        {
            var rawValue = value.RawValue;
            // Single throws unless exactly one registered delimiter has this display value.
            var delimiter = _delimiterRegistry.Single(x => x.Key.DisplayValue == value.ParameterDelimiterUsed);
            
            return ResolveParameters(rawValue, delimiter.Key, throwIfNotAllResolved, dataObjects);
        }

        /// <summary>
        /// Finds the unresolved parameters.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The <see cref="IReadOnlyCollection{String}" />.
        /// </returns>
        public IReadOnlyCollection<string> FindUnresolvedParameters(ParameterisedInputValue value)
        {
            var rawValue = value.RawValue;
            // Same delimiter rule as the ResolveParameters overload: exactly one registered
            // delimiter must have the display value.
            var delimiter = _delimiterRegistry.Single(x => x.Key.DisplayValue == value.ParameterDelimiterUsed);
            
            return FindUnresolvedParameters(rawValue, delimiter.Key);
        }
    }

}
