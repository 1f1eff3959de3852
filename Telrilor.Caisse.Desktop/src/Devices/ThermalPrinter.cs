/*
 * Prints sale receipts, Z (end-of-shift) reports and a test page, and opens the cash drawer, using
 * a configuration loaded by PrinterConfig.Load on every public call. Each print method lets a
 * non-blank printer name override the configured target, copies width, cut, copies and footer into
 * static fields through ApplyLayout, then passes a render delegate to Emit. The render methods
 * describe the document once, through IDocSink calls only. Emit replays that description into an
 * ESC/POS byte stream sent over a transport, a one-page GDI+ print job, or plain text shown in a
 * preview window. The layout fields are shared static state, so a render reads whatever the most
 * recent ApplyLayout wrote, and public methods turn any exception into false plus an error string.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Telrilor.Caisse.Desktop.Devices.Transport;
using Telrilor.Caisse.Desktop.Infrastructure;
using Telrilor.Caisse.Desktop.Localization;
using Telrilor.Caisse.Desktop.Views.Modales;
using Telrilor.Models;

namespace Telrilor.Caisse.Desktop.Devices
{
    /// <summary>
    /// Impression tickets / tiroir / Ticket Z. Le layout du document est construit UNE
    /// fois (sinks EscPosSink / GdiDocSink / TextSink) puis ÉMIS selon PrinterConfig.
    /// </summary>
    public static class ThermalPrinter
    {
        #region Layout (appliqué depuis PrinterConfig)

        /// <summary>
        /// Column count for separators, truncation and right-aligned lines. ApplyLayout only
        /// replaces it with a configured width in 24..64, so an out-of-range width keeps the value
        /// from the previous call, which is 32 until a valid width is accepted.
        /// </summary>
        private static int TicketWidth = 32;
        /// <summary>
        /// Footer lines printed centred under receipts and on the test page. This single default
        /// line only lasts until ApplyLayout runs; after that, an empty configured footer means no
        /// footer at all.
        /// </summary>
        private static string[] _footerLines = new[] { Strings.Ticket_DefaultFooter };
        /// <summary>
        /// When false, the render methods skip Cut, so there is no cut command on ESC/POS and no
        /// dashed line in the text preview.
        /// </summary>
        private static bool _cutEnabled = true;
        /// <summary>
        /// Only displayed on the test page; Emit and PrintGraphical recompute the copy count from
        /// the configuration with the same 1..3 rule.
        /// </summary>
        private static int _copies = 1;

        /// <summary>
        /// A null configuration leaves all four fields unchanged. Copies outside 1..3 become 1. The
        /// footer is split on LF after CRLF is turned into LF, so "Merci\r\nA bientot" gives two
        /// lines. An empty line between two breaks is kept and prints as a blank line.
        /// </summary>
        private static void ApplyLayout(PrinterConfig cfg)
        {
            if (cfg == null) return;
            if (cfg.Width >= 24 && cfg.Width <= 64) TicketWidth = cfg.Width;
            _cutEnabled = cfg.CutPaper;
            _copies = (cfg.Copies >= 1 && cfg.Copies <= 3) ? cfg.Copies : 1;
            _footerLines = string.IsNullOrEmpty(cfg.Footer)
                ? new string[0]
                : cfg.Footer.Replace("\r\n", "\n").Split('\n');
        }
        #endregion

        #region Commandes ESC/POS

        /// <summary>
        /// These arrays are written byte for byte into the ESC/POS stream by EscPosSink and
        /// WriteCode128Barcode; DrawerKick is the only one sent on its own, by OpenCashDrawer.
        /// </summary>
        private static readonly byte[] InitPrinter = { 0x1B, 0x40 };
        private static readonly byte[] AlignLeft = { 0x1B, 0x61, 0x00 };
        private static readonly byte[] AlignCenter = { 0x1B, 0x61, 0x01 };
        private static readonly byte[] BoldOn = { 0x1B, 0x45, 0x01 };
        private static readonly byte[] BoldOff = { 0x1B, 0x45, 0x00 };
        private static readonly byte[] CutPaper = { 0x1D, 0x56, 0x41, 0x03 };
        private static readonly byte[] DrawerKick = { 0x1B, 0x70, 0x00, 0x19, 0xFA };
        // Code page CP858 (€ inclus) ; repli CP1252 géré dans ResolveEncoding.
        private static readonly byte[] CharTableCp858 = { 0x1B, 0x74, 0x13 };
        #endregion

        #region API publique

        /// <summary>
        /// Prints the receipt for one sale. A non-blank printerName overrides the configured target
        /// for this call, and any exception, database errors included, ends as false with
        /// "PrintTicket: " before the message.
        /// </summary>
        public static bool PrintTicket(int venteId, string printerName, out string error)
        {
            error = null;
            try
            {
                var config = PrinterConfig.Load();
                if (!string.IsNullOrWhiteSpace(printerName)) config.TargetPrinter = printerName;
                // Must run before rendering, because RenderTicket reads TicketWidth, _footerLines
                // and _cutEnabled from the static fields.
                ApplyLayout(config);

                var mode = config.EffectiveMode();
                // Mode None returns true with error still null, so callers see success although
                // nothing was printed.
                if (mode == PrinterMode.None) return true;

                VENTE vente;
                GENERAL_PARAMS gp;
                using (var ctx = AppDbContextFactory.Create())
                {
                    // Products, payments, customer and journal register are loaded eagerly because
                    // the entity is read after the context is disposed, when lazy loading could no
                    // longer reach the database.
                    vente = ctx.Set<VENTE>()
                        .Include(v => v.Articles.Select(a => a.PRODUIT))
                        .Include(v => v.PAIEMENTs)
                        .Include(v => v.TIER)
                        .Include(v => v.JOURNAL.CAISSE)
                        .FirstOrDefault(v => v.id == venteId);
                    // An unknown id returns false before anything is rendered.
                    if (vente == null) { error = "Vente introuvable id=" + venteId + "."; return false; }

                    // Only the first parameters row is read, untracked. It may be null, and
                    // RenderTicket then prints an empty business name and no logo.
                    gp = ctx.Set<GENERAL_PARAMS>().AsNoTracking().FirstOrDefault();
                }

                // The title names the preview window or the spooled document; Emit chooses how the
                // render delegate is replayed.
                return Emit(mode, config, "Ticket — " + vente.code,
                            k => RenderTicket(k, vente, gp), out error);
            }
            catch (Exception ex)
            {
                error = "PrintTicket: " + ex.Message;
                return false;
            }
        }

        /// <summary>Ouvre le tiroir-caisse (kick ESC/POS). Ignoré en mode Document/Preview.</summary>
        public static bool OpenCashDrawer(string printerName, out string error)
        {
            error = null;
            try
            {
                var config = PrinterConfig.Load();
                if (!string.IsNullOrWhiteSpace(printerName)) config.TargetPrinter = printerName;
                // Only ESC/POS mode sends the kick. Document, Preview and None return true without
                // touching any device, and no ApplyLayout is needed because nothing is rendered.
                if (config.EffectiveMode() != PrinterMode.EscPos) return true;

                // A fresh transport is opened for this one command and disposed afterwards; Send's
                // result and error are returned unchanged.
                using (var transport = config.CreateTransport())
                    return transport.Send(DrawerKick, out error);
            }
            catch (Exception ex)
            {
                error = "OpenCashDrawer: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Prints the Z report from a dictionary of string totals, plus the counted cash and the
        /// variance given by the caller. The variance is printed as passed and is not recomputed
        /// here.
        /// </summary>
        public static bool PrintZReport(Dictionary<string, string> recap, decimal cashCompte,
                                        decimal variance, string printerName, out string error)
        {
            error = null;
            try
            {
                // A null dictionary is rejected up front; missing or unparsable keys are handled
                // later and read as null or zero.
                if (recap == null) { error = "Récapitulatif Z indisponible."; return false; }

                var config = PrinterConfig.Load();
                if (!string.IsNullOrWhiteSpace(printerName)) config.TargetPrinter = printerName;
                ApplyLayout(config);

                var mode = config.EffectiveMode();
                if (mode == PrinterMode.None) return true;

                GENERAL_PARAMS gp = null;
                try
                {
                    // A failure reading the business parameters is swallowed and leaves gp null,
                    // so the report still prints, only without the logo and legal header lines.
                    using (var ctx = AppDbContextFactory.Create())
                        gp = ctx.Set<GENERAL_PARAMS>().AsNoTracking().FirstOrDefault();
                }
                catch { }

                // RenderZReport builds the same label again; here it only titles the preview
                // window or the spooled document.
                var zLabel = BuildZLabel(GetStr(recap, "ZNumber"), GetStr(recap, "FkCaisse"));
                return Emit(mode, config, "Ticket Z — " + zLabel,
                            k => RenderZReport(k, recap, cashCompte, variance, gp), out error);
            }
            catch (Exception ex)
            {
                error = "PrintZReport: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Prints a layout check page. Unlike PrintTicket and PrintZReport, mode None returns false
        /// with an explanatory error instead of silent success.
        /// </summary>
        public static bool TestPrint(string printerName, out string error)
        {
            error = null;
            try
            {
                var config = PrinterConfig.Load();
                if (!string.IsNullOrWhiteSpace(printerName)) config.TargetPrinter = printerName;
                ApplyLayout(config);

                var mode = config.EffectiveMode();
                if (mode == PrinterMode.None)
                {
                    error = "Mode d'impression = Désactivé (None) : rien à imprimer.";
                    return false;
                }

                byte[] logo = null;
                try
                {
                    // A database failure here is swallowed and leaves logo null; the test page
                    // then prints without it.
                    using (var ctx = AppDbContextFactory.Create())
                    {
                        var gp = ctx.Set<GENERAL_PARAMS>().AsNoTracking().FirstOrDefault();
                        if (gp != null) logo = gp.logo;
                    }
                }
                catch { }

                return Emit(mode, config, "Test impression", k =>
                {
                    // The logo goes before RenderTestPage, which re-centres on its own. EscPosSink
                    // draws nothing for it and TextSink shows a "[ logo ]" marker.
                    if (logo != null && logo.Length > 0)
                    {
                        k.Align(true);
                        k.Image(logo);
                    }
                    RenderTestPage(k);
                }, out error);
            }
            catch (Exception ex)
            {
                error = "TestPrint: " + ex.Message;
                return false;
            }
        }
        #endregion

        #region Émission par mode

        /// <summary>
        /// Aperçu : on rejoue le document dans un TextSink puis on affiche le texte dans
        /// la fenêtre d'aperçu. Document : GdiDocSink + PrintDocument. Escpos :
        /// EscPosSink + transport bloquant.
        /// </summary>
        private static bool Emit(PrinterMode mode, PrinterConfig config, string title,
                                 Action<IDocSink> render, out string error)
        {
            error = null;
            if (mode == PrinterMode.None) return true;

            // Preview renders once and ignores the copy count. Plain text loses bold, and barcodes
            // appear only as starred text.
            if (mode == PrinterMode.Preview)
            {
                var text = RenderToText(render);
                TicketPreviewWindow.ShowPreview(title, text);
                return true;
            }

            // Document mode hands the copy count to the spooler through PrinterSettings instead of
            // looping here.
            if (mode == PrinterMode.Document)
                return PrintGraphical(config, title, render, out error);

            // Escpos : on construit le flux une fois,
            // puis on l'écrit copies × fois.
            byte[] data = RenderToEscPos(render);
            // Copies 2 sends the same byte array twice; 0 or 5 falls back to one send.
            int copies = (config != null && config.Copies >= 1 && config.Copies <= 3) ? config.Copies : 1;
            for (int i = 0; i < copies; i++)
            {
                // Each copy opens and disposes its own transport. The first failed Send stops the
                // loop, so earlier copies are already printed and error holds that Send's message.
                using (var t = config.CreateTransport())
                    if (!t.Send(data, out error)) return false;
            }
            return true;
        }

        /// <summary>
        /// Spools one GDI+ page to the configured printer, or to the system default when the target
        /// is blank.
        /// </summary>
        private static bool PrintGraphical(PrinterConfig config, string title, Action<IDocSink> render, out string error)
        {
            error = null;
            try
            {
                using (var doc = new PrintDocument())
                {
                    doc.DocumentName = string.IsNullOrWhiteSpace(title) ? "Telrilor Ticket" : title;
                    if (!string.IsNullOrWhiteSpace(config.TargetPrinter))
                        doc.PrinterSettings.PrinterName = config.TargetPrinter;
                    // Same copy rule as the ESC/POS path: a value outside 1..3 gives one copy.
                    doc.PrinterSettings.Copies = (short)((config.Copies >= 1 && config.Copies <= 3) ? config.Copies : 1);
                    // Checked before Print so that a printer that is not installed gives this
                    // message naming the target.
                    if (!doc.PrinterSettings.IsValid)
                    {
                        error = "Imprimante introuvable : " + (config.TargetPrinter ?? "(par défaut)") + ".";
                        return false;
                    }

                    // Exceptions thrown while drawing are stored here instead of escaping the
                    // event handler, so Print can finish and the failure is reported afterwards as
                    // "Rendu document".
                    Exception drawEx = null;
                    PrintPageEventHandler handler = (s, e) =>
                    {
                        GdiDocSink sink = null;
                        try
                        {
                            // Content is laid out in a column 300 units wide from the top-left of
                            // the margin bounds, whatever the paper width; TicketWidth does not
                            // change this drawing width.
                            const float TargetWidth = 300f;
                            sink = new GdiDocSink(e.Graphics, e.MarginBounds.Left, e.MarginBounds.Top, TargetWidth);
                            render(sink);
                        }
                        catch (Exception ex)
                        {
                            drawEx = ex;
                        }
                        finally
                        {
                            if (sink != null) sink.Dispose();
                        }
                        // Everything is drawn on this single page; content taller than the page
                        // does not continue onto another one.
                        e.HasMorePages = false;
                    };
                    // The handler is removed in the finally below, so it is detached even when
                    // Print throws.
                    doc.PrintPage += handler;
                    try { doc.Print(); }
                    finally { doc.PrintPage -= handler; }

                    if (drawEx != null) { error = "Rendu document : " + drawEx.Message; return false; }
                    return true;
                }
            }
            catch (Exception ex)
            {
                error = "PrintGraphical: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Init is called here and not by the render methods, so every ESC/POS stream starts with
        /// the reset and code page commands before the first line. The encoding is resolved again
        /// on every call.
        /// </summary>
        private static byte[] RenderToEscPos(Action<IDocSink> build)
        {
            var sink = new EscPosSink(ResolveEncoding());
            sink.Init();
            build(sink);
            return sink.ToArray();
        }

        /// <summary>
        /// TextSink needs no Init; the returned string ends every line with LF.
        /// </summary>
        private static string RenderToText(Action<IDocSink> build)
        {
            var sink = new TextSink();
            build(sink);
            return sink.ToText();
        }
        #endregion

        #region Rendu — un seul "dessin" du document, réutilisé par tous les modes

        /// <summary>
        /// Alignment and bold are modal sink state, so each section sets them explicitly and sets
        /// them back to left and normal before the next one. Dropping a reset would carry centring
        /// or bold into the following section.
        /// </summary>
        private static void RenderTicket(IDocSink k, VENTE vente, GENERAL_PARAMS gp)
        {
            // ---- HEADER (centré) : logo puis nom commerce, en haut du ticket ----
            k.Align(center: true);
            if (gp != null && gp.logo != null && gp.logo.Length > 0) k.Image(gp.logo);

            k.Bold(true);
            k.Line(Truncate(gp != null ? gp.business_name : "", TicketWidth));
            k.Bold(false);

            k.Align(center: false);
            k.Line(Strings.Ticket_LabelTicket + vente.code);
            k.Line(Strings.Ticket_LabelDate + vente.date_vente.ToString("dd/MM/yyyy HH:mm"));
            if (vente.TIER != null && !string.IsNullOrEmpty(vente.TIER.nom))
                k.Line(Strings.Ticket_LabelClient + Truncate(vente.TIER.nom, TicketWidth - 9));
            k.Line(new string('-', TicketWidth));

            // ---- ITEMS ----
            foreach (var a in vente.Articles.OrderBy(x => x.numero))
            {
                var label = a.PRODUIT == null ? "" : (a.PRODUIT.libelle ?? "");
                // The item line is 16 + 1 + 3 + 1 + 10 = 31 characters and fits the default 32
                // columns. For example, "Eau" is padded to 16, quantity "2" is right-aligned in 3,
                // and amount 1.5 becomes "     1.500" in the current culture's format. This line
                // does not follow TicketWidth, and a quantity such as "1.500" widens it.
                var line = string.Format("{0,-16} {1,3} {2,10:0.000}",
                    Truncate(label, 16), FormatQte(a.quantite), a.montant);
                k.Line(line);
            }
            k.Line(new string('-', TicketWidth));

            // ---- TOTAUX ----
            k.Line(FormatRight(Strings.Ticket_Total, vente.total));
            // Discount and VAT lines appear only when the value is present and non-zero; total and
            // net to pay always print.
            if (vente.remise.HasValue && vente.remise.Value != 0)
                k.Line(FormatRight(Strings.Ticket_Remise, vente.remise.Value));
            if (vente.tva.HasValue && vente.tva.Value != 0)
                k.Line(FormatRight(Strings.Ticket_Tva, vente.tva.Value));
            k.Bold(true);
            k.Line(FormatRight(Strings.Ticket_NetAPayer, vente.netApayer));
            k.Bold(false);

            // ---- PAIEMENTS ----
            if (vente.PAIEMENTs != null && vente.PAIEMENTs.Count > 0)
            {
                k.Line(new string('-', TicketWidth));
                foreach (var p in vente.PAIEMENTs)
                    k.Line(FormatRight(p.mode ?? "?", p.montant));
            }

            // ---- FOOTER (centré) ----
            if (_footerLines.Length > 0)
            {
                // The blank separator line is written only when there is a footer.
                k.Line("");
                k.Align(center: true);
                foreach (var f in _footerLines) k.Line(Truncate(f, TicketWidth));
            }

            // ---- CODE-BARRES (VENTE.code) ----
            k.Line("");
            // An empty sale code prints no barcode, though the blank line above is written either
            // way.
            if (!string.IsNullOrEmpty(vente.code))
            {
                k.Align(center: true);
                k.Barcode(vente.code);
            }

            k.Align(center: false);
            // Three line feeds advance the paper past the last printed line before the optional
            // cut.
            k.Feed(3);
            if (_cutEnabled) k.Cut();
        }

        /// <summary>
        /// Every count and amount comes from the dictionary through GetInt and GetDec, so a missing
        /// or unparsable key prints 0 instead of failing. Counted cash and variance are printed
        /// exactly as passed.
        /// </summary>
        private static void RenderZReport(IDocSink k, Dictionary<string, string> recap, decimal cashCompte, decimal variance, GENERAL_PARAMS gp)
        {
            var zNumber = GetStr(recap, "ZNumber");
            var fkCaisse = GetStr(recap, "FkCaisse");
            var fond = GetDec(recap, "FondDeCaisse");
            var cash = GetDec(recap, "CashAmount");
            // Expected cash is opening fund plus cash sales: FondDeCaisse "100" and CashAmount
            // "250.5" give 350.500 on the expected-cash line.
            var attendu = fond + cash;
            var nbVentes = GetInt(recap, "SaleCount");
            var amtVentes = GetDec(recap, "SaleAmount");
            var nbAnnul = GetInt(recap, "CanceledSaleCount");
            var amtAnnul = GetDec(recap, "CanceledSaleAmount");
            var nbChq = GetInt(recap, "CheckCount");
            var amtChq = GetDec(recap, "CheckAmount");
            var amtCard = GetDec(recap, "CardAmount");
            var nbCpn = GetInt(recap, "CouponCount");
            var amtCpn = GetDec(recap, "CouponAmount");
            var nbCredit = GetInt(recap, "CreditCount");
            var amtCredit = GetDec(recap, "CreditAmount");
            var zLabel = BuildZLabel(zNumber, fkCaisse);

            // ---- HEADER (centré) : logo + en-tête légal complet ----
            k.Align(center: true);
            if (gp != null && gp.logo != null && gp.logo.Length > 0) k.Image(gp.logo);

            k.Bold(true);
            // The legal name falls back to business_name when denomination_sociale is blank;
            // without parameters the bold name line is skipped.
            var denom = gp != null ? FirstNonEmpty(gp.denomination_sociale, gp.business_name) : null;
            if (!string.IsNullOrWhiteSpace(denom)) k.Line(Truncate(denom, TicketWidth));
            k.Bold(false);
            if (gp != null)
            {
                if (!string.IsNullOrWhiteSpace(gp.matricule_fiscal))
                    k.Line(Truncate(Strings.Ticket_FiscalId + gp.matricule_fiscal, TicketWidth));
                var addr = FirstNonEmpty(gp.adresse_complete, gp.adress);
                // Unlike the other header lines, a long address is split into width-sized chunks
                // by WriteWrapped instead of being truncated.
                if (!string.IsNullOrWhiteSpace(addr)) WriteWrapped(k, addr);
                var phone = FirstNonEmpty(gp.telephone, gp.phone);
                if (!string.IsNullOrWhiteSpace(phone)) k.Line(Truncate(Strings.Ticket_Phone + phone, TicketWidth));
                if (!string.IsNullOrWhiteSpace(gp.numero_serie_caisse))
                    k.Line(Truncate(Strings.Ticket_SerialNumber + gp.numero_serie_caisse, TicketWidth));
            }
            k.Line(new string('=', TicketWidth));

            // ---- TITRE Z ----
            k.Bold(true); k.Line(Strings.Ticket_ZTitle + zLabel); k.Bold(false);
            k.Line(new string('=', TicketWidth));
            k.Align(center: false);

            // ---- ENTÊTE OPÉRATIONNEL ----
            k.Line(Strings.Ticket_ZPrinted + DateTime.Now.ToString("dd/MM/yyyy HH:mm"));
            if (!string.IsNullOrEmpty(fkCaisse)) k.Line(Strings.Ticket_ZRegister + fkCaisse);
            k.Line(Strings.Ticket_ZOpened + (GetStr(recap, "Ouverture") ?? "-"));
            // A missing opening time prints "-". A missing closing time prints the current time in
            // a different format, with dashes and seconds.
            k.Line(Strings.Ticket_ZClosed + (GetStr(recap, "Fermeture") ?? DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss")));
            {
                var userOpen = GetStr(recap, "UserOuverture");
                // User names are cut to leave 10 and 12 columns for their labels.
                if (!string.IsNullOrWhiteSpace(userOpen))
                    k.Line(Strings.Ticket_ZBy + Truncate(userOpen, TicketWidth - 10));
                var userClose = GetStr(recap, "UserCloture");
                if (!string.IsNullOrWhiteSpace(userClose))
                    k.Line(Strings.Ticket_ZClosedBy + Truncate(userClose, TicketWidth - 12));
            }
            k.Line(new string('-', TicketWidth));

            k.Bold(true); k.Line(Strings.Ticket_ZSalesRecap); k.Bold(false);
            k.Line(FormatLabelValue(Strings.Ticket_ZSalesCount, nbVentes.ToString(CultureInfo.InvariantCulture)));
            k.Line(FormatRight(Strings.Ticket_ZSalesTotal, amtVentes));
            k.Line(FormatLabelValue(Strings.Ticket_ZCancelCount, nbAnnul.ToString(CultureInfo.InvariantCulture)));
            k.Line(FormatRight(Strings.Ticket_ZCancelAmount, amtAnnul));
            k.Line(new string('-', TicketWidth));

            k.Bold(true); k.Line(Strings.Ticket_ZPaymentModes); k.Bold(false);
            k.Line(FormatRight(Strings.Ticket_ZCash, cash));
            // Check, coupon and credit labels are format strings that receive their count; cash
            // and card lines carry no count.
            k.Line(FormatRight(string.Format(Strings.Ticket_ZCheckFormat, nbChq), amtChq));
            k.Line(FormatRight(Strings.Ticket_ZCard, amtCard));
            k.Line(FormatRight(string.Format(Strings.Ticket_ZCouponFormat, nbCpn), amtCpn));
            k.Line(FormatRight(string.Format(Strings.Ticket_ZCreditFormat, nbCredit), amtCredit));
            k.Line(new string('-', TicketWidth));

            k.Bold(true); k.Line(Strings.Ticket_ZReconciliation); k.Bold(false);
            k.Line(FormatRight(Strings.Ticket_ZInitialFund, fond));
            k.Line(FormatRight(Strings.Ticket_ZPlusCashSales, cash));
            k.Line(FormatRight(Strings.Ticket_ZExpectedCash, attendu));
            k.Line(FormatRight(Strings.Ticket_ZCountedCash, cashCompte));
            // Variance is the caller's value; it is not derived from expected and counted cash
            // above.
            k.Bold(true); k.Line(FormatRight(Strings.Ticket_ZVariance, variance)); k.Bold(false);

            // Commentaire de clôture affiché si renseigné
            {
                var comment = GetStr(recap, "ClotureCommentaire");
                // A blank closing comment prints nothing, not even the separator; a filled one is
                // wrapped, not truncated.
                if (!string.IsNullOrWhiteSpace(comment))
                {
                    k.Line(new string('-', TicketWidth));
                    k.Line(Strings.Ticket_ZVarianceComment);
                    WriteWrapped(k, comment);
                }
            }
            k.Line(new string('=', TicketWidth));

            // ---- FOOTER fiscal obligatoire (centré) ----
            k.Align(center: true);
            // Printed on every report, centred. It is not truncated, so in the text preview a note
            // of TicketWidth characters or more is not centred.
            k.Line(Strings.Ticket_ZFiscalNote);
            k.Line("");

            k.Align(center: false);
            k.Feed(3);
            if (_cutEnabled) k.Cut();
        }

        /// <summary>
        /// Prints the values ApplyLayout produced (width, copies, cut, footer) next to samples of
        /// accents, bold, right alignment and a barcode. A mismatch between the configured width
        /// and the paper then shows directly.
        /// </summary>
        private static void RenderTestPage(IDocSink k)
        {
            // ---- HEADER de test (centré) ----
            k.Align(center: true);
            k.Bold(true);
            k.Line(Strings.Ticket_TestTitle);
            k.Bold(false);
            k.Line("Telrilor Caisse");
            k.Line(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"));
            k.Align(center: false);
            k.Line(new string('=', TicketWidth));

            // ---- MESURE DE LARGEUR (0..9 répétés jusqu'à TicketWidth) ----
            k.Line(string.Format(Strings.Ticket_TestWidthFormat, TicketWidth));
            var ruler = new StringBuilder(TicketWidth);
            // Each column gets the last digit of its 1-based index: width 32 gives
            // "12345678901234567890123456789012", so the final digit is the column count modulo
            // 10.
            for (int i = 1; i <= TicketWidth; i++) ruler.Append((char)('0' + (i % 10)));
            k.Line(ruler.ToString());
            k.Line(new string('-', TicketWidth));

            // ---- ACCENTS (minuscules / majuscules) ----
            k.Line(Strings.Ticket_TestAccentsLower);
            // On ESC/POS these letters go through the resolved encoding, or through StripAccents
            // when encoding throws, which makes the code page in use visible.
            k.Line("e e e e a a c u o - é è ê à ç ù ô");
            k.Line(Strings.Ticket_TestAccentsUpper);
            k.Line("É È Ê À Ç Ù Ô");
            k.Line(new string('-', TicketWidth));

            // ---- LARGEURS : gras / normal / alignement droite ----
            k.Bold(true); k.Line(Strings.Ticket_TestBoldText); k.Bold(false);
            k.Line(Strings.Ticket_TestNormalText);
            // Shows the three-decimal, right-aligned format that every amount line uses.
            k.Line(FormatRight(Strings.Ticket_TestSampleTotal, 12.345m));

            // ---- CONTRÔLE copies/coupe ----
            k.Line(string.Format(Strings.Ticket_TestCopiesFormat, _copies));
            k.Line(string.Format(Strings.Ticket_TestCutFormat, _cutEnabled ? Strings.Ticket_Yes : Strings.Ticket_No));
            k.Line(new string('-', TicketWidth));

            // ---- FOOTER courant centré (preview du bas de reçu) ----
            if (_footerLines.Length > 0)
            {
                k.Align(center: true);
                k.Line(Strings.Ticket_TestFooterLabel);
                foreach (var f in _footerLines) k.Line(Truncate(f, TicketWidth));
                k.Align(center: false);
                k.Line(new string('-', TicketWidth));
            }

            // ---- BARCODE (test Code128) ----
            k.Align(center: true);
            k.Line(Strings.Ticket_TestBarcodeLabel);
            // Fixed payload for a Code128 check on ESC/POS; GDI draws it as bold "*TEST-12345*"
            // text and the preview as centred text.
            k.Barcode("TEST-12345");
            k.Line("");
            k.Bold(true);
            k.Line(Strings.Ticket_TestSuccessLine1);
            k.Line(Strings.Ticket_TestSuccessLine2);
            k.Bold(false);

            k.Align(center: false);
            k.Feed(3);
            if (_cutEnabled) k.Cut();
        }
        #endregion

        #region Contrat commun des sinks

        /// <summary>
        /// The only interface the render methods write through, which lets one layout drive all
        /// three outputs. Align and Bold hold until changed and affect later Line calls. Init is
        /// called only by RenderToEscPos, and Image or Barcode may write nothing, depending on the
        /// sink.
        /// </summary>
        private interface IDocSink
        {
            void Init();
            void Align(bool center);
            void Bold(bool on);
            void Line(string text);
            void Feed(int count);
            void Barcode(string code);
            void Cut();
            void Image(byte[] data);
        }
        #endregion

        #region Entité : rendu ESC/POS

        /// <summary>
        /// Rendu ESC/POS CP858 (séquences Init/Align/Bold/Cut/Barcode).
        /// </summary>
        private sealed class EscPosSink : IDocSink
        {
            /// <summary>
            /// Encodes line text and the readable line under a barcode; the barcode data itself is
            /// always encoded as ASCII.
            /// </summary>
            private readonly Encoding _enc;
            /// <summary>
            /// Commands and text build up in memory. ToArray copies the whole stream, and Emit
            /// sends that copy once per printed copy.
            /// </summary>
            private readonly MemoryStream _ms = new MemoryStream();

            public EscPosSink(Encoding enc) { _enc = enc; }
            public byte[] ToArray() { return _ms.ToArray(); }

            public void Init()
            {
                Write(_ms, InitPrinter);      // ESC @   – init
                Write(_ms, CharTableCp858);   // ESC t 19 – CP858 (€)
            }
            /// <summary>
            /// Alignment and bold are written as commands at the point of the call, so the printer,
            /// not this class, holds that state.
            /// </summary>
            public void Align(bool center) { Write(_ms, center ? AlignCenter : AlignLeft); }
            public void Bold(bool on) { Write(_ms, on ? BoldOn : BoldOff); }
            public void Line(string text) { WriteLine(_ms, _enc, text); }
            /// <summary>
            /// Each feed is a bare LF byte that advances one line.
            /// </summary>
            public void Feed(int count) { for (int i = 0; i < count; i++) _ms.WriteByte(0x0A); }
            public void Barcode(string code) { WriteCode128Barcode(_ms, _enc, code); }
            public void Cut() { Write(_ms, CutPaper); }

            /// <summary>
            /// Image writes nothing, so a ticket sent as ESC/POS never carries the logo.
            /// </summary>
            public void Image(byte[] data) { }
        }
        #endregion

        #region Entité : rendu GDI+ (1 device-unit = 1 px)

        /// <summary>
        /// Rendu GDI+ sur la largeur utile du ticket, texte en noir pur (Brushes.Black).
        /// </summary>
        private sealed class GdiDocSink : IDocSink, IDisposable
        {
            /// <summary>
            /// Drawing surface from the PrintPage event; this sink draws on it but does not dispose
            /// it.
            /// </summary>
            private readonly Graphics _g;
            /// <summary>
            /// Left edge and width of the column in display units; centring and image scaling use
            /// both.
            /// </summary>
            private readonly float _x0;
            private readonly float _width;
            /// <summary>
            /// Vertical cursor: Line, Feed and Image move it down, and nothing moves it back up.
            /// </summary>
            private float _y;
            private bool _center;
            private bool _bold;
            private readonly Font _mono;      // Consolas 8pt
            private readonly Font _monoBold;  // idem, gras (titres)
            private readonly StringFormat _fmt;

            public GdiDocSink(Graphics g, float x0, float y0, float width)
            {
                _g = g;
                _x0 = x0;
                _y = y0;
                _width = width;
                // PageUnit is set before any measurement, so the column width, font heights and
                // image sizes below are all in display units.
                _g.PageUnit = GraphicsUnit.Display;
                _g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAliasGridFit;
                _mono = new Font("Consolas", 8f, FontStyle.Regular);
                _monoBold = new Font("Consolas", 8f, FontStyle.Bold);
                // GenericTypographic leaves out the extra padding MeasureString adds by default,
                // so centring uses the tight text width.
                _fmt = StringFormat.GenericTypographic;
            }

            public void Init() { /* no-op */ }

            public void Align(bool center) { _center = center; }

            public void Bold(bool on) { _bold = on; }

            public void Line(string text)
            {
                // A null text draws nothing visible but still advances one line height.
                if (text == null) text = string.Empty;
                var font = _bold ? _monoBold : _mono;
                // Line height follows the current font, so bold and regular lines can advance by
                // different amounts; Feed always uses the regular height.
                float lineH = font.GetHeight(_g);

                float x = _x0;
                if (_center)
                {
                    var size = _g.MeasureString(text, font, int.MaxValue, _fmt);
                    // In a 300-unit column, text measuring 120 starts at x0 + 90. Text wider than
                    // the column is clamped to start at x0 and runs past the right edge.
                    x = _x0 + ((_width - size.Width) / 2f);
                    if (x < _x0) x = _x0;
                }

                _g.DrawString(text, font, Brushes.Black, x, _y, _fmt);
                _y += lineH;
            }

            public void Feed(int count) { _y += _mono.GetHeight(_g) * count; }

            public void Image(byte[] data)
            {
                if (data == null || data.Length == 0) return;
                try
                {
                    using (var ms = new MemoryStream(data))
                    using (var img = System.Drawing.Image.FromStream(ms))
                    {
                        // Scale to fit the width, then cap the height at 150, and never enlarge. A
                        // 600×300 logo gives 0.5, so 300×150. A 600×600 logo gives 0.5, but its
                        // height of 300 is over the cap, so 0.25, a 150×150 image centred at x0 +
                        // 75.
                        float sc = _width / img.Width;
                        float maxH = 150f; // plafond de hauteur (device px)
                        if (sc * img.Height > maxH) sc = maxH / img.Height;
                        if (sc > 1f) sc = 1f; // jamais d'upscale
                        float w = img.Width * sc, h = img.Height * sc;
                        float x = _x0 + ((_width - w) / 2f);
                        _g.DrawImage(img, x, _y, w, h);
                        // A 6-unit gap separates the image from the next line.
                        _y += h + 6f;
                    }
                }
                catch
                {
                    // logo invalide → imprimé sans image
                }
            }

            public void Barcode(string code)
            {
                // Pas de vrai Code128 en GDI : code affiché en texte gras centré.
                bool savedBold = _bold, savedCenter = _center;
                // Bold and centring are forced for this one line, then the caller's state is
                // restored so it does not carry into later lines.
                _bold = true; _center = true;
                // A null code prints "**".
                Line("*" + (code ?? string.Empty) + "*");
                _bold = savedBold; _center = savedCenter;
            }

            public void Cut() { /* no-op */ }

            public void Dispose()
            {
                // Frees only the two fonts this sink created.
                if (_mono != null) _mono.Dispose();
                if (_monoBold != null) _monoBold.Dispose();
            }
        }
        #endregion

        #region Entité : rendu TEXTE brut (preview modal)

        /// <summary>Sortie texte brute assemblée par le même dessin.</summary>
        private sealed class TextSink : IDocSink
        {
            /// <summary>
            /// Each appended line ends with LF; bold is ignored and only centring changes the text.
            /// </summary>
            private readonly StringBuilder _sb = new StringBuilder();
            private bool _center;

            public string ToText() { return _sb.ToString(); }

            public void Init() { /* no-op */ }
            public void Align(bool center) { _center = center; }
            public void Bold(bool on) { /* texte brut : pas de mise en forme */ }
            public void Line(string text) { Append(text, _center); }
            public void Feed(int count) { for (int i = 0; i < count; i++) _sb.Append('\n'); }

            public void Barcode(string code)
            {
                var filtered = FilterPrintableAscii(code); // identique au ESC/POS
                // A code with no printable ASCII characters writes nothing, matching ESC/POS.
                // Barcode text is always centred, whatever the current alignment.
                if (filtered.Length == 0) return;
                Append("*" + filtered + "*", true);
            }

            /// <summary>
            /// A full-width dashed line marks where the paper would be cut.
            /// </summary>
            public void Cut() { Append(new string('-', TicketWidth), false); }

            public void Image(byte[] data)
            {
                if (data == null || data.Length == 0) return;
                // Any non-empty logo becomes the same centred marker; the bytes are not read.
                Append("[ logo ]", true);
            }

            private void Append(string text, bool center)
            {
                if (text == null) text = string.Empty;
                // With width 32, "[ logo ]" (8 characters) gets 12 leading spaces. Text of
                // TicketWidth characters or more is left unchanged, and no trailing spaces are
                // added.
                if (center && text.Length < TicketWidth)
                {
                    int pad = (TicketWidth - text.Length) / 2;
                    if (pad > 0) text = new string(' ', pad) + text;
                }
                _sb.Append(text);
                _sb.Append('\n');
            }
        }
        #endregion

        #region Helpers

        /// <summary>
        /// Z affiché "Z{Caisse:2}-{Numéro:6}". Numéro non numérique → libellé "non assigné".
        /// </summary>
        private static string BuildZLabel(string zNumber, string fkCaisse)
        {
            int number;
            // For example, ("42", "3") gives "Z03-000042". A non-numeric FkCaisse leaves caisseId
            // at 0 and gives "Z00-000042", while a non-numeric ZNumber gives the localized
            // not-assigned label.
            if (int.TryParse(zNumber, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                int caisseId;
                int.TryParse(fkCaisse, NumberStyles.Integer, CultureInfo.InvariantCulture, out caisseId);
                return string.Format("Z{0:D2}-{1:D6}", caisseId, number);
            }
            return Strings.Ticket_ZNotAssigned;
        }

        /// <summary>Encodage du flux : CP858 (€ inclus) sinon Windows-1252, sinon ASCII.</summary>
        private static Encoding ResolveEncoding()
        {
            // GetEncoding throws when a code page is not available to the runtime, and each
            // failure falls to the next candidate, ending at ASCII. The CP858 table command is
            // sent whichever encoding is returned.
            try { return Encoding.GetEncoding(858); } catch { }
            try { return Encoding.GetEncoding(1252); } catch { }
            return Encoding.ASCII;
        }

        private static void Write(Stream s, byte[] data)
        {
            // Writes the whole array at the stream's current position.
            s.Write(data, 0, data.Length);
        }

        private static void WriteLine(Stream s, Encoding enc, string line)
        {
            // Every line ends with a single LF; no CR is sent. If GetBytes throws, the line goes
            // through StripAccents and is encoded as ASCII instead.
            if (line == null) line = string.Empty;
            byte[] bytes;
            try { bytes = enc.GetBytes(line); }
            catch { bytes = Encoding.ASCII.GetBytes(StripAccents(line)); }
            s.Write(bytes, 0, bytes.Length);
            s.WriteByte(0x0A);
        }

        private static void WriteCode128Barcode(Stream s, Encoding enc, string code)
        {
            // GS h 60   – hauteur 60 dots
            // GS w 2    – largeur module 2
            // ESC a 1   – centrage
            // GS k 73 N payload – Code128
            // Filtre ASCII imprimable uniquement.
            var filtered = FilterPrintableAscii(code);
            // An empty filtered code writes nothing at all: no size commands and no readable line.
            if (filtered.Length == 0) return;

            Write(s, new byte[] { 0x1D, 0x68, 60 }); // GS h 60
            Write(s, new byte[] { 0x1D, 0x77, 0x02 }); // GS w 2
            Write(s, AlignCenter);

            // CODE128 data starts with the code set selector "{B", and a literal '{' is sent as
            // "{{". A code that was only non-printable or non-ASCII characters never reaches here:
            // FilterPrintableAscii returns empty and the method exits early.
            var rawAscii = Encoding.ASCII.GetBytes("{B" + filtered.Replace("{", "{{"));
            // N is the full payload length including "{B": "AB{1" becomes "{BAB{{1", which is 7
            // bytes.
            Write(s, new byte[] { 0x1D, 0x6B, 0x49, (byte)rawAscii.Length }); // GS k 73 N
            s.Write(rawAscii, 0, rawAscii.Length);
            s.WriteByte(0x0A);

            // Texte lisible sous le code-barres, puis \n.
            byte[] humanBytes;
            // The readable copy uses the filtered text, without the "{B" prefix or doubled braces.
            try { humanBytes = enc.GetBytes(filtered); }
            catch { humanBytes = Encoding.ASCII.GetBytes(filtered); }
            s.Write(humanBytes, 0, humanBytes.Length);
            s.WriteByte(0x0A);
        }

        private static string FilterPrintableAscii(string code)
        {
            if (string.IsNullOrEmpty(code)) return string.Empty;
            var sb = new StringBuilder(code.Length);
            foreach (var ch in code)
                if (ch >= 0x20 && ch <= 0x7E) sb.Append(ch);
            // The length goes out as the single byte N in the GS k header, so the code is capped
            // at 126 characters: with "{B" and every '{' doubled the payload stays within 255.
            // Longer codes are cut, not rejected.
            if (sb.Length > 126) sb.Length = 126;
            return sb.ToString();
        }

        /// <summary>
        /// Null, empty or a non-positive length give an empty string; "Bonjour" at 3 gives "Bon",
        /// with no ellipsis.
        /// </summary>
        private static string Truncate(string s, int len)
        {
            if (string.IsNullOrEmpty(s)) return string.Empty;
            if (len <= 0) return string.Empty;
            return s.Length > len ? s.Substring(0, len) : s;
        }

        private static string FormatRight(string label, decimal value)
        {
            // With width 32, label "Total" and 12.345, the value text is "12.345" (6 characters)
            // and pad is 32 − 5 − 6 = 21, so the line is exactly 32. The label cap leaves room for
            // values up to 10 characters; longer values push past the width because pad never
            // drops below 1.
            var s = Truncate(label, TicketWidth - 11);
            // Formatting uses the current culture, so the decimal separator follows the machine
            // settings.
            var v = value.ToString("0.000");
            int pad = TicketWidth - s.Length - v.Length;
            if (pad < 1) pad = 1;
            return s + new string(' ', pad) + v;
        }

        private static string FormatQte(decimal qte)
        {
            // Whole quantities drop the decimals: 2.000 gives "2", while 1.5 gives "1.500".
            if (qte == Math.Truncate(qte)) return ((int)qte).ToString();
            return qte.ToString("0.000");
        }

        /// <summary>
        /// Repli ASCII : accents français ramenés à la lettre de base, autres caractères non ASCII → '?'.
        /// </summary>
        private static string StripAccents(string s)
        {
            // Null or empty input is returned as is. "Crème à 5€" gives "Creme a 5E", and any
            // other non-ASCII character becomes '?'.
            if (string.IsNullOrEmpty(s)) return s;
            var sb = new StringBuilder(s.Length);
            foreach (var ch in s)
            {
                switch (ch)
                {
                    case 'è': case 'é': case 'ê': case 'ë': sb.Append('e'); continue;
                    case 'È': case 'É': case 'Ê': case 'Ë': sb.Append('E'); continue;
                    case 'à': case 'â': case 'ä':           sb.Append('a'); continue;
                    case 'À': case 'Â': case 'Ä':           sb.Append('A'); continue;
                    case 'î': case 'ï':                     sb.Append('i'); continue;
                    case 'Î': case 'Ï':                     sb.Append('I'); continue;
                    case 'ô': case 'ö':                     sb.Append('o'); continue;
                    case 'Ô': case 'Ö':                     sb.Append('O'); continue;
                    case 'ù': case 'û': case 'ü':           sb.Append('u'); continue;
                    case 'Ù': case 'Û': case 'Ü':           sb.Append('U'); continue;
                    case 'ç':                               sb.Append('c'); continue;
                    case 'Ç':                               sb.Append('C'); continue;
                    case '€':                               sb.Append('E'); continue;
                    default:
                        sb.Append(ch <= 0x7F ? ch : '?');
                        continue;
                }
            }
            return sb.ToString();
        }

        private static string GetStr(Dictionary<string, string> d, string key)
        {
            // A null dictionary or an absent key gives null; a present key returns its value even
            // when it is empty.
            if (d == null) return null;
            string v;
            return d.TryGetValue(key, out v) ? v : null;
        }

        private static decimal GetDec(Dictionary<string, string> d, string key)
        {
            var s = GetStr(d, key);
            // Parsed with the invariant culture, so '.' is the decimal separator on any machine:
            // "250.5" gives 250.5, while blank or "abc" gives 0.
            if (string.IsNullOrWhiteSpace(s)) return 0m;
            decimal v;
            return decimal.TryParse(s, NumberStyles.Number, CultureInfo.InvariantCulture, out v) ? v : 0m;
        }

        private static int GetInt(Dictionary<string, string> d, string key)
        {
            var s = GetStr(d, key);
            if (string.IsNullOrWhiteSpace(s)) return 0;
            int v;
            // Integer style rejects a decimal point, so "3.0" reads as 0 just like a missing key.
            return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        /// <summary>Première valeur non-vide (Trim) de la liste — fallback champ préféré → ancien.</summary>
        private static string FirstNonEmpty(params string[] candidates)
        {
            // Returns the first candidate that is not blank, trimmed: ("  ", " Rue X ") gives "Rue
            // X". All blank or none gives null.
            if (candidates == null) return null;
            foreach (var c in candidates)
                if (!string.IsNullOrWhiteSpace(c)) return c.Trim();
            return null;
        }

        /// <summary>ligne label … valeur collée à droite sur TicketWidth colonnes (espaces internes préservés).</summary>
        private static string FormatLabelValue(string label, string value)
        {
            // The label is cut to leave room for the value plus one space. With width 32 and value
            // "12", the label may use 29 columns; a 16-character label gets a pad of 14. A value
            // wider than the width leaves an empty label.
            var lbl = Truncate(label ?? "", TicketWidth - 1 - (value ?? "").Length);
            var v = value ?? "";
            int pad = TicketWidth - lbl.Length - v.Length;
            if (pad < 1) pad = 1;
            return lbl + new string(' ', pad) + v;
        }

        /// <summary>Découpe le texte en tranches de TicketWidth caractères, une ligne par tranche.</summary>
        private static void WriteWrapped(IDocSink k, string text)
        {
            if (string.IsNullOrEmpty(text)) return;
            int pos = 0;
            while (pos < text.Length)
            {
                // Chunks are cut at fixed positions, even mid-word, and are not trimmed: 70
                // characters at width 32 give lines of 32, 32 and 6.
                int len = Math.Min(TicketWidth, text.Length - pos);
                k.Line(text.Substring(pos, len));
                pos += TicketWidth;
            }
        }
        #endregion
    }
}
