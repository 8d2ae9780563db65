/*
 * Classifies a scanned or typed search string by testing it against an ordered list of patterns
 * that the static constructor builds once.
 */
using System.Collections.Generic;

namespace _cyneVo.Searches
{
    public class SearchFactory
    {
        private static List<SearchTypeItem> SearchItems;
        public static ESfBarCodeType GetSearchType(string SearchString)
        {
            if (string.IsNullOrEmpty(SearchString)) return ESfBarCodeType.Vide;
            var result = ESfBarCodeType.B2BNom;
            // The first matching item wins, so list order decides. With no match B2BNom is
            // returned: "ABC" gives B2BNom, while "1234567" fails the 8-digit pattern and gives
            // Housse.
            foreach (var item in SearchItems)
            {
                if (item.IsMatch(SearchString)) return item.SearchType;
            }
            return result;
        }
        static SearchFactory()
        {
            SearchItems = new List<SearchTypeItem>();
            SearchItems.Add(new SearchTypeItem(ESfBarCodeType.B2BMiniTag_DigiTag, "8 chiffres (12345678)", @"^[0-9]{8}$"));
            SearchItems.Add(new SearchTypeItem(ESfBarCodeType.Housse, "7 Chiffres (1234567)", @"^[0-9]{7}$"));
            SearchItems.Add(new SearchTypeItem(ESfBarCodeType.B2Bepi, "#FR12345678", @"^\#[a-zA-Z]{2}[0-9]{8}$"));
            SearchItems.Add(new SearchTypeItem(ESfBarCodeType.HousseEPI, "#FR12345678", @"^\d{9}[e|E]$"));
        }
    }
}
