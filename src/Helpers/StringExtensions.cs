/*
 * String helper that keeps only the first character upper case.
 */
namespace DalvoVel.Helpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// "CAPE TOWN" => "Cape town"
        /// </summary>
        public static string ToUpperFirstCharacterOnly(this string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;

            // Uses the current culture's casing; a single character such as "a" becomes "A".
            return s.Substring(0, 1).ToUpper() + s.Substring(1).ToLower();
        }
    }
}
