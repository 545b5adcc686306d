using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using PurchaseManager.DataStructures;

namespace PurchaseManager.Utilities
{
    /// <summary>
    /// Text helpers: currency and percent texts, the friendly names of the saved enum values
    /// (system type, mounting/installation type, age range, product type), unique values and file names.
    /// </summary>
    public static class StringUtilities
    {
        private static readonly CultureInfo _USCulture = CultureInfo.GetCultureInfo("en-US");
        private static readonly Random _Random = new Random();

        #region Currency and numbers

        /// <summary>
        /// 1234.5 gives "$1,234.50"; -500 gives "-$500.00".
        /// </summary>
        public static string ConvertToCurrencyText(double value)
        {
            return StringHelper.Numbers.ConvertToCurrencyText(value);
        }

        /// <summary>
        /// Formats a price as dollars with two decimals: 9500 gives "$9,500.00". A negative value is written
        /// in parentheses, "($500.00)", unless accountingNegative is false, which gives "-$500.00".
        /// </summary>
        public static string FormatCurrency(double value, bool accountingNegative = true)
        {
            if (value < 0 && accountingNegative)
                return value.ToString("$#,##0.00;($#,##0.00)", _USCulture);

            return StringHelper.Numbers.ConvertToCurrencyText(value);
        }

        /// <summary>
        /// "$1,234.50" gives 1234.5; "---", an empty text or a text that is no number gives 0.
        /// </summary>
        public static double GetDoubleFromCurrency(string currency)
        {
            return StringHelper.Numbers.GetDoubleFromCurrency(currency);
        }

