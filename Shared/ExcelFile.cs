/*
 * Builds an .xlsx sheet from a DataTable with ClosedXML and sends it as a download. The sheet
 * holds header lines, a bold row of column names, the data rows, then footer lines. Send is shared
 * with GenericExcelExport: it saves the file under the given path on the server, then streams it.
 */
using System.Data;
using System.IO;
using System.Web;
using ClosedXML.Excel;

public class ExcelFile
{
    public void ExportToExcelforExcel(DataTable table, string title, string totalLabel, DataTable header, DataTable footer)
    {
        using (XLWorkbook book = new XLWorkbook())
        {
            IXLWorksheet sheet = book.Worksheets.Add(title);
            int row = 1;
            // Only the first column of each header and footer row is written, into column A.
            foreach (DataRow dr in header.Rows)
                sheet.Cell(row++, 1).Value = dr[0].ToString();
            for (int c = 0; c < table.Columns.Count; c++)
            {
                sheet.Cell(row, c + 1).Value = table.Columns[c].ColumnName;
                sheet.Cell(row, c + 1).Style.Font.Bold = true;
            }
            foreach (DataRow dr in table.Rows)
            {
                row++;
                for (int c = 0; c < table.Columns.Count; c++)
                    sheet.Cell(row, c + 1).SetValue(dr[c].ToString());
            }
            foreach (DataRow dr in footer.Rows)
                sheet.Cell(++row, 1).Value = dr[0].ToString();
            Send(book, Path.Combine(HttpContext.Current.Server.MapPath("~/Documents/"), title + ".xlsx"));
        }
    }

    internal static void Send(XLWorkbook book, string path)
    {
        book.SaveAs(path);
        HttpResponse response = HttpContext.Current.Response;
        response.Clear();
        response.ContentType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
        response.AddHeader("Content-Disposition", "attachment; filename=\"" + Path.GetFileName(path) + "\"");
        response.TransmitFile(path);
        // End stops the request after the file, so code after the export call does not run.
        response.End();
    }
}
