/*
 * Sends raw byte buffers, such as thermal ticket data, straight to a Windows printer through the
 * winspool.drv spooler API, and also looks up the default and installed printer names.
 * SendBytesToPrinter opens the printer, starts a document and a page, and writes the whole buffer
 * in a single WritePrinter call. It then unwinds in reverse order through nested finally blocks,
 * so each handle or document it opened is closed even on an early return. Spooler failures come
 * back as a false result with a French message in the error out parameter. GetDefaultPrinterName
 * also serves as the fallback when no printer name is given.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Telrilor.Caisse.Desktop.Devices
{
    /// <summary>
    /// Impression RAW sur imprimantes thermiques.
    /// Utilise l'API native winspool.drv pour acheminer les octets bruts vers
    /// le driver Windows sans transformation.
    /// </summary>
    internal static class RawPrinterHelper
    {
        /// <summary>
        /// Sequential Unicode layout matching the level-1 document info structure that
        /// StartDocPrinter reads; the three strings are marshalled as wide-character pointers in
        /// this exact field order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DOCINFOA
        {
            [MarshalAs(UnmanagedType.LPWStr)] public string pDocName;
            [MarshalAs(UnmanagedType.LPWStr)] public string pOutputFile;
            [MarshalAs(UnmanagedType.LPWStr)] public string pDataType;
        }

        /// <summary>
        /// The spooler entry points are bound with SetLastError, so Marshal.GetLastWin32Error can
        /// read the failure code right after a false return.
        /// </summary>
        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterW", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPWStr)] string szPrinter, out IntPtr hPrinter, IntPtr pd);

        [DllImport("winspool.Drv", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterW", SetLastError = true, CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, Int32 level, [In] DOCINFOA di);

        [DllImport("winspool.Drv", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.Drv", SetLastError = true, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes, Int32 dwCount, out Int32 dwWritten);

        [DllImport("winspool.drv", EntryPoint = "GetDefaultPrinterW", CharSet = CharSet.Unicode, SetLastError = true, ExactSpelling = true)]
        private static extern bool GetDefaultPrinter(StringBuilder pszBuffer, ref int pcchBuffer);

        public static string GetDefaultPrinterName()
        {
            // A first call with a null buffer only asks for the needed length, in characters
            // including the terminating null, which is written into size; if it stays zero there
            // is no default printer.
            int size = 0;
            GetDefaultPrinter(null, ref size);
            if (size <= 0) return null;
            var sb = new StringBuilder(size);
            // The second call fills the buffer sized by the first call; a false result here yields
            // null instead of a partial name.
            return GetDefaultPrinter(sb, ref size) ? sb.ToString() : null;
        }

        public static List<string> GetInstalledPrinters()
        {
            var names = new List<string>();
            try
            {
                // Blank names are skipped, and an exception while enumerating leaves the list
                // empty or partly filled rather than propagating.
                foreach (string p in System.Drawing.Printing.PrinterSettings.InstalledPrinters)
                    if (!string.IsNullOrWhiteSpace(p)) names.Add(p);
            }
            catch { /* system.drawing peut être absent */ }
            return names;
        }

        /// <summary>
        /// Returns true only when every byte of data reached the spooler; otherwise error holds the
        /// reason.
        /// </summary>
        public static bool SendBytesToPrinter(string printerName, byte[] data, out string error)
        {
            error = null;
            if (data == null || data.Length == 0)
            {
                error = "Aucune donnée à imprimer.";
                return false;
            }

            // An empty or whitespace name falls back to the Windows default printer.
            if (string.IsNullOrWhiteSpace(printerName))
            {
                printerName = GetDefaultPrinterName();
                if (string.IsNullOrEmpty(printerName))
                {
                    error = "Aucune imprimante par défaut configurée sur le poste.";
                    return false;
                }
            }

            IntPtr hPrinter;
            // The handle is only valid when this succeeds, which is why ClosePrinter sits in a
            // finally block entered after this check.
            if (!OpenPrinter(printerName, out hPrinter, IntPtr.Zero))
            {
                int err = Marshal.GetLastWin32Error();
                error = string.Format("OpenPrinter '{0}' échoué (Win32 err {1}).", printerName, err);
                return false;
            }

            try
            {
                // The RAW data type makes the spooler pass the bytes to the driver unchanged, and
                // pOutputFile stays null so nothing is redirected to a file.
                var docInfo = new DOCINFOA
                {
                    pDocName = "Telrilor Caisse Ticket",
                    pDataType = "RAW"
                };
                if (!StartDocPrinter(hPrinter, 1, docInfo))
                {
                    int err = Marshal.GetLastWin32Error();
                    error = string.Format("StartDocPrinter échoué (Win32 err {0}).", err);
                    return false;
                }

                try
                {
                    if (!StartPagePrinter(hPrinter))
                    {
                        int err = Marshal.GetLastWin32Error();
                        error = string.Format("StartPagePrinter échoué (Win32 err {0}).", err);
                        return false;
                    }

                    // WritePrinter takes a pointer, so the managed array is copied into unmanaged
                    // memory that the finally block below frees.
                    IntPtr pBytes = Marshal.AllocCoTaskMem(data.Length);
                    try
                    {
                        Marshal.Copy(data, 0, pBytes, data.Length);
                        int written;
                        if (!WritePrinter(hPrinter, pBytes, data.Length, out written))
                        {
                            int err = Marshal.GetLastWin32Error();
                            error = string.Format("WritePrinter échoué (Win32 err {0}).", err);
                            return false;
                        }
                        // Example: for a 120-byte ticket with written at 80, the message reads
                        // 80/120 octets envoyés and the call fails.
                        if (written != data.Length)
                        {
                            error = string.Format("WritePrinter partiel: {0}/{1} octets envoyés.", written, data.Length);
                            return false;
                        }
                    }
                    finally
                    {
                        Marshal.FreeCoTaskMem(pBytes);
                    }
                    EndPagePrinter(hPrinter);
                }
                finally
                {
                    // Runs on every exit once StartDocPrinter has succeeded, so the spooler job is
                    // always ended.
                    EndDocPrinter(hPrinter);
                }
            }
            finally
            {
                ClosePrinter(hPrinter);
            }
            return true;
        }
    }
}
