// Stand-in for Microsoft.Reporting.WinForms (Report Viewer, Microsoft.ReportViewer.WinForms.dll): LocalReport,
// ReportDataSource and Warning, as the reports call them. It reads the plainest report definition (.rdlc): the
// text boxes outside the table (title lines), one Tablix over a DataSet, whose rows before the detail row are
// headers and after it footers; cell values are text, =Fields!X.Value or =Sum(Fields!X.Value), with an optional
// Style/Format. Rows come from the data source named by the Tablix (a DataTable or any IEnumerable of objects,
// fields read by property name), and Render writes them as PDF, EXCEL (SpreadsheetML .xls) or WORD (RTF .doc).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.Reporting.WinForms
{
    public class ReportDataSource
    {
        public ReportDataSource()
        {
        }

        public ReportDataSource(string name, object dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource>
    {
    }

    public sealed class Warning
    {
        internal Warning(string code, string message)
        {
            Code = code;
            Message = message;
        }

        public string Code { get; private set; }

        public string Message { get; private set; }
    }

    /// <summary>
    /// A report worked out from its definition and data: title lines, then a grid whose first HeaderRows rows are
    /// column headings.
    /// </summary>
    internal class ReportTable
    {
        public List<string> Titles = new List<string>();
        public List<string[]> Rows = new List<string[]>();
        public int HeaderRows;
        public List<Warning> Warnings = new List<Warning>();
    }

    public class LocalReport
    {
        private XDocument _definition;
        private Assembly _resourceAssembly;
        private string _embeddedResource;

        public LocalReport()
        {
            DataSources = new ReportDataSourceCollection();
        }

        public ReportDataSourceCollection DataSources { get; private set; }

        /// <summary>
        /// A definition embedded in the assembly that sets this; read when no definition was loaded.
        /// </summary>
        public string ReportEmbeddedResource
        {
            get { return _embeddedResource; }
            set
            {
                _embeddedResource = value;
                _resourceAssembly = Assembly.GetCallingAssembly();
                _definition = null;
            }
        }

        public void LoadReportDefinition(Stream report)
        {
            _definition = XDocument.Load(report);
        }

        /// <summary>
        /// deviceInfo is ignored in this stub, while Report Viewer reads page size, margins and
        /// other renderer settings from it.
        /// </summary>
        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding,
            out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            ReportTable table = Process();
            encoding = null;
            streams = new string[0];
            warnings = table.Warnings.ToArray();
            // Only PDF, EXCEL and WORD are accepted in this stub; the real LocalReport also
            // renders other formats such as IMAGE.
            switch ((format ?? string.Empty).ToUpperInvariant())
            {
                case "PDF":
                    mimeType = "application/pdf";
                    fileNameExtension = "pdf";
                    return Renderers.Pdf(table);
                case "EXCEL":
                    mimeType = "application/vnd.ms-excel";
                    fileNameExtension = "xls";
                    return Renderers.Excel(table);
                case "WORD":
                    mimeType = "application/msword";
                    fileNameExtension = "doc";
                    return Renderers.Word(table);
            }
            throw new ArgumentException("The rendering extension '" + format + "' is not supported.", "format");
        }

        static IEnumerable<XElement> All(XContainer e, string name) => e.Descendants().Where(x => x.Name.LocalName == name);

        static XElement One(XContainer e, string name) => All(e, name).FirstOrDefault();

        internal ReportTable Process()
        {
            if (_definition == null && _embeddedResource != null)
            {
                using (Stream s = _resourceAssembly.GetManifestResourceStream(_embeddedResource))
                {
                    _definition = s == null ? null : XDocument.Load(s);
                }
            }
            if (_definition == null)
            {
                throw new InvalidOperationException("The report definition for report '" + _embeddedResource + "' has not been specified.");
            }
            var table = new ReportTable();
            XElement tablix = One(_definition, "Tablix");
            table.Titles.AddRange(All(_definition, "Textbox").Where(t => !t.Ancestors().Any(a => a.Name.LocalName == "Tablix")).Select(t => Text(t)));
            if (tablix == null)
            {
                return table;
            }
            string dataSetName = (string)One(tablix, "DataSetName");
            XElement dataSet = All(_definition, "DataSet").FirstOrDefault(d => (string)d.Attribute("Name") == dataSetName);
            var fields = dataSet == null ? new Dictionary<string, string>() : All(dataSet, "Field").ToDictionary(f => (string)f.Attribute("Name"), f => (string)One(f, "DataField") ?? (string)f.Attribute("Name"));
            ReportDataSource source = DataSources.FirstOrDefault(d => d.Name == dataSetName);
            if (source == null)
            {
                throw new InvalidOperationException("A data source instance has not been supplied for the data source '" + dataSetName + "'.");
            }
            List<object> items = Items(source.Value);

            List<XElement[]> rows = All(tablix, "TablixRow").Select(r => All(r, "Textbox").ToArray()).ToList();
            int detail = rows.FindIndex(r => r.Any(t => Regex.IsMatch(Text(t), @"^=\s*Fields!")));
            for (int i = 0; i < rows.Count; i++)
            {
                if (i == detail)
                {
                    table.HeaderRows = table.Rows.Count;
                    table.Rows.AddRange(items.Select(item => rows[i].Select(t => Evaluate(t, new List<object> { item }, fields, table)).ToArray()));
                }
                else
                {
                    table.Rows.Add(rows[i].Select(t => Evaluate(t, items, fields, table)).ToArray());
                }
            }
            if (detail < 0)
            {
                table.HeaderRows = table.Rows.Count;
            }
            if (items.Count == 0 && One(tablix, "NoRowsMessage") != null)
            {
                table.Titles.Add((string)One(tablix, "NoRowsMessage"));
            }
            return table;
        }

        static string Text(XElement textbox) => string.Concat(All(textbox, "Value").Select(v => v.Value));

        static List<object> Items(object value)
        {
            if (value is DataTable)
            {
                return ((DataTable)value).Rows.Cast<object>().ToList();
            }
            var enumerable = value as IEnumerable;
            return enumerable == null || value is string ? new List<object>() : enumerable.Cast<object>().ToList();
        }

        // The value of one cell: its text, or the field of the item (summed over all items for Sum), formatted by
        // the text box's Format.
        static string Evaluate(XElement textbox, List<object> items, Dictionary<string, string> fields, ReportTable table)
        {
            string text = Text(textbox);
            // Only =Fields!X.Value and =Sum(Fields!X.Value) are worked out in this stub; any other
            // expression comes back as its raw text, whereas Report Viewer evaluates report
            // expressions as Visual Basic.
            Match m = Regex.Match(text, @"^=\s*(?<sum>Sum\()?\s*Fields!(?<f>\w+)\.Value\s*\)?\s*$", RegexOptions.IgnoreCase);
            if (!m.Success)
            {
                return text;
            }
            string field = m.Groups["f"].Value;
            if (!fields.ContainsKey(field))
            {
                table.Warnings.Add(new Warning("rsFieldReference", "The Value expression for the text box '" + (string)textbox.Attribute("Name") + "' refers to the field '" + field + "'. Report item expressions can only refer to fields within the current dataset scope."));
                return string.Empty;
            }
            object value = m.Groups["sum"].Success
                ? items.Sum(i => Convert.ToDouble(Field(i, fields[field]) ?? 0))
                : items.Count > 0 ? Field(items[0], fields[field]) : null;
            string format = (string)One(textbox, "Format");
            return value is IFormattable && !string.IsNullOrEmpty(format) ? ((IFormattable)value).ToString(format, null) : Convert.ToString(value);
        }

        static object Field(object item, string name)
        {
            if (item is DataRow)
            {
                return ((DataRow)item)[name];
            }
            PropertyInfo property = item?.GetType().GetProperty(name);
            return property?.GetValue(item, null);
        }
    }
}
