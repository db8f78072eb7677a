// Part of the Report Viewer stand-in (Microsoft.Reporting.WinForms): writes a processed report as PDF (through
// PDFsharp, with a system TrueType font), as an Excel workbook (SpreadsheetML 2003, opened by Excel as .xls) and
// as a Word document (RTF, opened by Word as .doc).
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using PdfSharp.Pdf;

namespace Microsoft.Reporting.WinForms
{
    internal static class Renderers
    {
        public static byte[] Pdf(ReportTable table)
        {
            if (GlobalFontSettings.FontResolver == null)
            {
                GlobalFontSettings.FontResolver = new SystemFontResolver();
            }
            var options = new XPdfFontOptions(PdfFontEncoding.WinAnsi);
            var titleFont = new XFont("Sans", 14, XFontStyleEx.Bold, options);
            var headerFont = new XFont("Sans", 9, XFontStyleEx.Bold, options);
            var font = new XFont("Sans", 9, XFontStyleEx.Regular, options);
            var document = new PdfDocument();
            const double margin = 36, line = 14;
            XGraphics gfx = null;
            double y = 0, width = 0;

            Action newPage = () =>
            {
                PdfPage page = document.AddPage();
                // Every page here is landscape at PDFsharp's default size with fixed fonts, while
                // Report Viewer takes page size, margins and text styles from the report
                // definition.
                page.Orientation = PdfSharp.PageOrientation.Landscape;
                gfx = XGraphics.FromPdfPage(page);
                width = page.Width.Point - 2 * margin;
                y = margin;
            };
            newPage();
            foreach (string title in table.Titles)
            {
                gfx.DrawString(title, titleFont, XBrushes.Black, new XPoint(margin, y + 14));
                y += 20;
            }
            y += 6;
            int columns = table.Rows.Count == 0 ? 1 : table.Rows.Max(r => r.Length);
            double cell = width / columns;
            for (int i = 0; i < table.Rows.Count; i++)
            {
                if (y + line > gfx.PageSize.Height - margin)
                {
                    newPage();
                }
                XFont f = i < table.HeaderRows ? headerFont : font;
                for (int c = 0; c < table.Rows[i].Length; c++)
                {
                    string text = table.Rows[i][c] ?? string.Empty;
                    while (text.Length > 1 && gfx.MeasureString(text, f).Width > cell - 4)
                    {
                        text = text.Substring(0, text.Length - 1);
                    }
                    gfx.DrawString(text, f, XBrushes.Black, new XPoint(margin + c * cell + 2, y + 10));
                }
                y += line;
                if (i == table.HeaderRows - 1)
                {
                    gfx.DrawLine(XPens.Black, margin, y, margin + width, y);
                }
            }
            using (var stream = new MemoryStream())
            {
                document.Save(stream);
                return stream.ToArray();
            }
        }

        public static byte[] Excel(ReportTable table)
        {
            XNamespace ss = "urn:schemas-microsoft-com:office:spreadsheet";
            Func<string, XElement> row = text => new XElement(ss + "Row", new XElement(ss + "Cell", new XElement(ss + "Data", new XAttribute(ss + "Type", "String"), text)));
            var sheet = new XElement(ss + "Table",
                table.Titles.Select(row),
                table.Rows.Select(r => new XElement(ss + "Row", r.Select(v => new XElement(ss + "Cell",
                    new XElement(ss + "Data", new XAttribute(ss + "Type", double.TryParse(v, out double d) ? "Number" : "String"), v))))));
            // This stub writes SpreadsheetML XML, unlike Report Viewer's EXCEL renderer, which
            // writes a binary Excel 97-2003 workbook.
            var workbook = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XProcessingInstruction("mso-application", "progid=\"Excel.Sheet\""),
                new XElement(ss + "Workbook", new XAttribute(XNamespace.Xmlns + "ss", ss.NamespaceName),
                    new XElement(ss + "Worksheet", new XAttribute(ss + "Name", "Report"), sheet)));
            using (var stream = new MemoryStream())
            {
                workbook.Save(stream);
                return stream.ToArray();
            }
        }

        public static byte[] Word(ReportTable table)
        {
            // This stub writes RTF, unlike Report Viewer's WORD renderer, which writes a binary
            // Word 97-2003 document.
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}\fs18").AppendLine();
            foreach (string title in table.Titles)
            {
                rtf.AppendFormat(@"{{\pard\b\fs28 {0}\par}}", Rtf(title)).AppendLine();
            }
            int columns = table.Rows.Count == 0 ? 1 : table.Rows.Max(r => r.Length);
            for (int i = 0; i < table.Rows.Count; i++)
            {
                rtf.Append(@"\trowd");
                for (int c = 1; c <= columns; c++)
                {
                    rtf.AppendFormat(@"\clbrdrb\brdrs\cellx{0}", c * 13680 / columns);
                }
                foreach (string value in table.Rows[i])
                {
                    rtf.AppendFormat(i < table.HeaderRows ? @"\pard\intbl\b {0}\b0\cell" : @"\pard\intbl {0}\cell", Rtf(value));
                }
                rtf.AppendLine(@"\row");
            }
            rtf.Append(@"\pard\par}");
            return Encoding.ASCII.GetBytes(rtf.ToString());
        }

        static string Rtf(string text)
        {
            var sb = new StringBuilder();
            foreach (char ch in text ?? string.Empty)
            {
                if (ch == '\\' || ch == '{' || ch == '}')
                {
                    sb.Append('\\').Append(ch);
                }
                else if (ch > 127)
                {
                    sb.AppendFormat(@"\u{0}?", (short)ch);
                }
                else
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Serves every font family from the system's DejaVu Sans (or the first TrueType font found).
        /// </summary>
        class SystemFontResolver : IFontResolver
        {
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                return new FontResolverInfo(bold ? "DejaVuSans-Bold" : "DejaVuSans");
            }

            public byte[] GetFont(string faceName)
            {
                string[] files = new[] { "/usr/share/fonts", Environment.GetFolderPath(Environment.SpecialFolder.Fonts) }.Where(Directory.Exists)
                    .SelectMany(d => Directory.GetFiles(d, "*.ttf", SearchOption.AllDirectories)).ToArray();
                string file = files.FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == faceName) ?? files.First();
                return File.ReadAllBytes(file);
            }
        }
    }
}
