/*
 * Implements the validation checks synchronously and wraps each result in a completed Task.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace DalvoVel.Helpers
{
    public class ValidationService : IValidationService
    {
        /// <summary>
        /// A South African ID number: 13 digits, starting with the date of birth (yyMMdd), ending with a Luhn check digit
        /// </summary>
        public Task<bool> SouthAfricanIDValidAsync(string idNumber)
        {
            if (idNumber == null || idNumber.Length != 13 || !idNumber.All(char.IsDigit))
                return Task.FromResult(false);

            // The first six digits must form a real date, e.g. "990230" fails because there is no
            // 30 February.
            if (!DateTime.TryParseExact(idNumber.Substring(0, 6), "yyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _))
                return Task.FromResult(false);

            int sum = 0;
            // Luhn check from the right: i=0 is the last digit, and every second digit going left
            // is doubled, with 9 subtracted when the result exceeds 9 (7 → 14 → 5). The total must
            // end in 0.
            for (int i = 0; i < 13; i++)
            {
                int digit = idNumber[12 - i] - '0';
                if (i % 2 == 1)
                {
                    digit *= 2;
                    if (digit > 9)
                        digit -= 9;
                }
                sum += digit;
            }
            return Task.FromResult(sum % 10 == 0);
        }

        public Task<bool> EmailValidAsync(string email)
        {
            if (string.IsNullOrWhiteSpace(email))
                return Task.FromResult(false);

            return Task.FromResult(Regex.IsMatch(email.Trim(), "^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,})+)$", RegexOptions.IgnoreCase));
        }
    }
}
