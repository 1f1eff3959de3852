/*
 * Defines the contract for a byte-level printer channel. It covers sending raw data with an error
 * message, reporting whether the link is bidirectional, and querying status.
 */
using System;

namespace Telrilor.Caisse.Desktop.Devices.Transport
{
    public interface IPrinterTransport : IDisposable
    {
        string Describe();
        /// <summary>
        /// Returns false on failure and puts the reason in error.
        /// </summary>
        bool Send(byte[] data, out string error);
        bool Bidirectional { get; }
        PrinterStatus QueryStatus();
    }

    public enum PrinterTransportKind
    {
        Winspool,
        Network,
        Serial,
        File
    }
}
