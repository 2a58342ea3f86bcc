// Part of the FlexCel stand-in (see Core.cs): NPOI helpers shared by ExcelFile and FlexCelReport: cells, sheet copies
// between workbooks of either kind (HSSF/XSSF), images and colour fonts.
using System.Collections.Generic;
using System.Linq;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace FlexCel.Core
{
    internal static class Workbooks
    {
        /// <summary>Excel's default palette, to find the colour index nearest to an RGB colour.</summary>
        internal static readonly HSSFPalette Palette = new HSSFWorkbook().GetCustomPalette();

        internal static ICell Cell(ISheet sheet, int row, int col)
        {
            var r = sheet.GetRow(row) ?? sheet.CreateRow(row);
            return r.GetCell(col) ?? r.CreateCell(col);
        }

        internal static IWorkbook Convert(IWorkbook source, bool xlsx)
        {
            var target = xlsx ? new XSSFWorkbook() : (IWorkbook)new HSSFWorkbook();
            for (int i = 0; i < source.NumberOfSheets; i++)
            {
                var sheet = source.GetSheetAt(i);
                var copy = target.CreateSheet(sheet.SheetName);
                CopySheet(sheet, copy);
                short tab = sheet is XSSFSheet xs ? (xs.TabColor?.Indexed ?? (short)0) : sheet.TabColorIndex;
                if (tab > 0 && tab < 64) { if (copy is XSSFSheet x) x.SetTabColor(tab); else copy.TabColorIndex = tab; }
                foreach (var p in Pictures(sheet))
                    AddPicture(copy, p.PictureData.Data, p.PictureData.PictureType, p.ClientAnchor.Col1, p.ClientAnchor.Row1, p.ClientAnchor.Col2, p.ClientAnchor.Row2);
            }
            target.SetActiveSheet(source.ActiveSheetIndex);
            return target;
        }

        /// <summary>Cells with values, styles and rich text runs, row heights, column widths, merged cells.</summary>
        internal static void CopySheet(ISheet source, ISheet target)
        {
            var styles = new Dictionary<short, ICellStyle>();
            var fonts = new Dictionary<short, IFont>();
            int maxCol = 0;
            foreach (IRow row in source)
            {
                var newRow = target.CreateRow(row.RowNum);
                newRow.Height = row.Height;
                maxCol = System.Math.Max(maxCol, (int)row.LastCellNum);
                foreach (var cell in row.Cells)
                {
                    var newCell = newRow.CreateCell(cell.ColumnIndex);
                    if (!styles.TryGetValue(cell.CellStyle.Index, out var style))
                        styles[cell.CellStyle.Index] = style = CopyStyle(cell.CellStyle, source.Workbook, target.Workbook);
                    newCell.CellStyle = style;
                    CopyValue(cell, newCell, fonts);
                }
            }
            for (int c = 0; c < maxCol; c++) target.SetColumnWidth(c, source.GetColumnWidth(c));
            for (int i = 0; i < source.NumMergedRegions; i++) target.AddMergedRegion(source.GetMergedRegion(i));
        }

        static ICellStyle CopyStyle(ICellStyle style, IWorkbook from, IWorkbook to)
        {
            var copy = to.CreateCellStyle();
            if (copy.GetType() == style.GetType()) { copy.CloneStyleFrom(style); return copy; }
            copy.WrapText = style.WrapText; copy.Alignment = style.Alignment; copy.VerticalAlignment = style.VerticalAlignment;
            copy.FillPattern = style.FillPattern; copy.FillForegroundColor = style.FillForegroundColor;
            copy.BorderTop = style.BorderTop; copy.BorderBottom = style.BorderBottom; copy.BorderLeft = style.BorderLeft; copy.BorderRight = style.BorderRight;
            copy.DataFormat = to.CreateDataFormat().GetFormat(style.GetDataFormatString());
            var font = style.GetFont(from);
            var newFont = to.CreateFont();
            newFont.FontName = font.FontName; newFont.FontHeight = font.FontHeight; newFont.IsBold = font.IsBold; newFont.IsItalic = font.IsItalic; newFont.Color = font.Color;
            copy.SetFont(newFont);
            return copy;
        }

        static void CopyValue(ICell cell, ICell copy, Dictionary<short, IFont> fonts)
        {
            switch (cell.CellType)
            {
                case CellType.Numeric: copy.SetCellValue(cell.NumericCellValue); break;
                case CellType.Boolean: copy.SetCellValue(cell.BooleanCellValue); break;
                case CellType.Error: copy.SetCellErrorValue(cell.ErrorCellValue); break;
                case CellType.Formula: copy.SetCellFormula(cell.CellFormula); break;
                case CellType.String:
                    var text = cell.RichStringCellValue;
                    var rich = copy.Sheet.Workbook.GetCreationHelper().CreateRichTextString(text.String);
                    for (int i = 0; i < text.NumFormattingRuns; i++)
                    {
                        var font = text is HSSFRichTextString h ? cell.Sheet.Workbook.GetFontAt(h.GetFontOfFormattingRun(i)) : ((XSSFRichTextString)text).GetFontOfFormattingRun(i);
                        int start = text.GetIndexOfFormattingRun(i), end = i + 1 < text.NumFormattingRuns ? text.GetIndexOfFormattingRun(i + 1) : text.Length;
                        if (font != null && end > start) rich.ApplyFont(start, end, ColorFont(copy.Sheet.Workbook, font.Color, fonts));
                    }
                    copy.SetCellValue(rich);
                    break;
            }
        }

        /// <summary>The workbook's default font in another colour, made once per colour.</summary>
        internal static IFont ColorFont(IWorkbook wb, short color, Dictionary<short, IFont> fonts)
        {
            if (fonts.TryGetValue(color, out var font)) return font;
            var basis = wb.GetFontAt(0);
            font = wb.CreateFont();
            font.FontName = basis.FontName; font.FontHeight = basis.FontHeight; font.Color = color;
            return fonts[color] = font;
        }

        internal static List<IPicture> Pictures(ISheet sheet)
        {
            var drawing = sheet.DrawingPatriarch;
            return drawing is HSSFPatriarch h ? h.Children.OfType<IPicture>().ToList()
                : drawing is XSSFDrawing x ? x.GetShapes().OfType<IPicture>().ToList() : new List<IPicture>();
        }

        internal static void AddPicture(ISheet sheet, byte[] data, PictureType type, int col1, int row1, int col2, int row2)
        {
            int picture = sheet.Workbook.AddPicture(data, type);
            var anchor = sheet.Workbook.GetCreationHelper().CreateClientAnchor();
            anchor.Col1 = col1; anchor.Row1 = row1; anchor.Col2 = col2; anchor.Row2 = row2;
            (sheet.DrawingPatriarch ?? sheet.CreateDrawingPatriarch()).CreatePicture(anchor, picture);
        }

        internal static TXlsImgType ImgType(PictureType type)
        {
            switch (type)
            {
                case PictureType.PNG: return TXlsImgType.Png;
                case PictureType.JPEG: return TXlsImgType.Jpeg;
                case PictureType.DIB: case PictureType.BMP: return TXlsImgType.Bmp;
                case PictureType.EMF: return TXlsImgType.Emf;
                case PictureType.WMF: return TXlsImgType.Wmf;
                default: return TXlsImgType.Unknown;
            }
        }

        internal static PictureType PicType(TXlsImgType type)
        {
            switch (type)
            {
                case TXlsImgType.Jpeg: return PictureType.JPEG;
                case TXlsImgType.Bmp: return PictureType.DIB;
                case TXlsImgType.Emf: return PictureType.EMF;
                case TXlsImgType.Wmf: return PictureType.WMF;
                default: return PictureType.PNG;
            }
        }
    }
}
