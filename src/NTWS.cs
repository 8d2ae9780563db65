/*
 * Returns a fixed password string for the two-letter code given in pays, using a switch over
 * literal codes. Matching is exact and case-sensitive, so "fr" does not match "FR". Any code that
 * is not listed gives an empty string.
 */
using System;

namespace _cyneVo
{
    public static class NTWS
    {
        /// <summary>
        /// The method keeps no state, so each code always maps to the same string.
        /// </summary>
        public static String GetPasswordWS_By_Login(String pays)
            {

                switch (pays)
                    {

                        case "GR":
                            return "<PASSWORD_GR>";
                        case "RU":
                            return "<PASSWORD_RU>";
                        case "CH":
                            return "<PASSWORD_CH>";
                        case "CS":
                            return "<PASSWORD_CS>";
                        case "CJ":
                            return "<PASSWORD_CJ>";
                        case "AR":
                            return "<PASSWORD_AR>";
                        case "LU":
                            return "<PASSWORD_LU>";
                        case "LT":
                            return "<PASSWORD_LT>";
                        case "LS":
                            return "<PASSWORD_LS>";
                        case "FS":
                            return "<PASSWORD_FS>";
                        case "FT":
                            return "<PASSWORD_FT>";
                        case "FR":
                            return "<PASSWORD_FR>";
                        case "ES":
                            return "<PASSWORD_ES>";
                        case "PT":
                            return "<PASSWORD_PT>";
                        case "CL":
                            return "<PASSWORD_CL>";
                        case "BR":
                            return "<PASSWORD_BR>";
                        case "RO":
                            return "<PASSWORD_RO>";
                        case "IN":
                            return "<PASSWORD_IN>";
                        case "EG":
                            return "<PASSWORD_EG>";
                        case "CO":
                            return "<PASSWORD_CO>";
                        case "RS":
                            return "<PASSWORD_RS>";
                        case "AM":
                            return "<PASSWORD_AM>";
                        case "AT":
                            return "<PASSWORD_AT>";
                        case "CZ":
                            return "<PASSWORD_CZ>";
                        case "AU":
                            return "<PASSWORD_AU>";
                        case "HR":
                            return "<PASSWORD_HR>";
                        case "MM":
                            return "<PASSWORD_MM>";
                        case "PY":
                            return "<PASSWORD_PY>";
                        case "BE":
                            return "<PASSWORD_BE>";
                        case "TS":
                            return "<PASSWORD_TS>";
                        case "HU":
                            return "<PASSWORD_HU>";
                        case "SA":
                            return "<PASSWORD_SA>";
                        case "GE":
                            return "<PASSWORD_GE>";
                        case "AO":
                            return "<PASSWORD_AO>";
                        case "MK":
                            return "<PASSWORD_MK>";
                        case "AE":
                            return "<PASSWORD_AE>";
                        // A null pays also lands here, because a switch on a null string matches
                        // none of the case labels.
                        default:
                            return "";
                    }
                }
    }
}
