using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace RenveFen.Utilities
{
    public static class RichTextExtensions
    {
        /// <summary>
        /// Destinations whose content is not document text (font and colour tables, styles,
        /// document info, pictures, and any "\*" destination).
        /// </summary>
        private static readonly HashSet<string> SkippedDestinations = new HashSet<string>
        {
            "fonttbl", "colortbl", "stylesheet", "info", "pict", "header", "footer", "headerl", "headerr",
            "footerl", "footerr", "object", "themedata", "colorschememapping", "latentstyles", "datastore",
            "xmlnstbl", "listtable", "listoverridetable", "rsidtbl", "generator", "mmathPr", "filetbl"
        };

        /// <summary>
        /// Plain text of a rich-text (RTF) string: paragraphs and line breaks become new lines,
        /// escaped and Unicode characters are decoded, formatting is dropped. Text that is not RTF
        /// is returned unchanged. Throws for null.
        /// </summary>
        public static string StripRichTextFormat(this string text)
        {
            if (text == null)
                throw new ArgumentNullException(nameof(text));
            // Leading whitespace is allowed. The check is ordinal and case-sensitive, so text
            // starting "{\RTF" is returned unchanged.
            if (!text.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal))
                return text;

            var output = new StringBuilder();
            // Per group: whether its content is skipped and how many characters follow a \u escape.
            var skipStack = new Stack<bool>();
            // This stack is pushed and popped together with skipStack, one entry per open group.
            var unicodeSkipStack = new Stack<int>();
            var skipping = false;
            var unicodeSkip = 1;
            var pendingSkip = 0;
            // Code page 1252 decodes \'hh until \ansicpg names another code page.
            var encoding = Encoding.GetEncoding(1252);
            var i = 0;

            while (i < text.Length)
            {
                var c = text[i];
                if (c == '{')
                {
                    skipStack.Push(skipping);
                    unicodeSkipStack.Push(unicodeSkip);
                    i++;
                    continue;
                }
                if (c == '}')
                {
                    // An unmatched '}' does not throw. It restores the defaults: not skipping, and
                    // one fallback character.
                    skipping = skipStack.Count > 0 && skipStack.Pop();
                    unicodeSkip = unicodeSkipStack.Count > 0 ? unicodeSkipStack.Pop() : 1;
                    i++;
                    continue;
                }
                // Raw line breaks in the source are not text. Only \par, \line, \sect and \page
                // produce new lines.
                if (c == '\r' || c == '\n')
                {
                    i++;
                    continue;
                }
                if (c != '\\')
                {
                    if (pendingSkip > 0)
                        pendingSkip--;
                    else if (!skipping)
                        output.Append(c);
                    i++;
                    continue;
                }

                // A control symbol or control word.
                i++;
                if (i >= text.Length)
                    break;
                var symbol = text[i];
                if (symbol == '\\' || symbol == '{' || symbol == '}')
                {
                    if (pendingSkip > 0)
                        pendingSkip--;
                    else if (!skipping)
                        output.Append(symbol);
                    i++;
                    continue;
                }
                // \* marks an optional destination. The rest of the enclosing group is skipped,
                // and the group's closing brace restores the outer state.
                if (symbol == '*')
                {
                    skipping = true;
                    i++;
                    continue;
                }
                if (symbol == '\'')
                {
                    // \'hh: a character in the document code page.
                    if (i + 2 < text.Length)
                    {
                        var hex = text.Substring(i + 1, 2);
                        // An unparsable hex pair still uses up one pending fallback character.
                        if (pendingSkip > 0)
                            pendingSkip--;
                        else if (!skipping && byte.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var b))
                            output.Append(encoding.GetString(new[] { b }));
                    }
                    i += 3;
                    continue;
                }
                // Any other control symbol, such as \- or \|, adds no text and leaves pendingSkip
                // unchanged.
                if (!char.IsLetter(symbol))
                {
                    // \~ non-breaking space, \- optional hyphen, \_ non-breaking hyphen.
                    if (!skipping)
                    {
                        if (symbol == '~') output.Append(' ');
                        else if (symbol == '_') output.Append('-');
                    }
                    i++;
                    continue;
                }

                var wordStart = i;
                while (i < text.Length && char.IsLetter(text[i]))
                    i++;
                var word = text.Substring(wordStart, i - wordStart);
                int? parameter = null;
                var parameterStart = i;
                if (i < text.Length && (text[i] == '-' || char.IsDigit(text[i])))
                {
                    i++;
                    while (i < text.Length && char.IsDigit(text[i]))
                        i++;
                    parameter = int.Parse(text.Substring(parameterStart, i - parameterStart), CultureInfo.InvariantCulture);
                }
                // A single space ends a control word and belongs to it.
                if (i < text.Length && text[i] == ' ')
                    i++;

                // A destination word starts skipping wherever it appears. Skipping stops when the
                // enclosing group closes.
                if (SkippedDestinations.Contains(word))
                {
                    skipping = true;
                    continue;
                }
                if (skipping)
                    continue;

                switch (word)
                {
                    case "par":
                    case "line":
                    case "sect":
                    case "page":
                        output.Append(Environment.NewLine);
                        break;
                    case "tab":
                        output.Append('\t');
                        break;
                    case "emdash":
                        output.Append('\u2014');
                        break;
                    case "endash":
                        output.Append('\u2013');
                        break;
                    case "bullet":
                        output.Append('\u2022');
                        break;
                    case "lquote":
                        output.Append('\u2018');
                        break;
                    case "rquote":
                        output.Append('\u2019');
                        break;
                    case "ldblquote":
                        output.Append('\u201C');
                        break;
                    case "rdblquote":
                        output.Append('\u201D');
                        break;
                    case "uc":
                        unicodeSkip = parameter ?? 1;
                        break;
                    case "u":
                        if (parameter.HasValue)
                        {
                            var code = parameter.Value < 0 ? parameter.Value + 65536 : parameter.Value;
                            output.Append((char)code);
                            // The next unicodeSkip characters are the fallback for non-Unicode
                            // readers and are dropped.
                            pendingSkip = unicodeSkip;
                        }
                        break;
                    case "ansicpg":
                        if (parameter.HasValue)
                        {
                            // An unknown or unsupported code page keeps the previous encoding.
                            try { encoding = Encoding.GetEncoding(parameter.Value); }
                            catch (ArgumentException) { }
                            catch (NotSupportedException) { }
                        }
                        break;
                }
            }

            // Trimming removes the new lines that \par and similar words add at the start or end.
            return output.ToString().Trim();
        }
    }
}
