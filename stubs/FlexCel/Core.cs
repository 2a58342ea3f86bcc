// Stand-in for FlexCel (TMS FlexCel Studio for .NET), namespace FlexCel.Core: the ExcelFile members and the value
// types the program calls, handing on to NPOI (HSSF for .xls, XSSF for .xlsx). Rows, columns, sheets, images and
// format ids are 1-based as in FlexCel; a workbook is kept in the NPOI kind it was opened or made in and converted
// on Save when another format is asked for. Colours are NPOI palette indexes (the nearest to the RGB asked for).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace FlexCel.Core
{
    public enum TFileFormats { Xls, Xlsx }
    public enum TXlsImgType { Unknown, Png, Jpeg, Bmp, Emf, Wmf }
    /// <summary>Values are the Excel error codes NPOI gives.</summary>
    public enum TFlxFormulaErrorValue { ErrNull = 0x00, ErrDiv0 = 0x07, ErrValue = 0x0F, ErrRef = 0x17, ErrName = 0x1D, ErrNum = 0x24, ErrNA = 0x2A }

    /// <summary>A formula cell: its text and the result cached in the file.</summary>
    public class TFormula
    {
        public TFormula(string text, object result) { Text = text; Result = result; }
        public string Text { get; }
        public object Result { get; }
    }

    /// <summary>A text cell with formatting runs; ToString gives the plain text.</summary>
    public class TRichString
    {
        readonly string _text;
        public TRichString(string text) { _text = text; }
        public override string ToString() => _text;
    }

    public struct TExcelColor
    {
        internal byte R, G, B;
        /// <summary>Takes 0xRRGGBB, e.g. 14838538 = 0xE26B0A.</summary>
        public static TExcelColor FromArgb(int rgb) => new TExcelColor { R = (byte)(rgb >> 16), G = (byte)(rgb >> 8), B = (byte)rgb };
        internal short Index => Workbooks.Palette.FindSimilarColor(R, G, B).Indexed;
    }

    /// <summary>A cell format: the NPOI style it was read from, with the properties callers change.</summary>
    public class TFlxFormat
    {
        internal int Style;
        public bool WrapText { get; set; }
    }

    /// <summary>Where an image sits: its anchor cells (0-based, as NPOI keeps them).</summary>
    public class TImageProperties
    {
        internal int Col1, Row1, Col2, Row2;
    }

    public abstract class ExcelFile
    {
        internal IWorkbook Wb = new HSSFWorkbook();
        int _active;
        internal ISheet Sheet => Wb.GetSheetAt(_active - 1);

        public void Open(string fileName)
        {
            using (var stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                Wb = WorkbookFactory.Create(stream);
            _active = Wb.NumberOfSheets == 0 ? 0 : Wb.ActiveSheetIndex + 1;
        }

        public void NewFile(int sheetCount)
        {
            Wb = new HSSFWorkbook();
            for (int i = 1; i <= sheetCount; i++) Wb.CreateSheet("Sheet" + i);
            _active = 1;
        }

        public void Save(Stream stream, TFileFormats fileFormat)
        {
            bool xlsx = fileFormat == TFileFormats.Xlsx;
            (xlsx == Wb is XSSFWorkbook ? Wb : Workbooks.Convert(Wb, xlsx)).Write(stream, true);
        }

        public int ActiveSheet { get => _active; set => _active = value; }
        public int SheetCount => Wb.NumberOfSheets;
        public string SheetName { get => Sheet.SheetName; set => Wb.SetSheetName(_active - 1, value); }
        public string GetSheetName(int sheet) => Wb.GetSheetName(sheet - 1);
        public TExcelColor SheetTabColor { set { if (Sheet is XSSFSheet x) x.SetTabColor(value.Index); else Sheet.TabColorIndex = value.Index; } }

        /// <summary>Rows up to the last one stored in the sheet.</summary>
        public int GetRowCount(int sheet) { var s = Wb.GetSheetAt(sheet - 1); return s.PhysicalNumberOfRows == 0 ? 0 : s.LastRowNum + 1; }
        public int RowCount => GetRowCount(_active);
        /// <summary>The last column holding a non-blank cell in the active sheet.</summary>
        public int ColCountOnlyData => Sheet.Cast<IRow>().SelectMany(r => r.Cells).Where(c => c.CellType != CellType.Blank).Select(c => c.ColumnIndex + 1).DefaultIfEmpty(0).Max();
        /// <summary>The number of cells stored in a row; index 1..count walks them in column order.</summary>
        public int ColCountInRow(int row) => Sheet.GetRow(row - 1)?.Cells.Count ?? 0;
        public int ColFromIndex(int row, int colIndex) => Sheet.GetRow(row - 1).Cells[colIndex - 1].ColumnIndex + 1;

        /// <summary>double, string, TRichString, bool, TFlxFormulaErrorValue, TFormula or null; XF gets the style id.</summary>
        public object GetCellValueIndexed(int row, int colIndex, ref int XF)
        {
            var cell = Sheet.GetRow(row - 1).Cells[colIndex - 1];
            XF = cell.CellStyle.Index;
            return cell.CellType == CellType.Formula ? new TFormula("=" + cell.CellFormula, Value(cell, cell.CachedFormulaResultType)) : Value(cell, cell.CellType);
        }

        static object Value(ICell cell, CellType type)
        {
            switch (type)
            {
                case CellType.Numeric: return cell.NumericCellValue;
                case CellType.Boolean: return cell.BooleanCellValue;
                case CellType.Error: return (TFlxFormulaErrorValue)cell.ErrorCellValue;
                case CellType.String:
                    var text = cell.RichStringCellValue;
                    return text.NumFormattingRuns > 0 ? new TRichString(text.String) : (object)text.String;
                default: return null;
            }
        }

        public void SetCellFromString(int row, int col, string value, int XF)
        {
            var cell = Workbooks.Cell(Sheet, row - 1, col - 1);
            cell.SetCellValue(value);
            if (XF >= 0) cell.CellStyle = Wb.GetCellStyleAt(XF);
        }

        public TFlxFormat GetCellVisibleFormatDef(int row, int col)
        {
            var style = Sheet.GetRow(row - 1)?.GetCell(col - 1)?.CellStyle ?? Wb.GetCellStyleAt(0);
            return new TFlxFormat { Style = style.Index, WrapText = style.WrapText };
        }

        /// <summary>Adds an NPOI style made from the format and returns its id.</summary>
        public int AddFormat(TFlxFormat format)
        {
            var style = Wb.CreateCellStyle();
            style.CloneStyleFrom(Wb.GetCellStyleAt(format.Style));
            style.WrapText = format.WrapText;
            return style.Index;
        }

        /// <summary>Width in 1/256 of a character, as NPOI takes it.</summary>
        public void SetColWidth(int col, int width) => Sheet.SetColumnWidth(col - 1, width);

        /// <summary>Copies sheets of another workbook (cells, styles, widths, merged cells; not images) in before destSheet.</summary>
        public void InsertAndCopySheets(int sourceSheet, int destSheet, int sheetCount, ExcelFile sourceWorkbook)
        {
            for (int i = 0; i < sheetCount; i++)
            {
                var source = sourceWorkbook.Wb.GetSheetAt(sourceSheet - 1 + i);
                var name = source.SheetName;
                for (int k = 2; Wb.GetSheet(name) != null; k++) name = source.SheetName + " (" + k + ")";
                Workbooks.CopySheet(source, Wb.CreateSheet(name));
                Wb.SetSheetOrder(name, destSheet - 1 + i);
            }
        }

        /// <summary>Deletes sheetCount sheets from the active one on.</summary>
        public void DeleteSheet(int sheetCount)
        {
            for (int i = 0; i < sheetCount; i++) Wb.RemoveSheetAt(_active - 1);
            if (_active > Wb.NumberOfSheets) _active = Wb.NumberOfSheets;
        }

        /// <summary>Images of the active sheet.</summary>
        public int ImageCount => Workbooks.Pictures(Sheet).Count;

        public TImageProperties GetImageProperties(int imageIndex)
        {
            var a = Workbooks.Pictures(Sheet)[imageIndex - 1].ClientAnchor;
            return new TImageProperties { Col1 = a.Col1, Row1 = a.Row1, Col2 = a.Col2, Row2 = a.Row2 };
        }

        public byte[] GetImage(int imageIndex, ref TXlsImgType imageType)
        {
            var data = Workbooks.Pictures(Sheet)[imageIndex - 1].PictureData;
            imageType = Workbooks.ImgType(data.PictureType);
            return data.Data;
        }

        public void AddImage(byte[] data, TXlsImgType imageType, TImageProperties properties)
            => Workbooks.AddPicture(Sheet, data, Workbooks.PicType(imageType), properties.Col1, properties.Row1, properties.Col2, properties.Row2);
    }
}
