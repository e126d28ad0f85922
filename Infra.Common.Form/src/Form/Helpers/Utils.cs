using System.Text;
using System.Text.RegularExpressions;

namespace Infra.Common.Form.Helpers
{
    /// <summary>
    /// Checks for the values users type in: phone numbers, e-mail addresses, tax codes and
    /// passwords. Each check returns false for null.
    /// </summary>
    public static class Utils
    {
        private static readonly Regex PhoneRegex = new Regex(@"^(0|\+84)\d{9,10}$");
        private static readonly Regex EmailRegex =
            new Regex(@"^[A-Za-z0-9._%+\-]+@[A-Za-z0-9\-]+(\.[A-Za-z0-9\-]+)*\.[A-Za-z]{2,}$");
        private static readonly Regex TaxCodeRegex = new Regex(@"^\d{10}(-\d{3})?$");

        /// <summary>
        /// A Vietnamese phone number: 0 or +84 followed by 9 or 10 digits. Spaces, dots and dashes
        /// between the digits are ignored, so "090 123 4567" passes.
        /// </summary>
        public static bool IsPhoneNumber(this string phone)
        {
            if (phone == null)
            {
                return false;
            }
            var digits = Regex.Replace(phone.Trim(), @"[\s.\-]", "");
            return PhoneRegex.IsMatch(digits);
        }

        /// <summary>
        /// name@domain.tld, with no spaces; the address is checked as typed, without trimming.
        /// </summary>
        public static bool IsValidEmail(this string email)
        {
            return email != null && EmailRegex.IsMatch(email);
        }

        /// <summary>
        /// A tax code (mã số thuế): 10 digits, or 10 digits, a dash and a 3-digit branch number,
        /// e.g. 0101234567-001. Surrounding spaces are ignored.
        /// </summary>
        public static bool KiemTraMaSoThue(this string maSoThue)
        {
            return maSoThue != null && TaxCodeRegex.IsMatch(maSoThue.Trim());
        }

        /// <summary>
        /// A password with at least one letter and one digit and no spaces. The length (6 to 50)
        /// is checked separately by the callers.
        /// </summary>
        public static bool ValidatePassword(this string password)
        {
            if (string.IsNullOrEmpty(password))
            {
                return false;
            }
            bool hasLetter = false, hasDigit = false;
            foreach (var c in password)
            {
                if (char.IsWhiteSpace(c))
                {
                    return false;
                }
                if (char.IsLetter(c))
                {
                    hasLetter = true;
                }
                else if (char.IsDigit(c))
                {
                    hasDigit = true;
                }
            }
            return hasLetter && hasDigit;
        }

        /// <summary>
        /// Lower-case copy without Vietnamese accents ("Hà Nội" gives "ha noi", "Đà" gives "da").
        /// Every character maps to exactly one character, so offsets found in the copy are valid in
        /// the original. Null gives null.
        /// </summary>
        public static string RemoveUnicode(this string text)
        {
            if (text == null)
            {
                return null;
            }
            var sb = new StringBuilder(text.Length);
            foreach (var ch in text)
            {
                var c = char.ToLowerInvariant(ch);
                if (c == 'đ')
                {
                    sb.Append('d');
                    continue;
                }
                // The canonical decomposition puts the base letter first and the accents after it.
                sb.Append(c.ToString().Normalize(NormalizationForm.FormD)[0]);
            }
            return sb.ToString();
        }
    }
}
