/*
 * Rewrites a code typed with the wrong leading characters by trying a fixed table of patterns.
 * Each QASearch gives a total length, a prefix length, a count of trailing characters to keep, the
 * replacement start and two alternative starts. ReplaceQAString takes the first pattern whose
 * length fits and whose middle part qualifies, rebuilds the prefix and converts the middle. Input
 * that is already numeric, or that matches no pattern, is returned unchanged.
 */
using System;
using System.Collections.Generic;

namespace _cyneVo
{
    public static class QASearchList
    {
        static List<QASearch> lst;

        static QASearchList()
        {
            lst = new List<QASearch>();
            lst.Add(new QASearch("", "", "", 5, 0));
            lst.Add(new QASearch("", "", "", 12, 0));
            lst.Add(new QASearch("-", "6", "_", 9, 1));
            lst.Add(new QASearch("/", "?", ":", 13, 3));
            // Example: a 13-character input that starts with "[" and whose 9 characters from index
            // 3 pass IsNumericAzerty becomes "[" + the 2 characters after "[" + ModifyAzerty of
            // those 9 + the last character.
            lst.Add(new QASearch("[", "{", "[", 13, 3,1));
            lst.Add(new QASearch("]", "}", "]", 10, 3));
            lst.Add(new QASearch("\\", "|", "\\", 21, 3));

        }
        public static string ReplaceQAString(string sqa)
        {
            if (sqa.IsNumeric())
                return sqa;

            string start;
            string inner;

            foreach (var item in lst)
            {

                start = sqa.Left(item.PrefixSize);

                // The length test comes first, so Substring only runs on strings of exactly
                // TotalSize. The middle part must not already be numeric.
                if (((sqa.Length == item.TotalSize) && (!(sqa.Substring(item.PrefixSize,
                            item.TotalSize - item.PrefixSize - item.TotalCharsIgnoredEnd)).IsNumeric())))
                        {
                            inner = (sqa.Substring(item.PrefixSize,
                                item.TotalSize - item.PrefixSize - item.TotalCharsIgnoredEnd));


                            // The AzStart check runs before the QwStart check, so a middle that
                            // satisfies both is converted with ModifyAzerty.
                            if ((inner.IsNumericAzerty()) && (start.StartsWith(item.AzStart)))
                            {

                                sqa = item.Start + start.Substring(item.AzStart.Length, item.PrefixSize - item.AzStart.Length)
                                    + inner.ModifyAzerty() + sqa.Right(item.TotalCharsIgnoredEnd);


                                return sqa;
                            }

                            if ((inner.IsNumericQwerty()) && (start.StartsWith(item.QwStart)))
                            {

                                sqa = item.Start + start.Substring(item.QwStart.Length, item.PrefixSize - item.QwStart.Length)
                                    + inner.ModifyQwerty() + sqa.Right(item.TotalCharsIgnoredEnd);


                                return sqa;
                            }
                        }
                    }
                    // Reached when no pattern matched, which returns the input as it came in.
                    return sqa;
            }

        }


    /// <summary>
    /// One row of the lookup table. Its fields are set once by the constructor.
    /// </summary>
    class QASearch
    {

        public string QwStart;
        public string AzStart;

        public string Start;

        public int TotalSize;
        public int PrefixSize;
        /// <summary>
        /// The number of trailing characters copied to the result unchanged and left out of the
        /// middle part; it defaults to 0.
        /// </summary>
        public int TotalCharsIgnoredEnd;

        public QASearch(string start, string qwStart, string azStart, int totalSize, int prefixSize, int totalCharsIgnoredEnd = 0)
        {
            this.QwStart = qwStart;
            this.AzStart = azStart;

            this.Start = start;

            this.TotalSize = totalSize;
            this.PrefixSize = prefixSize;
            this.TotalCharsIgnoredEnd = totalCharsIgnoredEnd;
        }

    }


}
