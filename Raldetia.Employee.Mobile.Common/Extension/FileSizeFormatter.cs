/*
 * Formats a byte count with one decimal place and a unit suffix.
 */
namespace Raldetia.Employee.Mobile.Common.Extension
{
    public static class FileSizeFormatter
    {
        private static readonly string[] suffixes = new string[] { "Bytes", "KB", "MB", "GB", "TB", "PB" };

        public static string FormatSize(this long bytes)
        {
            var counter = 0;
            decimal number = bytes;
            // Divides while the rounded quotient is at least 1, so 1536 gives 1.5KB and 600
            // already gives 0.6KB.
            while (System.Math.Round(number / 1024) >= 1)
            {
                number = number / 1024;
                counter++;
            }
            return string.Format("{0:n1}{1}", number, suffixes[counter]);
        }
    }
}
