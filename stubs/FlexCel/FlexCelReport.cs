// Stand-in for FlexCel's report engine (FlexCel.Report.FlexCelReport), over NPOI. Template convention (this
// stand-in's own, documented in the README):
//   - a cell holding <#Name> gets the value given by SetValue("Name", value); a cell that is exactly one tag takes the
//     value's type (number, bool, date), else the tags are replaced as text inside the cell's text;
//   - a row with a cell holding <#Table.Column> is a band of the table added by AddTable("Table", dataTable): the row
//     is repeated once per DataRow (rows below move down), each copy filled from its DataRow; no rows drop the band;
//   - <#Name;html> (or <#Table.Column;html>) takes the value as simple HTML (&amp;-style entities, <font color='#rrggbb'>
//     runs) and writes rich text with those runs coloured.
// Names are case-insensitive; a tag naming no variable or column throws ArgumentException.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using FlexCel.Core;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace FlexCel.Report
{
    public class FlexCelReport : IDisposable
    {
        static readonly Regex Tag = new Regex(@"<#([^<>;]+?)(;html)?>", RegexOptions.IgnoreCase);
        static readonly Regex Html = new Regex(@"<font[^>]*?color\s*=\s*['""]?#([0-9a-f]{6})['""]?[^>]*>|</font\s*>|<[^>]*>", RegexOptions.IgnoreCase);
        readonly Dictionary<string, DataTable> _tables = new Dictionary<string, DataTable>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        Dictionary<short, IFont> _fonts;
        Dictionary<short, ICellStyle> _dateStyles;

        public FlexCelReport(bool allowOverwritingFiles) { }

        public void AddTable(string tableName, DataTable table) => _tables[tableName] = table;

        public void SetValue(string name, object value) => _values[name] = value;

        /// <summary>Fills every sheet of the workbook (a template opened into it) from the tables and values.</summary>
        public void Run(ExcelFile workbook)
        {
            var wb = workbook.Wb;
            // An .xls sheet holds 65536 rows; more data goes into an .xlsx workbook, as FlexCel keeps any number of rows.
            if (wb is HSSFWorkbook && Enumerable.Range(0, wb.NumberOfSheets).Select(i => wb.GetSheetAt(i).LastRowNum).DefaultIfEmpty(0).Max() + _tables.Values.Sum(t => t.Rows.Count) > 65535)
                workbook.Wb = wb = Workbooks.Convert(wb, true);
            _fonts = new Dictionary<short, IFont>();
            _dateStyles = new Dictionary<short, ICellStyle>();
            for (int s = 0; s < wb.NumberOfSheets; s++)
            {
                var sheet = wb.GetSheetAt(s);
                for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    var row = sheet.GetRow(r);
                    if (row == null) continue;
                    var table = BandTable(row);
                    if (table == null)
                    {
                        foreach (var cell in row.Cells) Fill(cell, null);
                        continue;
                    }
                    int n = table.Rows.Count;
                    if (n == 0)
                    {
                        sheet.RemoveRow(row);
                        if (r < sheet.LastRowNum) sheet.ShiftRows(r + 1, sheet.LastRowNum, -1);
                        r--;
                        continue;
                    }
                    if (n > 1 && r < sheet.LastRowNum) sheet.ShiftRows(r + 1, sheet.LastRowNum, n - 1, true, false);
                    // The band row is filled last, so each copy is made from the unfilled template row.
                    for (int i = n - 1; i >= 0; i--)
                    {
                        var target = i == 0 ? row : CopyRow(row, sheet.GetRow(r + i) ?? sheet.CreateRow(r + i));
                        foreach (var cell in target.Cells) Fill(cell, table.Rows[i]);
                    }
                    r += n - 1;
                }
            }
        }

        DataTable BandTable(IRow row)
        {
            foreach (var cell in row.Cells.Where(c => c.CellType == CellType.String))
                foreach (Match m in Tag.Matches(cell.StringCellValue))
                {
                    var name = m.Groups[1].Value;
                    int dot = name.IndexOf('.');
                    if (dot > 0 && _tables.TryGetValue(name.Substring(0, dot), out var table)) return table;
                }
            return null;
        }

        static IRow CopyRow(IRow template, IRow row)
        {
            row.Height = template.Height;
            foreach (var cell in template.Cells)
            {
                var copy = row.CreateCell(cell.ColumnIndex);
                copy.CellStyle = cell.CellStyle;
                if (cell.CellType == CellType.String) copy.SetCellValue(cell.StringCellValue);
                else if (cell.CellType == CellType.Numeric) copy.SetCellValue(cell.NumericCellValue);
                else if (cell.CellType == CellType.Boolean) copy.SetCellValue(cell.BooleanCellValue);
            }
            return row;
        }

        object Lookup(string name, DataRow dataRow)
        {
            int dot = name.IndexOf('.');
            if (dataRow != null && dot > 0 && _tables.TryGetValue(name.Substring(0, dot), out var table) && table == dataRow.Table)
                return dataRow[name.Substring(dot + 1)];
            if (_values.TryGetValue(name, out var value)) return value;
            throw new ArgumentException($"Report tag <#{name}> names no variable or table column.");
        }

        void Fill(ICell cell, DataRow dataRow)
        {
            if (cell.CellType != CellType.String) return;
            var text = cell.StringCellValue;
            var matches = Tag.Matches(text);
            if (matches.Count == 0) return;
            if (matches.Count == 1 && matches[0].Length == text.Length)
            {
                SetValue(cell, Lookup(matches[0].Groups[1].Value, dataRow), matches[0].Groups[2].Success);
                return;
            }
            bool html = matches.Cast<Match>().Any(m => m.Groups[2].Success);
            var sb = new StringBuilder();
            int pos = 0;
            foreach (Match m in matches)
            {
                sb.Append(Encode(text.Substring(pos, m.Index - pos), html));
                var value = Text(Lookup(m.Groups[1].Value, dataRow));
                sb.Append(m.Groups[2].Success ? value : Encode(value, html));
                pos = m.Index + m.Length;
            }
            sb.Append(Encode(text.Substring(pos), html));
            if (html) cell.SetCellValue(RichText(cell, sb.ToString()));
            else cell.SetCellValue(sb.ToString());
        }

        static string Encode(string text, bool html) => html ? WebUtility.HtmlEncode(text) : text;

        static string Text(object value) => value is DateTime d ? d.ToString("yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.CurrentCulture);

        void SetValue(ICell cell, object value, bool html)
        {
            var type = value == null ? TypeCode.Empty : Convert.GetTypeCode(value);
            if (type == TypeCode.Empty || type == TypeCode.DBNull) cell.SetBlank();
            else if (type == TypeCode.Boolean) cell.SetCellValue((bool)value);
            else if (type >= TypeCode.SByte && type <= TypeCode.Decimal && !(value is Enum)) cell.SetCellValue(Convert.ToDouble(value));
            else if (value is DateTime date)
            {
                cell.SetCellValue(date);
                if (cell.CellStyle.DataFormat == 0) cell.CellStyle = DateStyle(cell);
            }
            else if (html) cell.SetCellValue(RichText(cell, Text(value)));
            else cell.SetCellValue(Text(value));
        }

        ICellStyle DateStyle(ICell cell)
        {
            if (_dateStyles.TryGetValue(cell.CellStyle.Index, out var style)) return style;
            var wb = cell.Sheet.Workbook;
            style = wb.CreateCellStyle();
            style.CloneStyleFrom(cell.CellStyle);
            style.DataFormat = wb.CreateDataFormat().GetFormat("yyyy-mm-dd hh:mm");
            return _dateStyles[cell.CellStyle.Index] = style;
        }

        /// <summary>Plain text of the HTML with each &lt;font color&gt; run in the nearest palette colour.</summary>
        IRichTextString RichText(ICell cell, string html)
        {
            var text = new StringBuilder();
            var open = new Stack<(int Start, short Color)>();
            var runs = new List<(int Start, int End, short Color)>();
            int pos = 0;
            foreach (Match m in Html.Matches(html))
            {
                text.Append(WebUtility.HtmlDecode(html.Substring(pos, m.Index - pos)));
                pos = m.Index + m.Length;
                if (m.Groups[1].Success)
                {
                    int rgb = int.Parse(m.Groups[1].Value, NumberStyles.HexNumber);
                    open.Push((text.Length, TExcelColor.FromArgb(rgb).Index));
                }
                else if (m.Value.StartsWith("</", StringComparison.Ordinal) && open.Count > 0)
                {
                    var run = open.Pop();
                    runs.Add((run.Start, text.Length, run.Color));
                }
            }
            text.Append(WebUtility.HtmlDecode(html.Substring(pos)));
            var wb = cell.Sheet.Workbook;
            var rich = wb.GetCreationHelper().CreateRichTextString(text.ToString());
            // Outer runs first, so a run inside another keeps its own colour.
            foreach (var run in runs.OrderBy(r => r.Start).ThenByDescending(r => r.End))
                if (run.End > run.Start) rich.ApplyFont(run.Start, run.End, Workbooks.ColorFont(wb, run.Color, _fonts));
            return rich;
        }

        public void Dispose() { }
    }
}
