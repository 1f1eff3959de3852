/*
 * Prints a titled tabular report through the WPF print dialog. Once the user confirms a printer,
 * BuildDocument assembles a FlowDocument with a heading, optional muted metadata lines, a table
 * whose column count comes from the headers, striped body rows and an optional footer note. The
 * document is then sized to the dialog's printable area and sent to the printer through its
 * paginator. HeaderCell and BodyCell give each cell its padding, colours and border.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Telrilor.Caisse.Desktop.Common
{
    public static class PdfReportBuilder
    {
        public static bool Print(string title, IEnumerable<string> meta,
                                 IEnumerable<string> headers,
                                 IEnumerable<IEnumerable<string>> rows,
                                 string footerNote = null)
        {
            var dlg = new PrintDialog();
            // ShowDialog returns a nullable bool, so both cancel (false) and a dismissed dialog
            // (null) return false without printing.
            if (dlg.ShowDialog() != true) return false;

            FlowDocument doc = BuildDocument(title, meta, headers, rows, footerNote,
                                             dlg.PrintableAreaWidth);
            // Matching the page to the printable area, and setting ColumnWidth to the full width,
            // keeps the FlowDocument from splitting its content into several side-by-side columns.
            doc.PageHeight = dlg.PrintableAreaHeight;
            doc.PageWidth = dlg.PrintableAreaWidth;
            doc.PagePadding = new Thickness(40);
            doc.ColumnWidth = dlg.PrintableAreaWidth;

            // The title also names the print job.
            var paginator = ((IDocumentPaginatorSource)doc).DocumentPaginator;
            dlg.PrintDocument(paginator, title);
            return true;
        }

        private static FlowDocument BuildDocument(string title, IEnumerable<string> meta,
                                                  IEnumerable<string> headers,
                                                  IEnumerable<IEnumerable<string>> rows,
                                                  string footerNote, double areaWidth)
        {
            // Brushes are parsed from hex strings on each call, and these four serve the whole
            // document.
            Brush ink = (Brush)new BrushConverter().ConvertFromString("#332C20");
            Brush accent = (Brush)new BrushConverter().ConvertFromString("#4F6B3A");
            Brush lineBrush = (Brush)new BrushConverter().ConvertFromString("#E3D7BF");
            Brush mute = (Brush)new BrushConverter().ConvertFromString("#7C7059");

            var doc = new FlowDocument
            {
                FontFamily = new FontFamily("Segoe UI"),
                FontSize = 11,
                Foreground = ink
            };

            var heading = new Paragraph(new Run(title))
            {
                FontSize = 18,
                FontWeight = FontWeights.Bold,
                Foreground = accent,
                Margin = new Thickness(0, 0, 0, 4)
            };
            doc.Blocks.Add(heading);

            if (meta != null)
            {
                foreach (var line in meta)
                {
                    // Null or empty metadata lines are skipped, so they leave no blank paragraphs.
                    if (string.IsNullOrEmpty(line)) continue;
                    doc.Blocks.Add(new Paragraph(new Run(line))
                    {
                        FontSize = 10,
                        Foreground = mute,
                        Margin = new Thickness(0, 0, 0, 1)
                    });
                }
            }

            var table = new Table { CellSpacing = 0, Margin = new Thickness(0, 12, 0, 0) };
            // A null headers list yields no columns and an empty header row, because the column
            // count comes from the headers alone.
            var headerList = new List<string>(headers ?? new string[0]);
            for (int i = 0; i < headerList.Count; i++)
                table.Columns.Add(new TableColumn());

            var headerGroup = new TableRowGroup();
            var headerRow = new TableRow { Background = accent };
            foreach (var h in headerList)
                headerRow.Cells.Add(HeaderCell(h));
            headerGroup.Rows.Add(headerRow);
            table.RowGroups.Add(headerGroup);

            var bodyGroup = new TableRowGroup();
            // Toggles after each row, so the first body row is plain, the second shaded, and so
            // on.
            bool alternate = false;
            foreach (var row in rows)
            {
                var tr = new TableRow();
                if (alternate)
                    tr.Background = (Brush)new BrushConverter()
                        .ConvertFromString("#F3EADB");
                // Every cell gets the light bottom border, and rows are used as given, with no
                // padding up to the header count.
                foreach (var cell in row)
                    tr.Cells.Add(BodyCell(cell, lineBrush));
                bodyGroup.Rows.Add(tr);
                alternate = !alternate;
            }
            table.RowGroups.Add(bodyGroup);
            doc.Blocks.Add(table);

            if (!string.IsNullOrEmpty(footerNote))
            {
                doc.Blocks.Add(new Paragraph(new Run(footerNote))
                {
                    FontSize = 9,
                    Foreground = mute,
                    Margin = new Thickness(0, 12, 0, 0)
                });
            }

            return doc;
        }

        private static TableCell HeaderCell(string text)
        {
            // Null text prints as an empty cell.
            var p = new Paragraph(new Run(text ?? ""));
            p.Margin = new Thickness(0);
            return new TableCell(p)
            {
                Padding = new Thickness(6, 4, 6, 4),
                Foreground = Brushes.White,
                FontWeight = FontWeights.SemiBold
            };
        }

        private static TableCell BodyCell(string text, Brush line)
        {
            var p = new Paragraph(new Run(text ?? ""));
            p.Margin = new Thickness(0);
            return new TableCell(p)
            {
                Padding = new Thickness(6, 3, 6, 3),
                BorderBrush = line,
                BorderThickness = new Thickness(0, 0, 0, 1)
            };
        }
    }
}
