// Stand-in for the Arabic Support plugin: ArabicFixer (puts Arabic runs in display order; no letter shaping).
using System.Collections.Generic;
using System.Text;

namespace ArabicSupport
{
    public static class ArabicFixer
    {
        /// <summary>
        /// Returns the text in the order a left-to-right renderer must draw it: on each line every
        /// Arabic run (Arabic letters with the spaces, punctuation and numbers between and after
        /// them, and the closing brackets of the brackets it opens) is reversed, letters keeping
        /// their marks after them, numbers their digit order, and brackets mirrored. Other text is
        /// left as it is. Without showTashkeel the Arabic diacritics are dropped; with
        /// useHinduNumbers the digits of Arabic runs become Arabic-Indic digits.
        /// </summary>
        public static string Fix(string str, bool showTashkeel, bool useHinduNumbers)
        {
            if (string.IsNullOrEmpty(str))
                return str;
            string[] lines = str.Split('\n');
            for (int i = 0; i < lines.Length; i++)
                lines[i] = FixLine(lines[i], showTashkeel, useHinduNumbers);
            return string.Join("\n", lines);
        }

        private static string FixLine(string line, bool showTashkeel, bool useHinduNumbers)
        {
            StringBuilder text = new StringBuilder();
            foreach (char c in line)
            {
                if (showTashkeel || !IsTashkeel(c))
                    text.Append(c);
            }

            StringBuilder result = new StringBuilder();
            int i = 0;
            while (i < text.Length)
            {
                if (!IsArabic(text[i]))
                {
                    result.Append(text[i]);
                    i++;
                    continue;
                }
                // The run goes on through Arabic letters, digits and neutral characters, and ends at
                // its last Arabic letter or digit, or at the closing bracket of a bracket it opened.
                int end = i, open = 0;
                for (int j = i; j < text.Length && !IsOtherStrong(text[j]); j++)
                {
                    if ("([{<".IndexOf(text[j]) >= 0)
                        open++;
                    else if (")]}>".IndexOf(text[j]) >= 0 && open-- > 0)
                        end = j;
                    if (IsArabic(text[j]) || char.IsDigit(text[j]))
                        end = j;
                }
                result.Append(ReverseRun(text.ToString(i, end - i + 1), useHinduNumbers));
                i = end + 1;
            }
            return result.ToString();
        }

        private static string ReverseRun(string run, bool useHinduNumbers)
        {
            List<string> tokens = new List<string>();
            int i = 0;
            while (i < run.Length)
            {
                if (char.IsDigit(run[i]))
                {
                    // A number, with its decimal or thousands marks, keeps its left-to-right order.
                    int start = i;
                    while (i < run.Length && (char.IsDigit(run[i]) || ((run[i] == '.' || run[i] == ',') && i + 1 < run.Length && char.IsDigit(run[i + 1]))))
                        i++;
                    string number = run.Substring(start, i - start);
                    tokens.Add(useHinduNumbers ? ToHinduDigits(number) : number);
                }
                else
                {
                    // A letter keeps its marks (tashkeel) after it.
                    int start = i++;
                    while (i < run.Length && IsTashkeel(run[i]))
                        i++;
                    tokens.Add(Mirror(run[start]) + run.Substring(start + 1, i - start - 1));
                }
            }
            tokens.Reverse();
            return string.Concat(tokens);
        }

        private static string ToHinduDigits(string number)
        {
            StringBuilder digits = new StringBuilder();
            foreach (char c in number)
                digits.Append(c >= '0' && c <= '9' ? (char)('\u0660' + (c - '0')) : c);
            return digits.ToString();
        }

        private static char Mirror(char c)
        {
            switch (c)
            {
                case '(': return ')';
                case ')': return '(';
                case '[': return ']';
                case ']': return '[';
                case '{': return '}';
                case '}': return '{';
                case '<': return '>';
                case '>': return '<';
                default: return c;
            }
        }

        private static bool IsTashkeel(char c)
        {
            return (c >= '\u064B' && c <= '\u065F') || c == '\u0670';
        }

        private static bool IsArabic(char c)
        {
            return (c >= '\u0600' && c <= '\u06FF' && !(c >= '\u0660' && c <= '\u0669'))
                || (c >= '\u0750' && c <= '\u077F')
                || (c >= '\uFB50' && c <= '\uFDFF')
                || (c >= '\uFE70' && c <= '\uFEFF');
        }

        // Letters of other scripts, which end an Arabic run.
        private static bool IsOtherStrong(char c)
        {
            return char.IsLetter(c) && !IsArabic(c);
        }
    }
}
