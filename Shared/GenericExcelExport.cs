/*
 * Writes a DataTable to an .xlsx sheet with ClosedXML: header lines, bold column names with set
 * widths, then typed data rows. The result is saved as folder/fileName.xlsx and downloaded through
 * ExcelFile.Send.
 */
using System;
using System.Data;
using System.IO;
using System.Web;
using ClosedXML.Excel;

public class GenericExcelExport
{
    public void ExportToExcel(string[] colTypes, string[] colSizes, string[] colWidths, DataTable table, string folder, string version, string fileName, string[] header)
    {
        using (XLWorkbook book = new XLWorkbook())
        {
            IXLWorksheet sheet = book.Worksheets.Add("Sheet1");
            int row = 1;
            foreach (string line in header)
                sheet.Cell(row++, 1).Value = line;
            for (int c = 0; c < table.Columns.Count; c++)
            {
                sheet.Cell(row, c + 1).Value = table.Columns[c].ColumnName;
                sheet.Cell(row, c + 1).Style.Font.Bold = true;
                // colWidths and colTypes need at least one entry per table column, and each width
                // must parse as a number.
                sheet.Column(c + 1).Width = Convert.ToDouble(colWidths[c]);
            }
            foreach (DataRow dr in table.Rows)
            {
                row++;
                for (int c = 0; c < table.Columns.Count; c++)
                {
                    IXLCell cell = sheet.Cell(row, c + 1);
                    // A DBNull leaves the cell empty.
                    if (dr[c] == DBNull.Value)
                        continue;
                    // V stores text. Any other code converts with Convert.ToDecimal and stores a
                    // number, so a non-numeric value in such a column throws.
                    if (colTypes[c] == "V")
                        cell.SetValue(Convert.ToString(dr[c]));
                    else
                        cell.SetValue(Convert.ToDecimal(dr[c]));
                }
            }
            ExcelFile.Send(book, Path.Combine(folder, fileName + ".xlsx"));
        }
    }
}
