/*
 * Orders syntax-highlight tokens by ascending start position so they can be sorted.
 */
using System.Collections.Generic;
using DevExpress.XtraRichEdit.API.Native;
using RenveFen.Tracer.Serilog.Adapters;

namespace RenveFen.Client.Helpers.Integration {
    public class SyntaxHighlightTokenComparer : IComparer<SyntaxHighlightToken> {
        public int Compare(SyntaxHighlightToken x, SyntaxHighlightToken y) {
            // The difference is negative, zero or positive as the comparer requires; tokens with
            // the same start compare equal.
            return x.Start - y.Start;
        }

        private static readonly LoggerAdapter logger = LogManagerAdapter.GetLogger(typeof(SyntaxHighlightTokenComparer));
    }
}
