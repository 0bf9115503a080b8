/*
 * Checks an e-mail address in two steps. First, the text after the leftmost @ is converted to its
 * ASCII form with IdnMapping. Then the whole address is matched against a case-insensitive
 * pattern.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Weldemex.BI
{
    public static class Validator
    {
        /// <summary>
        /// Sprawdzenie czy dany adres email jest poprawny (jak Tool.IsValidEmail programu wysyłającego powiadomienia).
        /// </summary>
        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
                return false;
            try
            {
                // Domena w postaci ASCII (IdnMapping).
                email = Regex.Replace(email, @"(@)(.+)$", m => m.Groups[1].Value + new IdnMapping().GetAscii(m.Groups[2].Value));
            }
            catch (ArgumentException)
            {
                // A domain that IdnMapping rejects with ArgumentException makes the address
                // invalid.
                return false;
            }
            // The local part is either a quoted string or starts and ends with a letter or digit,
            // with no two dots in a row. The domain is a bracketed IPv4 address or dotted labels
            // ending in 2 to 17 letters or digits.
            return Regex.IsMatch(email,
                   @"^(?(\"")(\""[^\""]+?\""@)|(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                   @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]{2,17}))$",
                   RegexOptions.IgnoreCase);
        }
    }
}
