/*
 * Tests printer configuration as it is kept in the settings table. The cases cover loading saved
 * values, the defaults on a fresh or unreachable database, out-of-range values that are refused,
 * how the effective mode is chosen, and the file transport. That transport writes every copy to a
 * dump file beside the database. The Set helper writes values through ParametreService, and
 * PrinterConfig.Load reads them back.
 */
using System.IO;
using System.Linq;
using Telrilor.BusinessLogic.Services;
using Telrilor.Caisse.Desktop.Devices;
using Telrilor.Caisse.Desktop.Devices.Transport;
using Telrilor.Caisse.Desktop.Infrastructure;
using Xunit;

namespace Telrilor.Caisse.Tests
{
    // ThermalPrinter itself is not compiled here: its Preview mode calls TicketPreviewWindow (WPF).
    public class PrintingTests
    {
        /// <summary>
        /// Writes key/value pairs given as one flat list, with keys at even indexes and each value
        /// just after its key, all in one short-lived context; an odd count makes the last key
        /// index past the end and throw.
        /// </summary>
        private static void Set(params string[] keyValues)
        {
            using (var ctx = AppDbContextFactory.Create())
            {
                var svc = new ParametreService(ctx);
                for (int i = 0; i < keyValues.Length; i += 2)
                    Assert.True(svc.SetString(keyValues[i], keyValues[i + 1]).Success);
            }
        }

        [Fact]
        public void Saved_printer_settings_are_loaded_and_the_file_transport_keeps_every_copy()
        {
            using (TestDb.Create())
            {
                // The dump file is deleted before and after the test, so its content holds only
                // this test's copies.
                var dump = FileTransport.DumpPath;
                File.Delete(dump);
                try
                {
                    // The keys PrinterSettingsWindow.Apply writes, plus the File transport.
                    Set("PRINTER_MODE", "EscPos", "PRINTER_TARGET", "EPSON TM-T20III", "PRINTER_WIDTH", "48",
                        "PRINTER_COPIES", "2", "PRINTER_CUT", "false", "PRINTER_FOOTER", "Bonne journée",
                        "PRINTER_TRANSPORT", "file");
                    var cfg = PrinterConfig.Load();
                    Assert.Equal(PrinterMode.EscPos, cfg.EffectiveMode());
                    Assert.Equal("EPSON TM-T20III", cfg.TargetPrinter);
                    Assert.Equal(48, cfg.Width);
                    Assert.Equal(2, cfg.Copies);
                    Assert.False(cfg.CutPaper);
                    Assert.Equal("Bonne journée", cfg.Footer);

                    // As ThermalPrinter.Emit does: one transport per copy.
                    var data = new byte[] { 0x1B, 0x40, 0x41, 0x0A, 0x1D, 0x56, 0x41, 0x03 };
                    // Each copy gets its own transport, so the file transport must append rather
                    // than overwrite.
                    for (int i = 0; i < cfg.Copies; i++)
                        using (var t = cfg.CreateTransport())
                        {
                            Assert.IsType<FileTransport>(t);
                            Assert.True(t.Send(data, out var err), err);
                        }
                    // The dump lives in the database's folder and holds the data repeated Copies
                    // times, here twice.
                    Assert.Equal(Path.GetDirectoryName(SqliteBootstrap.DatabasePath), Path.GetDirectoryName(dump));
                    Assert.Equal(data.Concat(data).ToArray(), File.ReadAllBytes(dump));
                }
                finally { File.Delete(dump); }
            }
        }

        [Fact]
        public void Defaults_apply_on_a_fresh_file_and_out_of_range_values_are_ignored()
        {
            using (TestDb.Create())
            {
                // A fresh file has no printer keys, so every field takes its default: Auto mode,
                // no target, the winspool transport, width 32, one copy, cutting on and the
                // standard footer.
                var d = PrinterConfig.Load();
                Assert.Equal(PrinterMode.Auto, d.Mode);
                Assert.Null(d.TargetPrinter);
                Assert.Equal(PrinterTransportKind.Winspool, d.Transport);
                Assert.False(d.DumpToFile);
                Assert.Equal(32, d.Width);
                Assert.Equal(1, d.Copies);
                Assert.True(d.CutPaper);
                Assert.Equal("Merci de votre visite", d.Footer);
                Assert.IsType<WinspoolTransport>(d.CreateTransport());

                // Every value here is unknown or out of range. The unknown mode and the blank
                // target fall back to their defaults, width 80 and 4 copies are refused, and "yes"
                // reads as false, not true. The empty footer is kept as empty and the default is
                // not restored.
                Set("PRINTER_MODE", "Laser", "PRINTER_TARGET", "  ", "PRINTER_WIDTH", "80", "PRINTER_COPIES", "4",
                    "PRINTER_CUT", "yes", "PRINTER_FOOTER", "");
                var c = PrinterConfig.Load();
                Assert.Equal(PrinterMode.Auto, c.Mode);
                Assert.Null(c.TargetPrinter);
                Assert.Equal(32, c.Width);
                Assert.Equal(1, c.Copies);
                Assert.False(c.CutPaper);
                Assert.Equal("", c.Footer);

                // Width 64 and 3 copies are accepted, so the refusals above come from range
                // checks.
                Set("PRINTER_WIDTH", "64", "PRINTER_COPIES", "3");
                var b = PrinterConfig.Load();
                Assert.Equal(64, b.Width);
                Assert.Equal(3, b.Copies);
            }
        }

        [Fact]
        public void Load_without_a_database_gives_the_defaults()
        {
            var old = SqliteBootstrap.DatabasePath;
            try
            {
                // With the database unreachable, Load must not throw and must return the defaults.
                SqliteBootstrap.DatabasePath = "/proc/no-such-dir/caisse.db";
                var c = PrinterConfig.Load();
                Assert.Equal(PrinterMode.Auto, c.Mode);
                Assert.Equal(32, c.Width);
                Assert.Equal("Merci de votre visite", c.Footer);
            }
            finally { SqliteBootstrap.DatabasePath = old; }
        }

        /// <summary>
        /// Auto resolves by target name: a virtual PDF printer gives Preview, a receipt printer
        /// model gives EscPos, no target and no default printer gives Preview, and None stays None.
        /// </summary>
        [Theory]
        [InlineData("Microsoft Print to PDF", PrinterMode.Auto, PrinterMode.Preview)]
        [InlineData("EPSON TM-T20III", PrinterMode.Auto, PrinterMode.EscPos)]
        [InlineData(null, PrinterMode.Auto, PrinterMode.Preview)] // no default printer here (no winspool)
        [InlineData(null, PrinterMode.None, PrinterMode.None)]
        public void Auto_prints_escpos_only_on_a_real_printer(string target, PrinterMode mode, PrinterMode expected)
        {
            Assert.Equal(expected, new PrinterConfig { Mode = mode, TargetPrinter = target }.EffectiveMode());
        }
    }
}
