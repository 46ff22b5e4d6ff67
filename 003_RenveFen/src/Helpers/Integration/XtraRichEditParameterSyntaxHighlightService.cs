using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Services;
using RenveFen.Helpers.Integration.Parameters;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Integration
{

	/// <summary>
	/// Syntax highlighting service for Renvefen parameters encoded within rich text.
	/// </summary>
	public class XtraRichEditParameterSyntaxHighlightService : ISyntaxHighlightService
	{
		#region Fields & Constructors

		private static LoggerAdapter log = LogManagerAdapter.GetLogger(typeof(XtraRichEditParameterSyntaxHighlightService));

		/// <summary>
		/// The event raised on completion of parameter syntax parsing.
		/// </summary>
		public event EventHandler<ParsedTokensChangedEventArgs> ParsedTokensChanged;

		/// <summary>
		/// The document on which to perform the syntax highlighting.
		/// </summary>
		private readonly Document _document;

		/// <summary>
		/// Normal deafult document formatting.
		/// </summary>
		private readonly SyntaxHighlightProperties _defaultSettings = new SyntaxHighlightProperties
		{
			BackColor = Color.White
		};

		/// <summary>
		/// Formatting settings for known parameters.
		/// </summary>
		private readonly SyntaxHighlightProperties _knownParameterSettings = new SyntaxHighlightProperties
		{
			BackColor = Color.LightGreen,
			Underline = UnderlineType.None
		};

		/// <summary>
		/// Formatting settings for unknown parameters
		/// </summary>
		private readonly SyntaxHighlightProperties _unknownParameterSettings = new SyntaxHighlightProperties
		{
			BackColor = Color.LightCoral,
			Underline = UnderlineType.None
		};

		/// <summary>
		/// Formatting settings for known parameters with bad format strings.
		/// </summary>
		private readonly SyntaxHighlightProperties _badParameterFormatSettings = new SyntaxHighlightProperties
		{
			BackColor = Color.LightGreen,
			Underline = UnderlineType.Wave,
			UnderlineColor = Color.Red
		};

		private ParameterDelimiter _parameterDelimiter;
		/// <summary>
		/// Gets or sets the parameter delimiter. This delimiter is used during the syntax highlighting analysis.
		/// </summary>
		/// <value>
		/// The parameter delimiter.
		/// </value>
		public ParameterDelimiter ParameterDelimiter { get => _parameterDelimiter; set => _parameterDelimiter = value; }

		/// <summary>
		/// Initializes a new instance of the <see cref="XtraRichEditParameterSyntaxHighlightService"/> class.
		/// </summary>
		/// <param name="document">The document.</param>
		/// <param name="parameterDelimiter">The parameter delimiter.</param>
		public XtraRichEditParameterSyntaxHighlightService(Document document, ParameterDelimiter parameterDelimiter)
		{
			// The document is stored once here, and every parse reads from it.
			_document = document;
			ParameterDelimiter = parameterDelimiter;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Parses the RenveFen parameter tokens.
		/// </summary>
		/// <returns></returns>
		public List<SyntaxHighlightToken> ParseTokens()
		{
			var integrationSystemParameterRegistry = IntegrationSystemParameterRegistry.Instance;
			List<ParsedToken> parsedTokenList = new List<ParsedToken>();
			var tokensList = new List<SyntaxHighlightToken>();

			// Without a delimiter, no parameters are searched. The result is then only the single
			// plain token, and listeners get an empty list.
			if (ParameterDelimiter != null)
			{


				// Lookup the words with delimiters and note the start position
				var tokens = _document.FindAll(integrationSystemParameterRegistry.GetDelimiterRegex(ParameterDelimiter))
							.GetAsFrozen() as DocumentRange[];
				foreach (var token in tokens)
				{
					#region Process Token

					// The token text
					var parameterText = _document.GetText(token);

					// Get the parsed parameterStringList
					var parsedParameterInfoList = integrationSystemParameterRegistry.ParseParameterString(parameterText, ParameterDelimiter);
					
					// Nested ranges are not allowed. Only add the parsed token if it is not intersected by another parsedtoken
					if (!IsRangeInTokens(token, tokensList))
					{
						// Positions come from the frozen range, so they match the document at the
						// time of FindAll.
						parsedTokenList.Add(new ParsedToken(token.Start.ToInt(), token.Length, parameterText, parsedParameterInfoList));
					}
					#endregion
				}

				tokensList.AddRange(parsedTokenList.Select(parsedToken =>
				{
					// An unidentified parameter takes precedence, so the token turns red even when
					// it also has format errors.
					if (parsedToken.ParsedParameterInfos.Any(x => !x.ParameterIdentified))
						return new SyntaxHighlightToken(parsedToken.StartPosition, parsedToken.Length, _unknownParameterSettings);
					else
						return new SyntaxHighlightToken(parsedToken.StartPosition, parsedToken.Length, 
						parsedToken.HasErrors ? _badParameterFormatSettings : _knownParameterSettings);
				}));

				// Sort the parsed parameterStringList in case multiple words were matched. XtraRichEdit will not highlight out of order syntax tokens
				tokensList.Sort(new SyntaxHighlightTokenComparer());
			}

			// To correctly color words that are not formatted add one afor each parameter in the tokens list.
			AddPlainTextTokens(tokensList);

			// Raise the event
			OnRaiseParsedTokensChanged(new ParsedTokensChangedEventArgs(parsedTokenList.AsReadOnly()));

			return tokensList;
		}

		/// <summary>
		/// Called when [raise parsed tokens changed].
		/// </summary>
		/// <param name="e">The e.</param>
		protected virtual void OnRaiseParsedTokensChanged(ParsedTokensChangedEventArgs e)
		{
			ParsedTokensChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Inserts tokens with default formatting to correctly color words that are not formatted.
		/// </summary>
		/// <param name="tokens">The list of tokens to work with.</param>
		private void AddPlainTextTokens(IList<SyntaxHighlightToken> tokens)
		{
			// The original count is kept because every Insert grows the list. The loop indices
			// depend on the count before any plain tokens were added.
			int tokenCount = tokens.Count;

			// The spacing between tokens must be checked. Add tokens if any spacing is found
			if (tokenCount == 0)
			{
				// With no parameters, a single plain token covers the whole document from 0 to its
				// end.
				tokens.Add(new SyntaxHighlightToken(0, _document.Range.End.ToInt(), _defaultSettings));
			}
			else
			{
				// Check from the beginning (0) to the start of the first token
				tokens.Insert(0, new SyntaxHighlightToken(0, tokens[0].Start, _defaultSettings));

				// Check the space between tokens
				for (int i = 1; i < tokenCount; i++)
				{
					// tokens are in order (tokens[x-1].Start < tokens[x].Start) but not guranteed to be the end of the parent token.
					var emptySpace = tokens[i * 2].Start - tokens[i * 2 - 1].End;
					// Tokens and plain gaps alternate, so after i rounds the original token i sits
					// at index i*2 and the one before it ends at index i*2-1. For example, with
					// tokens (5,3) and (10,2): the first gap is (0,5), the gap at index 2 is (8,
					// 10-8=2), and the tail starts at 12.
					tokens.Insert(i * 2, new SyntaxHighlightToken(tokens[i * 2 - 1].End, emptySpace, _defaultSettings));
				}

				// Check from the end of the last token to the end of the document.
				int lastTokenIndex = tokenCount * 2 - 1;
				// This fills from the end of the last token to the end of the document. With a
				// last token (10,2) and a document end of 20, it adds (12,8).
				tokens.Add(new SyntaxHighlightToken(tokens[lastTokenIndex].End, _document.Range.End.ToInt() - tokens[lastTokenIndex].End, _defaultSettings));
			}

		}

		/// <summary>
		/// Determines whether range is in any of the tokens.
		/// </summary>
		/// <param name="range">The range.</param>
		/// <param name="tokens">The tokens.</param>
		/// <returns>
		///   <c>true</c> if [is range in tokens] [the specified range]; otherwise, <c>false</c>.
		/// </returns>
		private static bool IsRangeInTokens(DocumentRange range, List<SyntaxHighlightToken> tokens)
		{
			return tokens.Any(t => IsIntersect(range, t));
		}

		/// <summary>
		/// Determines whether the token intersects with the document range.  Signify the endpoints as 
		/// a0 - the startpoint of the document range, a1 - the endpoint of document range, 
		/// b0 - the startpoint of the token, and b1= the endpoint of the token.
		/// 
		/// To determmine whether the range is inside or interset several rules are made:
		///	Start token (Start of range is within the token)
		///		require: a0 >= b0, a0 < b1
		/// End token (End of range is within the token)
		///		require: a1 <= b1, a1 > b0
		/// Invalid Token (token inside parameter )
		///		require: a0 < b0, a1 > b1; the document range start is strictly smaller than the parameter start and the document range end is strictly larger than the parameter end
		/// If none applies there is no intersection
		/// 
		/// The range end is transformed into an inclusive endpoint before checking.
		/// </summary>
		/// <param name="range"></param>
		/// <param name="token"></param>
		/// <returns>True only if intersects, invalid tokens or if the range is fully inside, False otherwise</returns>
		private static bool IsIntersect(DocumentRange range, SyntaxHighlightToken token)
		{
			// Token endpoint inclusive targets
			int a = range.Start.ToInt();
			// DocumentRange.End is exclusive, so one is subtracted to get the last covered
			// position. For example, start 4 and length 3 give a=4 and b=6.
			int b = range.End.ToInt() - 1;

			if (a >= token.Start && a < token.End)
			{
				return true; //Start token
			}

			if (b >= token.Start && b < token.End)
			{
				return true; // End token
			}

			// This catches a range that encloses the whole token, where neither of its endpoints
			// falls inside the token.
			if (a < token.Start &&
				b >= token.End)
			{
				return true; // Invalid token (token inside parameter )
			}

			return false;
		}

		/// <summary>
		/// Forces the execution of the syntax highlighting from outside the editor.
		/// </summary>
		public void ForceExecute()
		{
			// This is the same as Execute and exists so code outside the editor can rerun
			// highlighting.
			Execute();
		}

		/// <summary>
		/// Executes this instance.
		/// </summary>
		public void Execute()
		{
			// Apply the tokens produced by ParseTokens to the document
			_document.ApplySyntaxHighlight(ParseTokens());
		}

		#endregion



		#region EventArgs

		public class ParsedTokensChangedEventArgs
		{
			public ParsedTokensChangedEventArgs(IEnumerable<ParsedToken> parsedTokens)
			{
				ParsedTokens = parsedTokens;
			}

			public IEnumerable<ParsedToken> ParsedTokens { get; }
		}

		public class ParsedToken
		{
			public ParsedToken(int startPosition, int length, string rawText, IReadOnlyList<ParsedParameterInfo> parsedParameterInfos)
			{
				StartPosition = startPosition;
				Length = length;
				RawText = rawText;
				ParsedParameterInfos = parsedParameterInfos;

				// Determing errors
				var errorList = new List<string>();
				// Every failed check for a parameter adds its own message, so one parameter can
				// produce several errors.
				foreach(var parsedParameterInfo in ParsedParameterInfos)
				{
					if (!parsedParameterInfo.ParameterIdentified)
					{
						errorList.Add($"Parameter [{parsedParameterInfo.RawParameterName}] could not be identified.");
					}

					if (!parsedParameterInfo.IsValidFormatString)
					{
						errorList.AddRange(parsedParameterInfo.FormatStringValidationErrors);
					}

					if (!parsedParameterInfo.InputTypeValidated)
					{
						errorList.Add($"The input type for parameter [{parsedParameterInfo.RawParameterName}] is incompatible.");
					}

					// A null value means the format-string type was not checked, and that adds no
					// error.
					if (parsedParameterInfo.FormatStringTypeValidated.HasValue)
					{
						if (!parsedParameterInfo.FormatStringTypeValidated.Value)
						{
							errorList.Add($"The processing string is not compatible with the parameter.");
						}
					}
				}
				Errors = errorList.AsReadOnly();
			}

			public int StartPosition { get; }
			public int Length { get; }
			public string RawText { get; }
			public IReadOnlyList<ParsedParameterInfo> ParsedParameterInfos { get; }

			/// <summary>
			/// This comes from each parameter's own HasErrors flag and is not derived from the
			/// Errors list built in the constructor.
			/// </summary>
			public bool HasErrors => ParsedParameterInfos.Any(x => x.HasErrors);
			public IEnumerable<string> Errors { get; }
		}

		#endregion

	}
}
