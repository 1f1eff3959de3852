using System;
using System.IO;
using Telrilor.Caisse.Desktop.Infrastructure;

namespace Telrilor.Caisse.Desktop.Devices.Transport
{
    /// <summary>
    /// Appends the raw ESC/POS bytes to one file beside the SQLite file, so that every send
    /// (every copy) is kept after the previous ones.
    /// </summary>
    public sealed class FileTransport : IPrinterTransport
    {
        public static string DumpPath
        {
            get { return Path.Combine(Path.GetDirectoryName(SqliteBootstrap.DatabasePath), "printer-dump.bin"); }
        }

        public bool Bidirectional { get { return false; } }

        public string Describe() { return "FILE: " + DumpPath; }

        public bool Send(byte[] data, out string error)
        {
            error = null;
            try
            {
                using (var fs = new FileStream(DumpPath, FileMode.Append, FileAccess.Write, FileShare.Read))
                    fs.Write(data, 0, data.Length);
                return true;
            }
            catch (Exception ex)
            {
                error = "FILE: " + ex.Message;
                return false;
            }
        }

        public PrinterStatus QueryStatus() { return PrinterStatus.Unknown; }

        public void Dispose() { }
    }
}
