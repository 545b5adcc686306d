using System;
using System.Globalization;

namespace StringHelper
{
    /// <summary>
    /// Currency texts: "$1,234.50" to and from numbers.
    /// </summary>
    public static class Numbers
    {
        private static readonly CultureInfo _USCulture = CultureInfo.GetCultureInfo("en-US");

        /// <summary>
        /// Formats a value as dollars with thousands separators and two decimals: 1234.5 gives "$1,234.50",
        /// -500 gives "-$500.00".
        /// </summary>
        public static string ConvertToCurrencyText(double value)
        {
            return value.ToString("$#,##0.00;-$#,##0.00", _USCulture);
        }

        /// <summary>
        /// Reads the number from a currency text: "$1,234.50" gives 1234.5, "-$500.00" and "($500.00)" give -500.
        /// An empty text, "---" or any text that is no number gives 0.
        /// </summary>
        public static double GetDoubleFromCurrency(string currency)
        {
            if (string.IsNullOrWhiteSpace(currency))
                return 0;

            string text = currency.Trim();
            bool negative = text.StartsWith("(") && text.EndsWith(")");
            text = text.Replace("(", string.Empty).Replace(")", string.Empty).Replace("$", string.Empty).Replace(",", string.Empty).Replace(" ", string.Empty);

            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                return 0;

            return negative ? -value : value;
        }
    }
}
