/*
 * String helpers used by QASearchList. The Azerty and Qwerty ones read the characters that the
 * digit keys 1 to 0 give without Shift on an Azerty keyboard, and with Shift on a Qwerty one.
 */
using System.Linq;

namespace _cyneVo
{
    public static class StringExtensions
    {
        const string Digits = "1234567890";
        const string AzertyDigits = "&é\"'(-è_çà";
        const string QwertyDigits = "!@#$%^&*()";

        public static bool IsNumeric(this string s)
        {
            return !string.IsNullOrEmpty(s) && s.All(char.IsDigit);
        }

        public static string Left(this string s, int length)
        {
            return s.Substring(0, System.Math.Min(length, s.Length));
        }

        public static string Right(this string s, int length)
        {
            return s.Substring(s.Length - System.Math.Min(length, s.Length));
        }

        public static bool IsNumericAzerty(this string s)
        {
            return !string.IsNullOrEmpty(s) && s.All(c => AzertyDigits.IndexOf(c) >= 0);
        }

        public static bool IsNumericQwerty(this string s)
        {
            return !string.IsNullOrEmpty(s) && s.All(c => QwertyDigits.IndexOf(c) >= 0);
        }

        public static string ModifyAzerty(this string s)
        {
            return new string(s.Select(c => Digits[AzertyDigits.IndexOf(c)]).ToArray());
        }

        public static string ModifyQwerty(this string s)
        {
            return new string(s.Select(c => Digits[QwertyDigits.IndexOf(c)]).ToArray());
        }
    }
}
