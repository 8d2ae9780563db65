/*
 * Pairs a result type with a regex and an optional predicate, and a string matches only when both
 * accept it.
 */
using System;
using System.Text.RegularExpressions;

namespace _cyneVo.Searches
{
    public class SearchTypeItem
    {
        public SearchTypeItem()
        {

        }
        public SearchTypeItem(ESfBarCodeType searchType, string description, string regex, Func<string, bool> FCheck = null)
        {
            this.SearchType = searchType;
            this.Description = description;
            this.Regex = regex;
            Check = FCheck;
        }
        public ESfBarCodeType SearchType { get; set; }
        public string Description { get; set; }

        public string Regex { get; set; }
        public bool IsMatch(string param)
        {
            // The pattern is recompiled on each call, and any anchoring comes only from the
            // pattern. A null Regex, as the parameterless constructor leaves it, makes this
            // constructor throw.
            var r = new Regex(Regex);
            if (r.Match(param).Success)
                return Check != null ? Check(param) : true;
            return false;
        }

        private readonly Func<string, bool> Check;
    }
}
