using System;
using System.Globalization;

namespace StringHelper
{
    /// <summary>
    /// Conversions of version, date and file size texts.
    /// </summary>
    public static class Strings
    {
        /// <summary>
        /// Turns a version text into its number by dropping the dots: "1.2.3" gives 123.
        /// </summary>
        public static int ConvertVersionToInt(string version)
        {
            return Int32.Parse(version.Trim().Replace(".", string.Empty), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Turns a version number into its text with a dot between the digits: 123 gives "1.2.3".
        /// </summary>
        public static string ConvertVersionIntToString(int number)
        {
            return string.Join(".", number.ToString(CultureInfo.InvariantCulture).ToCharArray());
        }

        /// <summary>
        /// Reads a date (and time) text as written in the US form ("3/31/2020", "3/31/2020 4:05:00 PM") or in
        /// ISO form ("2020-03-31"); an empty text or a text that is no date gives DateTime.MinValue.
        /// </summary>
        public static DateTime ConvertStringToDateTime(string date)
        {
            if (string.IsNullOrWhiteSpace(date))
                return DateTime.MinValue;

            if (DateTime.TryParse(date.Trim(), CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.AllowWhiteSpaces, out DateTime result))
                return result;

            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns a friendly text of a size in bytes: "512 Bytes", "12.5 KB", "3.25 MB".
        /// </summary>
        public static string GetFileSizeTextFromLength(double length)
        {
            if (Math.Round(length, 0) < 1000)
                return Math.Round(length, 2).ToString() + " Bytes";
            if (Math.Round(length * .001, 0) < 1000)
                return Math.Round(length * .001, 2).ToString() + " KB";
            return Math.Round(length * .000001, 2).ToString() + " MB";
        }
    }
}
