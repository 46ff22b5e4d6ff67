/*
 * Static helpers for a PDF field designer: turning two corner points into a rectangle, copying
 * field definitions, finding names absent from a list, splitting a name into its text and trailing
 * digits, and scaling colour channels. GetUniqueName uses GetTextPartOfName to strip trailing
 * digits before appending a counter. The methods share no state.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using RenveFen.Utilities.PDFReports;
using RenveFen.Tracer.Serilog.Adapters;

namespace PDFPopulator
{
    public static class PDFDesignerUtils
    {
        /// <summary>
        /// Orders each coordinate pair so width and height are never negative, whichever corner
        /// comes first; for example (10,50) and (4,20) give Rectangle(4,20,6,30).
        /// </summary>
        public static Rectangle ValidRectangle(Point p1, Point p2)
        {
            int top;
            int bottom;
            int left;
            int right;
            if (p1.X >= p2.X)
            {
                left = p2.X;
                right = p1.X;
            }
            else
            {
                left = p1.X;
                right = p2.X;
            }
            if (p1.Y >= p2.Y)
            {
                top = p2.Y;
                bottom = p1.Y;
            }
            else
            {
                top = p1.Y;
                bottom = p2.Y;
            }

            return new Rectangle(left, top, right - left, bottom - top);
        }


        /// <summary>
        /// Only these five properties are set from the source.
        /// </summary>
        public static PDFFieldDefinition Clone(this PDFFieldDefinition fieldDefinition)
        {
            var copyField = new PDFFieldDefinition
            {
                Name = fieldDefinition.Name,
                PageNumber = fieldDefinition.PageNumber,
                Bounds = fieldDefinition.Bounds,
                DisplayValue = fieldDefinition.DisplayValue,
                FormatString = fieldDefinition.FormatString
            };

            return copyField;
        }

        public static string GetUniqueName(string name, List<string> Names)
        {
            string input;
            string result;
            string zero, repeated;
            int i;
            DateTime dt1, dt2;
            long diff;
            string sdiff;

            if (!Names.Contains(name))
            {
                result = name;
                return result;
            }
            // Trailing digits are dropped first, so for "Field3" the candidates are "Field01",
            // "Field02" and so on, not "Field301".
            input = GetTextPartOfName(name);
            GetNumberPartOfName(name);

            zero = "";
            // Tries suffixes 01 through 98 in order, and the first one not in Names is returned.
            for (i = 1; i < 99; i++)
            {
                zero = (input + i.ToString("00"));
                if (!Names.Contains(zero))
                {
                    result = zero;
                    return result;
                }
            }

            // When all 98 are taken, the suffix is the last four digits of the tick difference
            // between two separate reads of the clock, one shifted back a day.
            dt1 = DateTime.Now;
            dt2 = DateTime.Now.AddDays(-1);
            diff = dt1.Ticks - dt2.Ticks;
            sdiff = diff.ToString();
            i = sdiff.Length;
            repeated = sdiff.Substring(i - 4);
            result = input + repeated;

            return result;
        }

        /// <summary>
        /// Scans back from the end while characters are numeric, so "Box12" gives "Box", and an
        /// empty string gives "".
        /// </summary>
        public static string GetTextPartOfName(this string input)
        {
            var result = new Stack<Char>();
            int i;
            for (i = input.Length - 1; i >= 0; i--)
            {
                if (char.IsNumber(input[i]) == false)
                    break;
                result.Push(input[i]);
            }

            return input.Substring(0, input.Length - result.Count);
        }

        public static string GetNumberPartOfName(this string input)
        {
            // Popping order reverses the backward scan, so ToArray yields the digits in their
            // original order, such as "12" for "Box12".
            var result = new Stack<Char>();
            int i;
            for (i = input.Length - 1; i >= 0; i--)
            {
                if (char.IsNumber(input[i]) == false)
                    break;
                result.Push(input[i]);
            }

            return new string(result.ToArray());
        }

        /// <summary>
        /// Keeps alpha and multiplies each RGB channel, so 0.5 turns 200 into 100; a product
        /// outside 0 to 255 makes Color.FromArgb throw.
        /// </summary>
        public static Color TintColour(this Color color, float tintAmount)
        {
            return Color.FromArgb(color.A, (int)(color.R * tintAmount),
                (int)(color.G * tintAmount), (int)(color.B * tintAmount));
        }
    }
}
