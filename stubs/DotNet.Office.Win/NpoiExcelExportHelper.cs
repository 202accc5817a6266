// Stand-in for NpoiExcelExportHelper of the outside DotNet.Office.Win library (not served by any
// registry): reads the first sheet of an Excel file into a DataTable through NPOI.
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace DotNet.Office.Win
{
    /// <summary>
    /// Excel import helpers. The first row of the first sheet gives the column names; every later
    /// row that is not blank becomes a DataRow of cell texts, as Excel shows them.
    /// </summary>
    public static class NpoiExcelExportHelper
    {
        /// <summary>
        /// Reads an Excel 97-2003 (.xls) file. A file held open elsewhere throws IOException.
        /// </summary>
        public static DataTable ExcelToTableForXLS(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                return SheetToTable(new HSSFWorkbook(stream));
            }
        }

        /// <summary>
        /// Reads an Excel 2007 (.xlsx) file. A file held open elsewhere throws IOException.
        /// </summary>
        public static DataTable ExcelToTableForXLSX(string filePath)
        {
            using (var stream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                return SheetToTable(new XSSFWorkbook(stream));
            }
        }

        private static DataTable SheetToTable(IWorkbook workbook)
        {
            var table = new DataTable();
            ISheet sheet = workbook.NumberOfSheets > 0 ? workbook.GetSheetAt(0) : null;
            IRow header = sheet == null ? null : sheet.GetRow(sheet.FirstRowNum);
            if (header == null)
            {
                return table;
            }

            var formatter = new DataFormatter();
            IFormulaEvaluator evaluator = workbook.GetCreationHelper().CreateFormulaEvaluator();
            int columnCount = 0;
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row != null && row.LastCellNum > columnCount)
                {
                    columnCount = row.LastCellNum;
                }
            }
            for (int c = 0; c < columnCount; c++)
            {
                string name = formatter.FormatCellValue(header.GetCell(c), evaluator).Trim();
                if (name.Length == 0 || table.Columns.Contains(name))
                {
                    name = "Column" + (c + 1);
                }
                table.Columns.Add(name, typeof(string));
            }

            for (int r = sheet.FirstRowNum + 1; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                if (row == null)
                {
                    continue;
                }
                DataRow dataRow = table.NewRow();
                bool blank = true;
                for (int c = 0; c < columnCount; c++)
                {
                    string text = formatter.FormatCellValue(row.GetCell(c), evaluator);
                    dataRow[c] = text;
                    blank &= string.IsNullOrWhiteSpace(text);
                }
                if (!blank)
                {
                    table.Rows.Add(dataRow);
                }
            }
            return table;
        }
    }
}
