/*
 * Highlights parameter placeholders in a rich-edit document. Every match of the delimiter regex
 * from the registry singleton is parsed into a ParsedToken, which gathers validation messages, and
 * then mapped to a colored highlight token by its most serious problem. The highlight tokens are
 * sorted and the gaps between them are filled with white plain-text tokens, so the result covers
 * the document from position 0 to its end. Execute applies this result to the document. Each parse
 * also raises ParsedTokensChanged, which passes the parsed tokens and their messages to
 * subscribers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Services;
using RenveFen.Client.Helpers.Integration.Parameters;

namespace RenveFen.Client.Helpers.Integration
{
    public class XtraRichEditParameterSyntaxHighlightService : ISyntaxHighlightService
    {
        /// <summary>
        /// Raised at the end of every ParseTokens call, including when no delimiter is set; in that
        /// case the token list is empty.
        /// </summary>
        public event EventHandler<ParsedTokensChangedEventArgs> ParsedTokensChanged;

        private readonly Document _document;

        /// <summary>
        /// May be null, in which case ParseTokens skips matching and the whole document gets the
        /// default white token.
        /// </summary>
        private ParameterDelimiter _parameterDelimiter;
        public ParameterDelimiter ParameterDelimiter
        {
            get => _parameterDelimiter;
            set => _parameterDelimiter = value;
        }

        public class ParsedTokensChangedEventArgs
        {
            public ParsedTokensChangedEventArgs(IEnumerable<ParsedToken> parsedTokens)
            {
                ParsedTokens = parsedTokens;
            }

            public IEnumerable<ParsedToken> ParsedTokens { get; }
        }

        /// <summary>
        /// One delimiter match: its position, raw text and per-parameter parse results, with the
        /// messages collected once in the constructor.
        /// </summary>
        public class ParsedToken
        {
            public ParsedToken(int startPosition, int length, string rawText,
                IReadOnlyList<ParsedParameterInfo> parsedParameterInfos)
            {
                StartPosition = startPosition;
                Length = length;
                RawText = rawText;
                ParsedParameterInfos = parsedParameterInfos;

                var errors = new List<string>();

                // One parameter can add several messages; an unidentified parameter with a bad
                // format string adds the identification message plus all of its format-string
                // errors.
                foreach (var parsedParameterInfo in ParsedParameterInfos)
                {
                    if (!parsedParameterInfo.ParameterIdentified)
                    {
                        errors.Add($"Parameter [{parsedParameterInfo.RawParameterName}] could not be identified.");
                    }

                    if (!parsedParameterInfo.IsValidFormatString)
                    {
                        errors.AddRange(parsedParameterInfo.FormatStringValidationErrors);
                    }

                    if (!parsedParameterInfo.InputTypeValidated)
                    {
                        errors.Add($"The input type for parameter [{parsedParameterInfo.RawParameterName}] is incompatible.");
                    }

                    // Null means the format-string type was not checked, so only an explicit false
                    // adds a message.
                    if (parsedParameterInfo.FormatStringTypeValidated.HasValue)
                    {
                        if (!parsedParameterInfo.FormatStringTypeValidated.Value)
                        {
                            errors.Add("The processing string is not compatible with the parameter.");
                        }
                    }
                }

                Errors = errors.AsReadOnly();
            }

            public int StartPosition { get; }
            public int Length { get; }
            public string RawText { get; }
            public IReadOnlyList<ParsedParameterInfo> ParsedParameterInfos { get; }
            /// <summary>
            /// Evaluated from the parameter infos on each access rather than from Errors.
            /// </summary>
            public bool HasErrors => ParsedParameterInfos.Any(x => x.HasErrors);
            public IEnumerable<string> Errors { get; }
        }

        /// <summary>
        /// Used for the plain-text filler tokens between highlighted parameters.
        /// </summary>
        private readonly SyntaxHighlightProperties _defaultSettings = new SyntaxHighlightProperties
        {
            BackColor = Color.White
        };

        private readonly SyntaxHighlightProperties _knownParameterSettings = new SyntaxHighlightProperties
        {
            BackColor = Color.LightGreen,
            Underline = UnderlineType.None
        };

        private readonly SyntaxHighlightProperties _unknownParameterSettings = new SyntaxHighlightProperties
        {
            BackColor = Color.LightCoral,
            Underline = UnderlineType.None
        };

        /// <summary>
        /// Keeps the known-parameter green but adds a red wave underline, marking an identified
        /// parameter that still has errors.
        /// </summary>
        private readonly SyntaxHighlightProperties _badParameterFormatSettings = new SyntaxHighlightProperties
        {
            BackColor = Color.LightGreen,
            Underline = UnderlineType.Wave,
            UnderlineColor = Color.Red
        };

        public XtraRichEditParameterSyntaxHighlightService(Document document, ParameterDelimiter parameterDelimiter)
        {
            _document = document;
            ParameterDelimiter = parameterDelimiter;
        }

        /// <summary>
        /// Returns tokens ordered by position that cover the whole document.
        /// </summary>
        public List<SyntaxHighlightToken> ParseTokens()
        {
            IntegrationSystemParameterRegistry registry = IntegrationSystemParameterRegistry.Instance;
            var parsedTokens = new List<ParsedToken>();
            var parsedList = new List<SyntaxHighlightToken>();

            if (ParameterDelimiter != null)
            {
                foreach (var range in
                    _document.FindAll(registry.GetDelimiterRegex(ParameterDelimiter))
                        .GetAsFrozen() as DocumentRange[])
                {
                    var parameterString = _document.GetText(range);
                    var parsedParameterInfos = registry.ParseParameterString(parameterString, ParameterDelimiter);

                    if (!IsRangeInTokens(range, parsedList))
                    {
                        parsedTokens.Add(new ParsedToken(range.Start.ToInt(), range.Length, parameterString,
                            parsedParameterInfos));
                    }
                }

                parsedList.AddRange(parsedTokens.Select(parsedToken =>
                {
                    // An unidentified parameter takes priority: a token with one unknown and one
                    // malformed parameter is shown coral, not wave-underlined.
                    if (parsedToken.ParsedParameterInfos.Any(x => !x.ParameterIdentified))
                    {
                        return new SyntaxHighlightToken(parsedToken.StartPosition, parsedToken.Length,
                            _unknownParameterSettings);
                    }

                    if (parsedToken.HasErrors)
                    {
                        return new SyntaxHighlightToken(parsedToken.StartPosition, parsedToken.Length,
                            _badParameterFormatSettings);
                    }

                    return new SyntaxHighlightToken(parsedToken.StartPosition, parsedToken.Length,
                        _knownParameterSettings);
                }));

                // AddPlainTextTokens relies on this position ordering to compute the gaps between
                // tokens.
                parsedList.Sort(new SyntaxHighlightTokenComparer());
            }

            // Runs even with no delimiter, so the returned list always has at least one token.
            AddPlainTextTokens(parsedList);

            OnRaiseParsedTokensChanged(new ParsedTokensChangedEventArgs(parsedTokens.AsReadOnly()));

            return parsedList;
        }

        protected virtual void OnRaiseParsedTokensChanged(ParsedTokensChangedEventArgs e)
        {
            // Copying the delegate to a local means an unsubscribe between the null check and the
            // call cannot leave a null to invoke.
            EventHandler<ParsedTokensChangedEventArgs> handler = ParsedTokensChanged;

            if (handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Expects tokens sorted and non-overlapping. Example: highlights (5,len 3) and (12,len 3)
        /// in a document ending at 20 become (0,5), (5,3), (8,4), (12,3), (15,5).
        /// </summary>
        private void AddPlainTextTokens(IList<SyntaxHighlightToken> tokens)
        {
            int count = tokens.Count;

            if (count == 0)
            {
                // With no highlights, one plain token spans the entire document.
                tokens.Add(new SyntaxHighlightToken(0, _document.Range.End.ToInt(), _defaultSettings));
            }
            else
            {
                // Has zero length when the first highlight starts at position 0.
                tokens.Insert(0, new SyntaxHighlightToken(0, tokens[0].Start, _defaultSettings));

                // Each insertion shifts the originals, so at step i the original token i-1 sits at
                // index 2i-1 and original token i at 2i; the filler spans from the end of the
                // first to the start of the second, and its length is zero when the two are
                // adjacent.
                for (int i = 1; i < count; i++)
                    tokens.Insert(2 * i, new SyntaxHighlightToken(tokens[2 * i - 1].End, tokens[2 * i].Start - tokens[2 * i - 1].End, _defaultSettings));

                // After the loop the last original token is at index 2*count-1, and the trailing
                // filler runs from its end to the document end.
                tokens.Add(new SyntaxHighlightToken(tokens[2 * count - 1].End, _document.Range.End.ToInt() - tokens[2 * count - 1].End, _defaultSettings));
            }
        }

        private static bool IsRangeInTokens(DocumentRange range, List<SyntaxHighlightToken> tokens)
        {
            return tokens.Any(t => IsIntersect(range, t));
        }

        /// <summary>
        /// Returns true when the range and the token share any character, checking three cases: the
        /// range starts inside the token, the range ends inside it, or the range encloses it.
        /// </summary>
        private static bool IsIntersect(DocumentRange range, SyntaxHighlightToken token)
        {
            var start = range.Start.ToInt();

            if (start >= token.Start && start < token.End)
            {
                return true;
            }

            // Range end is exclusive, so subtracting one gives the last character; for a range
            // 3..7 and a token 5..9, the last character 6 falls inside the token.
            var end = range.End.ToInt() - 1;

            if (end >= token.Start && end < token.End)
            {
                return true;
            }

            // Catches a range that starts before the token and ends at or after its end, where
            // neither endpoint lies inside the token.
            if (start < token.Start && end >= token.End)
            {
                return true;
            }

            return false;
        }

        public void ForceExecute()
        {
            Execute();
        }

        public void Execute()
        {
            // Re-parses the whole document on every call before applying the highlighting.
            _document.ApplySyntaxHighlight(ParseTokens());
        }
    }
}
