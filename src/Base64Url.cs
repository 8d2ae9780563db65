/*
 * URL-safe Base64: '+' and '/' become '-' and '_', and the '=' padding is left out.
 */
using System;

namespace _cyneVo
{
    public static class Base64Url
    {
        public static string ToBase64ForUrlString(byte[] input)
        {
            return Convert.ToBase64String(input).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }

        public static byte[] FromBase64ForUrlString(string input)
        {
            string s = input.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }
    }
}
