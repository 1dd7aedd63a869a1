using System;
using System.Collections.Generic;

namespace Calculation.Controls.CodeEditor
{
    internal static class StringExtensions
    {
        /// <summary>
        /// The non-empty lines of a text, whatever its line breaks.
        /// </summary>
        public static List<string> GetLines(this string text)
        {
            return new List<string>(text.Split(new string[] { "\r\n", "\n", "\r" }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
