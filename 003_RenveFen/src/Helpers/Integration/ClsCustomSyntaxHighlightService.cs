/*
 * Produces syntax highlighting for a DevExpress rich-edit document by finding quoted spans and two
 * keyword lists, each drawn in its own colour. Execute and ForceExecute both build a fresh token
 * list through ParseTokens and hand it to the document. ParseTokens collects quoted spans first,
 * then whole-word matches of the first and second keyword lists. It skips any match that overlaps
 * a token already collected, so earlier categories win over later ones. After sorting,
 * AddPlainTextTokens fills the gaps with default-coloured tokens so the list runs from position 0
 * to the end of the document.
 */
using DevExpress.XtraRichEdit.API.Native;
using DevExpress.XtraRichEdit.Services;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using RenveFen.Tracer.Serilog;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Helpers.Integration
{
    public class ClsCustomSyntaxHighlightService : ISyntaxHighlightService
    {
        /// <summary>
        /// Shared by all instances; every method wraps its body in a using block on this logger for
        /// entry and exit tracing.
        /// </summary>
        private static LoggerAdapter ms_trace_logger = LogManagerAdapter.GetLogger(
                                                          typeof(ClsCustomSyntaxHighlightService)
                                                      );

        private readonly Document _document;

        private readonly SyntaxHighlightProperties _defaultSettings;
        private readonly SyntaxHighlightProperties _keywordSettings;
        private readonly SyntaxHighlightProperties _keyword2Settings;
        private readonly SyntaxHighlightProperties _stringSettings;
        private readonly string[] _keywords;
        private readonly string[] _keywords2;
        private readonly bool _vCaseSensitive;
        private readonly bool _vSearchQuotations;

        /// <summary>
        /// aColors must hold at least four entries: index 0 is plain text, 1 the first keyword
        /// list, 2 the second list and 3 quoted strings. Fewer entries make the constructor throw.
        /// </summary>
        public ClsCustomSyntaxHighlightService(Document document,
                                             string[] aKeywords,
                                             string[] aKeywords2,
                                             bool aCaseSensitive,
                                             IReadOnlyList<Color> aColors,
                                             bool aSearchQuotations)
        {
            using (ms_trace_logger.VoidEntryExitWithArguments(new { document, aKeywords, aKeywords2, aCaseSensitive, aColors, aSearchQuotations }))
            {
                _document = document;
                _keywords = aKeywords;
                _keywords2 = aKeywords2;
                _vCaseSensitive = aCaseSensitive;
                _vSearchQuotations = aSearchQuotations;

                _defaultSettings = new SyntaxHighlightProperties { ForeColor = aColors[0] };
                _keywordSettings = new SyntaxHighlightProperties { ForeColor = aColors[1] };
                _keyword2Settings = new SyntaxHighlightProperties { ForeColor = aColors[2] };
                _stringSettings = new SyntaxHighlightProperties { ForeColor = aColors[3] };
            }
        }

        private List<SyntaxHighlightToken> ParseTokens()
        {
            using (ms_trace_logger.ValueEntryExit())
            {
                try
                {
                    List<SyntaxHighlightToken> _retVal = new List<SyntaxHighlightToken>();
                    try
                    {
                        DocumentRange[] ranges;
                        // Single quotes are paired in document order: the 1st with the 2nd, the
                        // 3rd with the 4th, and so on. For example, quotes at 3 and 9 give a token
                        // starting at 3 with length 9 - 3 + 1 = 7, covering both quote marks. With
                        // an odd count, such as 3 quotes, 3 / 2 = 1 pair is made and the last
                        // quote stays plain.
                        if (_vSearchQuotations)
                        {
                            ranges = _document.FindAll("'", SearchOptions.None);
                            for (int i = 0; i <= ranges.Length / 2 - 1; i++)
                            {
                                _retVal.Add(new SyntaxHighlightToken(ranges[i * 2].Start.ToInt(),
                                                                     ranges[(i * 2) + 1].Start.ToInt() - ranges[i * 2].Start.ToInt() + 1,
                                                                     _stringSettings));
                            }
                        }

                        // The same whole-word search with the same case handling is used for both
                        // keyword lists. Because quoted spans are added first, a keyword inside
                        // quotes is never recoloured.
                        for (int i = 0; i <= _keywords.Length - 1; i++)
                        {
                            if (_vCaseSensitive)
                            {
                                ranges = _document.FindAll(_keywords[i], SearchOptions.CaseSensitive | SearchOptions.WholeWord);
                            }
                            else
                            {
                                ranges = _document.FindAll(_keywords[i], SearchOptions.WholeWord);
                            }

                            for (int j = 0; j <= ranges.Length - 1; j++)
                            {
                                // Overlap is checked against every token gathered so far,
                                // including those from this same list, so the first match to claim
                                // a position keeps it.
                                if (!IsRangeInTokens(ranges[j], _retVal))
                                {
                                    _retVal.Add(new SyntaxHighlightToken(ranges[j].Start.ToInt(), ranges[j].Length, _keywordSettings));
                                }
                            }
                        }

                        // These run after the first list, so a word found in both lists keeps the
                        // first list's colour.
                        for (int i = 0; i <= _keywords2.Length - 1; i++)
                        {
                            if (_vCaseSensitive)
                            {
                                ranges = _document.FindAll(_keywords2[i], SearchOptions.CaseSensitive | SearchOptions.WholeWord);
                            }
                            else
                            {
                                ranges = _document.FindAll(_keywords2[i], SearchOptions.WholeWord);
                            }

                            for (int j = 0; j <= ranges.Length - 1; j++)
                            {
                                if (!IsRangeInTokens(ranges[j], _retVal))
                                {
                                    _retVal.Add(new SyntaxHighlightToken(ranges[j].Start.ToInt(), ranges[j].Length, _keyword2Settings));
                                }
                            }
                        }

                        // AddPlainTextTokens derives each gap from neighbouring entries, so it
                        // needs the list ordered by start position at this point.
                        _retVal.Sort(new SyntaxHighlightTokenComparer());
                        AddPlainTextTokens(_retVal);

                        return _retVal;
                    }
                    catch (Exception)
                    {
                        // If anything above throws, the tokens collected so far are returned
                        // without being sorted and without plain-text filler.
                        return _retVal;
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Expects a sorted list of non-overlapping tokens and turns n highlighted tokens into 2n +
        /// 1 entries. Gaps alternate with highlights: gap, token, gap, token, ..., gap. Example:
        /// tokens at 5 (length 3, end 8) and 12 (length 2, end 14) in a document ending at 20. The
        /// method inserts (0,5), then (8,4) at index 2, then adds (14,6). Adjacent tokens produce
        /// zero-length gaps.
        /// </summary>
        private void AddPlainTextTokens(List<SyntaxHighlightToken> tokens)
        {
            using (ms_trace_logger.VoidEntryExitWithArguments(new { tokens }))
            {
                try
                {
                    int count = tokens.Count;
                    // An empty list becomes one default token that spans the whole document.
                    if (count == 0)
                    {
                        // no highlighted tokens.
                        tokens.Add(new SyntaxHighlightToken(0,
                                                            _document.Range.End.ToInt(), /* Token length */
                                                            _defaultSettings));
                        return;
                    }

                    // the region between positions 0 and first highlighted token
                    tokens.Insert(0, new SyntaxHighlightToken(0,
                                                              tokens[0].Start /* Token Length */, _defaultSettings));
                    // regions between highlighted tokens
                    for (int ix = 1; ix <= count - 1; ix++)
                    {
                        // After each insert, the highlighted tokens sit at the odd indexes. Index
                        // ix*2 - 1 is the previous highlight and ix*2, before this insert, is the
                        // next one.
                        tokens.Insert(ix * 2, new SyntaxHighlightToken(tokens[ix * 2 - 1].End, /* Token start */
                                                                       tokens[ix * 2].Start - tokens[ix * 2 - 1].End, /* Token length */
                                                                       _defaultSettings));
                    }

                    // region between the last highlighted token and the end of the document
                    tokens.Add(new SyntaxHighlightToken(tokens[count * 2 - 1].End, /* Token start */
                                                        _document.Range.End.ToInt() - tokens[count * 2 - 1].End, /* Token length */
                                                        _defaultSettings));

                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Linear scan: each match found in the document is compared against the whole current
        /// list.
        /// </summary>
        private bool IsRangeInTokens(DocumentRange range, List<SyntaxHighlightToken> tokens)
        {
            using (ms_trace_logger.ValueEntryExitWithArguments(new { range, tokens }))
            {
                try
                {
                    bool _retVal = tokens.Any(t => IsIntersect(range, t));

                    return _retVal;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Treats the token as the half-open span [Start, End). It reports a hit when the range's
        /// first or last character falls inside that span.
        /// </summary>
        private static bool IsIntersect(DocumentRange range, SyntaxHighlightToken token)
        {
            using (ms_trace_logger.ValueEntryExitWithArguments(new { range, token }))
            {
                try
                {
                    int start = range.Start.ToInt();
                    // End is one past the last character, so subtracting 1 gives the last position
                    // inside the range. Example: a range at 10 with length 4 has End 14, so its
                    // last character is 13. That falls inside a token spanning 12 to 14.
                    int end = range.End.ToInt() - 1;

                    if (start >= token.Start && start < token.End)
                        return true;
                    if (end >= token.Start && end < token.End)
                        return true;
                    return false;
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        #region ISyntaxHighlightService
        /// <summary>
        /// Behaves exactly like Execute: it recomputes every token from the current document text.
        /// </summary>
        public void ForceExecute()
        {
            using (ms_trace_logger.VoidEntryExit())
            {
                try
                {
                    Execute();
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public void Execute()
        {
            using (ms_trace_logger.VoidEntryExit())
            {
                try
                {
                    try
                    {
                        // The token list is rebuilt from scratch on each call, so highlighting
                        // always reflects the document text at the time of the call.
                        _document.ApplySyntaxHighlight(ParseTokens());
                    }
                    catch (Exception)
                    {
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }


        #endregion
    }
}