        /// <summary>
        /// Reads the number in a text such as "10%", "$25.00" or " 7 "; a text without a number gives 0.
        /// </summary>
        public static double GetDoubleFromString(string text)
        {
            if (!double.TryParse(RemoveNonNumericCharacters(text), NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
                return 0;

            return value;
        }

        /// <summary>
        /// Keeps only the digits, the decimal point, a leading minus and the characters in keep:
        /// ("$1,250.00", "$") gives "$1250.00"; ("15 %", "%") gives "15%".
        /// </summary>
        public static string RemoveNonNumericCharacters(string text, string keep = "")
        {
            if (string.IsNullOrEmpty(text))
                return string.Empty;

            StringBuilder sb = new StringBuilder();
            foreach (char c in text)
            {
                if (char.IsDigit(c) || c == '.' || (c == '-' && sb.Length == 0) || keep.IndexOf(c) >= 0)
                    sb.Append(c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// A fraction as percent text with the given decimals: (0.035, 2) gives "3.50%".
        /// </summary>
        public static string ConvertToPercentText(double value, int decimals)
        {
            return (value * 100).ToString("F" + decimals, CultureInfo.InvariantCulture) + "%";
        }

        #endregion

        #region Friendly names of saved values

        /// <summary>
        /// "Age5_12" gives "5-12", "Age13plus" gives "13+"; an unknown value gives "---".
        /// </summary>
        public static string ConvertEnumAgeRangeToFriendly(string ageRange)
        {
            if (string.IsNullOrEmpty(ageRange) || !Enum.TryParse(ageRange, true, out eAgeRange range))
                return "---";

            return range.ToString().Substring(3).Replace("plus", "+").Replace("_", "-");
        }

        /// <summary>
        /// The age range as the design-services lists show it: "Age5_12" gives "5-12 Years", "Age6_23" gives
        /// "6-23 Months" (the only range in months); an unknown value gives "---".
        /// </summary>
        public static string ConvertDSEnumAgeRangeToFriendly(string ageRange)
        {
            string friendly = ConvertEnumAgeRangeToFriendly(ageRange);
            if (friendly == "---")
                return friendly;

            return friendly + (friendly == "6-23" ? " Months" : " Years");
        }

        /// <summary>
        /// The list text of an age range back to its saved value: "5-12 Years" or "5-12" gives "Age5_12",
        /// "13+ Years" gives "Age13plus"; an unknown text is returned as it is.
        /// </summary>
        public static string ConvertFriendlyAgeRangeToText(string friendly)
        {
            foreach (eAgeRange range in Enum.GetValues(typeof(eAgeRange)))
            {
                string name = ConvertEnumAgeRangeToFriendly(range.ToString());
                if (friendly == name || friendly == ConvertDSEnumAgeRangeToFriendly(range.ToString()))
                    return range.ToString();
            }
            return friendly;
        }

        /// <summary>
        /// "R5" gives "Round-5", "RV5" gives "Revolution" (the names of FieldConverter); an unknown value gives
        /// an empty text.
        /// </summary>
        public static string ConvertEnumSystemTypeToFriendly(string systemType)
        {
            if (string.IsNullOrEmpty(systemType) || !Enum.GetNames(typeof(eType)).Contains(systemType))
                return string.Empty;

            return FieldConverter.Instance.GetSystemTypeName(systemType);
        }

        /// <summary>
        /// The system type as the request lists show it ("Round-5", "Revolution", ...); an unknown value gives
        /// an empty text.
        /// </summary>
        public static string ConvertEnumSystemTypeToFriendlyPR(string systemType)
        {
            return ConvertEnumSystemTypeToFriendly(systemType);
        }

        /// <summary>
        /// The list text of a system type back to its saved value: "Round-5" gives "R5"; an unknown text is
        /// returned as it is.
        /// </summary>
        public static string ConvertFriendlySystemTypeToText(string friendly)
        {
            foreach (string name in Enum.GetNames(typeof(eType)))
            {
                if (FieldConverter.Instance.GetSystemTypeName(name) == friendly)
                    return name;
            }
            return friendly;
        }

        /// <summary>
        /// "In_Ground" gives "In-Ground", "Surface_Mount" gives "Surface Mount"; an unknown value gives "---".
        /// </summary>
        public static string ConvertEnumMountingTypeToFriendly(string mountingType)
        {
            switch ((mountingType ?? string.Empty).ToUpper())
            {
                case "IN_GROUND": return "In-Ground";
                case "SURFACE_MOUNT": return "Surface Mount";
                default: return "---";
            }
        }

        /// <summary>
        /// The installation type as the request lists show it: "In_Ground" gives "In-Ground Installation",
        /// "Surface_Mount" gives "Surface-Mount Installation", "In_Ground_Surface_Mount" gives
        /// "In-Ground &amp; Surface-Mount"; an unknown value gives an empty text.
        /// </summary>
        public static string ConvertEnumInstallationTypeToFriendly(string installationType)
        {
            switch ((installationType ?? string.Empty).ToUpper())
            {
                case "IN_GROUND": return "In-Ground Installation";
                case "SURFACE_MOUNT": return "Surface-Mount Installation";
                case "IN_GROUND_SURFACE_MOUNT": return "In-Ground & Surface-Mount";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// The mounting (installation) type as the request lists show it; see ConvertEnumInstallationTypeToFriendly.
        /// </summary>
        public static string ConvertEnumMountingTypeToFriendlyPR(string mountingType)
        {
            return ConvertEnumInstallationTypeToFriendly(mountingType);
        }

        /// <summary>
        /// The list text of an installation type back to its saved value: "In-Ground Installation" gives
        /// "In_Ground", "Surface-Mount Installation" gives "Surface_Mount", "In-Ground &amp; Surface-Mount" gives
        /// "In_Ground_Surface_Mount"; an unknown text is returned as it is.
        /// </summary>
        public static string ConvertFriendlyInstallationTypeToEnum(string friendly)
        {
            switch (friendly)
            {
                case "In-Ground Installation": return "In_Ground";
                case "Surface-Mount Installation": return "Surface_Mount";
                case "In-Ground & Surface-Mount": return "In_Ground_Surface_Mount";
                default: return friendly;
            }
        }

        /// <summary>
        /// "Site_Furnishings" gives "Site Furnishings" (the underscores of the product types stand for spaces).
        /// </summary>
        public static string ConvertEnumProductTypeToFriendly(string productType)
        {
            return (productType ?? string.Empty).Replace("_", " ");
        }

        #endregion

        #region Dates, files and unique values

        /// <summary>
        /// Reads a date text ("3/31/2020", "3/31/2020 4:05:00 PM", "2020-03-31"); a text that is no date gives DateTime.MinValue.
        /// </summary>
        public static DateTime ConvertStringToDateTime(string date)
        {
            return StringHelper.Strings.ConvertStringToDateTime(date);
        }

        /// <summary>
        /// The lines of a text file.
        /// </summary>
        public static List<string> ReadTxtListFromFile(string filepath)
        {
            return AES.ReadTxtListFromFile(filepath);
        }

        /// <summary>
        /// Replaces every instance of find (a regular expression) in input; with matchWholeWord only whole words.
        /// </summary>
        public static string SafeReplace(string input, string find, string replace, bool matchWholeWord)
        {
            string textToFind = matchWholeWord ? string.Format(@"\b{0}\b", find) : find;
            return Regex.Replace(input, textToFind, replace);
        }

        /// <summary>
        /// A value that names one purchase, proposal or back order, built from the given (server) time
        /// to the millisecond: 2024-03-05 14:07:09.123 gives "20240305140709123".
        /// </summary>
        public static string ReturnUniqueValue(DateTime time)
        {
            return time.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A random text of the given length drawn from the given characters.
        /// </summary>
        public static string CreateString(string characters, int length)
        {
            StringBuilder sb = new StringBuilder(length);
            lock (_Random)
            {
                for (int i = 0; i < length; i++)
                    sb.Append(characters[_Random.Next(characters.Length)]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// The name with every character that a file name can't hold replaced by "_"; with replaceSpaces
        /// the spaces too: ("Play Designer: 2", true) gives "Play_Designer__2".
        /// </summary>
        public static string ReturnSafeFileName(string name, bool replaceSpaces)
        {
            char[] invalid = Path.GetInvalidFileNameChars().Union("\\/:*?\"<>|").ToArray();
            StringBuilder sb = new StringBuilder(name.Length);
            foreach (char c in name)
                sb.Append(invalid.Contains(c) || (replaceSpaces && c == ' ') ? '_' : c);
            return sb.ToString();
        }

        #endregion
    }

    /// <summary>
    /// The extension forms of the StringUtilities methods: price.FormatCurrency(false), "$12.50".GetDoubleFromCurrency(), ...
    /// </summary>
    public static class StringUtilitiesExtensions
    {
        public static string ConvertToCurrencyText(this double value)
        {
            return StringUtilities.ConvertToCurrencyText(value);
        }

        public static string FormatCurrency(this double value, bool accountingNegative = true)
        {
            return StringUtilities.FormatCurrency(value, accountingNegative);
        }

        public static double GetDoubleFromCurrency(this string currency)
        {
            return StringUtilities.GetDoubleFromCurrency(currency);
        }

        public static DateTime ConvertStringToDateTime(this string date)
        {
            return StringUtilities.ConvertStringToDateTime(date);
        }
    }
}
