/*
 * Text helpers for breaking text into fixed-width pieces and dropping spaces at a split point.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelvirio.ApplicationFramework.Shared.Helpers
{
    public class StringUtils
    {
        public static List<string> SplitMultiParts(string str, int numChars)
        {
            var result = new List<string>();
            // Splits on "\n" only, so a "\r" from Windows line endings stays at the end of a piece
            // and counts toward its length; empty lines are kept as empty strings.
            List<string> split = str.Split(new[] { "\n" }, StringSplitOptions.None).ToList();

            foreach (string single in split)
            {
                if (single.Length > numChars)
                {
                    // For example, "abcdefg" with numChars 3 yields "abc", "def" and "g"; Math.Min
                    // keeps the last chunk inside the string.
                    for (int i = 0; i < single.Length; i += numChars)
                    {
                        result.Add(single.Substring(i, Math.Min(numChars, single.Length - i)));
                    }
                }
                else
                {
                    result.Add(single);
                }
            }

            return result;
        }

        public static string HandleSpaces(string text, int splitLength)
        {
            // Removes each space found at index splitLength until another character moves into
            // that position, so "abc  de" with splitLength 3 becomes "abcde"; text no longer than
            // splitLength is returned unchanged.
            while (!string.IsNullOrEmpty(text) && text.Length > splitLength && text.Substring(splitLength, 1) == " ")
            {
                text = text.Remove(splitLength, 1);
            }
            return text;
        }

    }

}
