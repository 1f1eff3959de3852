/*
 * Writes rows to a delimited text file: an optional header line, then one line per row built from
 * the caller's cell projection, with each cell quoted only when it needs to be. Money and Num
 * format decimals with the invariant culture, so the decimal mark is '.' whatever the machine's
 * culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace Telrilor.Caisse.Desktop.Common
{
    
    public static class CsvExporter
    {
        
        /// <summary>
        /// Public and mutable: changing it affects every later call that passes no separator.
        /// </summary>
        public static char DefaultSeparator = ';';

        /// <summary>
        /// Overwrites any existing file and writes UTF-8 with a byte-order mark. A separator of
        /// '\0' means use DefaultSeparator. Returns the number of data rows, header excluded.
        /// </summary>
        public static int Write<T>(string path, IEnumerable<string> headers,
                                   IEnumerable<T> rows,
                                   Func<T, IEnumerable<string>> cellsOf,
                                   char separator = default(char))
        {
            if (path == null) throw new ArgumentNullException("path");
            if (separator == default(char)) separator = DefaultSeparator;

            int count = 0;
            var utf8Bom = new UTF8Encoding(true);
            using (var writer = new StreamWriter(path, false, utf8Bom))
            {
                if (headers != null)
                    writer.WriteLine(BuildLine(headers, separator));
                foreach (var row in rows)
                {
                    writer.WriteLine(BuildLine(cellsOf(row), separator));
                    count++;
                }
            }
            return count;
        }

        private static string BuildLine(IEnumerable<string> cells, char separator)
        {
            var sb = new StringBuilder();
            bool first = true;
            foreach (var c in cells)
            {
                if (!first) sb.Append(separator);
                sb.Append(Escape(c, separator));
                first = false;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Example with ';': a;b"c becomes "a;b""c", abc is written unchanged, and null becomes an
        /// empty cell.
        /// </summary>
        private static string Escape(string value, char separator)
        {
            if (value == null) return string.Empty;
            bool needsQuoting = value.IndexOf(separator) >= 0
                             || value.IndexOf('"') >= 0
                             || value.IndexOf('\n') >= 0
                             || value.IndexOf('\r') >= 0;
            if (!needsQuoting) return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Example: 12.5m gives "12.500", while Num gives "12.5" for 12.5m and "3" for 3m.
        /// </summary>
        public static string Money(decimal value)
        {
            return value.ToString("0.000", CultureInfo.InvariantCulture);
        }

        public static string Num(decimal value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }
}
