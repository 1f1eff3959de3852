/*
 * Parses typed amounts with comma or dot as decimal separator under invariant culture, so "2,5"
 * and "2.5" both give 2.5; blank input fails with zero.
 */
using System;
using System.Globalization;

namespace Telrilor.Caisse.Desktop.Common
{
    internal static class ModalHelpers
    {
        public static bool TryParseDecimal(string raw, out decimal value)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                value = 0m;
                return false;
            }
            return decimal.TryParse(raw.Trim().Replace(',', '.'), NumberStyles.Number,
                CultureInfo.InvariantCulture, out value);
        }
    }
}
