// Stand-in for DevExpress.Spreadsheet (DevExpress Office File API): the workbook members the program calls, over NPOI
// (HSSF for Xls, XSSF for OpenXml/Xlsm). Cells are addressed 0-based as worksheet[row, column]. A new workbook has one
// sheet, "Sheet1"; saving in the other kind than it holds copies the cell values into a workbook of that kind.
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using NpoiWorkbook = NPOI.SS.UserModel.IWorkbook;

namespace DevExpress.Spreadsheet
{
    public enum DocumentFormat { Undefined, Xls, OpenXml, Xlsm }

    public interface IWorkbook
    {
        WorksheetCollection Worksheets { get; }
        void LoadDocument(Stream stream, DocumentFormat format);
        void SaveDocument(Stream stream, DocumentFormat format);
        void SaveDocument(string fileName);
    }

    public class Workbook : IWorkbook
    {
        NpoiWorkbook _workbook = new HSSFWorkbook();

        public Workbook() { _workbook.CreateSheet("Sheet1"); }

        public WorksheetCollection Worksheets => new WorksheetCollection(_workbook);

        public void LoadDocument(Stream stream, DocumentFormat format)
            => _workbook = format == DocumentFormat.Xls ? new HSSFWorkbook(stream) : (NpoiWorkbook)new XSSFWorkbook(stream);

        /// <summary>The format follows the extension: .xls is Xls, any other OpenXml.</summary>
        public void SaveDocument(string fileName)
        {
            // Here even a .csv name gets an OpenXml file, unlike DevExpress, which writes the
            // format that the extension names.
            using (var stream = File.Create(fileName))
                SaveDocument(stream, Path.GetExtension(fileName).Equals(".xls", StringComparison.OrdinalIgnoreCase) ? DocumentFormat.Xls : DocumentFormat.OpenXml);
        }

        public void SaveDocument(Stream stream, DocumentFormat format)
        {
            bool xls = format == DocumentFormat.Xls;
            (xls == _workbook is HSSFWorkbook ? _workbook : Copy(_workbook, xls)).Write(stream, true);
        }

        /// <summary>
        /// Only numbers, booleans, text and formulas are copied. Styles, number formats, merged
        /// cells and widths are lost, and dates become plain numbers. DevExpress keeps all of these
        /// in either format.
        /// </summary>
        static NpoiWorkbook Copy(NpoiWorkbook source, bool xls)
        {
            var target = xls ? new HSSFWorkbook() : (NpoiWorkbook)new XSSFWorkbook();
            for (int i = 0; i < source.NumberOfSheets; i++)
            {
                var sheet = target.CreateSheet(source.GetSheetName(i));
                foreach (IRow row in source.GetSheetAt(i))
                {
                    var newRow = sheet.CreateRow(row.RowNum);
                    foreach (var cell in row.Cells)
                    {
                        var range = new Cell(sheet, row.RowNum, cell.ColumnIndex);
                        switch (cell.CellType)
                        {
                            case CellType.Numeric: range.SetValue(cell.NumericCellValue); break;
                            case CellType.Boolean: range.SetValue(cell.BooleanCellValue); break;
                            case CellType.String: range.SetValue(cell.StringCellValue); break;
                            case CellType.Formula: newRow.CreateCell(cell.ColumnIndex).SetCellFormula(cell.CellFormula); break;
                        }
                    }
                }
            }
            target.SetActiveSheet(source.ActiveSheetIndex);
            return target;
        }
    }

    public class WorksheetCollection
    {
        readonly NpoiWorkbook _workbook;
        internal WorksheetCollection(NpoiWorkbook workbook) { _workbook = workbook; }
        public Worksheet ActiveWorksheet => new Worksheet(_workbook.GetSheetAt(_workbook.ActiveSheetIndex));
    }

    public class Worksheet
    {
        readonly ISheet _sheet;
        internal Worksheet(ISheet sheet) { _sheet = sheet; }
        public Cell this[int rowIndex, int columnIndex] => new Cell(_sheet, rowIndex, columnIndex);
    }

    /// <summary>
    /// Always one cell here; a DevExpress Range may span many cells.
    /// </summary>
    public class Range
    {
        readonly ISheet _sheet;
        readonly int _row, _column;
        internal Range(ISheet sheet, int row, int column) { _sheet = sheet; _row = row; _column = column; }

        /// <summary>null clears the cell; numbers, bools and dates keep their type; anything else is written as text.</summary>
        public void SetValue(object value)
        {
            var row = _sheet.GetRow(_row) ?? _sheet.CreateRow(_row);
            var cell = row.GetCell(_column) ?? row.CreateCell(_column);
            var type = value == null ? TypeCode.Empty : Convert.GetTypeCode(value);
            if (type == TypeCode.Empty || type == TypeCode.DBNull) cell.SetBlank();
            else if (type == TypeCode.Boolean) cell.SetCellValue((bool)value);
            else if (type >= TypeCode.SByte && type <= TypeCode.Decimal && !(value is Enum)) cell.SetCellValue(Convert.ToDouble(value));
            else if (value is DateTime date) cell.SetCellValue(date);
            else cell.SetCellValue(Convert.ToString(value));
        }
    }

    public class Cell : Range
    {
        internal Cell(ISheet sheet, int row, int column) : base(sheet, row, column) { }
    }
}
