/*
 * String helpers that reduce text to letters, digits and chosen characters, turn blank text into
 * null, and capitalize the first character.
 */
using System.Globalization;
using System.Linq;
using System.Text;

namespace Galtenex.Common
{
    public static class CommonTextHelper
    {
        public static string MakeSimpleSafe(this string text, char[] allowedChars)
        {
            // FormD splits an accented letter into its base letter and a combining mark, and the
            // mark is neither letter nor digit, so "é-1" with '-' allowed gives "e-1".
            return new string(text.Normalize(NormalizationForm.FormD)
                .Where(x => char.IsLetterOrDigit(x) || allowedChars.Contains(x))
                .ToArray());
        }

        public static string ConvertWhiteSpaceOrEmptyToNull(this string text)
        {
            return string.IsNullOrWhiteSpace(text) ? null : text;
        }

        public static string ToNameCase(string text)
        {
            // Only the first character changes, under the current culture, so "abc" gives "Abc"
            // and "aBC" gives "ABC".
            return string.IsNullOrEmpty(text) ? text : char.ToUpper(text[0], CultureInfo.CurrentCulture) + text.Substring(1);
        }
    }
}
