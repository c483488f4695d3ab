/*
 * Formats numbers and dates with en-US conventions, so output does not depend on the server
 * culture.
 */
using System;
using System.Data;
using System.Globalization;

public class Converter
{
    static readonly CultureInfo US = new CultureInfo("en-US");

    public string GetDateFormat()
    {
        return GetDateFormat("Date");
    }

    /// <summary>
    /// The type argument is ignored, so every kind gets dd-MM-yyyy.
    /// </summary>
    public string GetDateFormat(string type)
    {
        return "dd-MM-yyyy";
    }

    public string formatmoneyinUs(decimal value)
    {
        // For example, 1234567.5 becomes 1,234,567.50. The next method rounds to whole units, so
        // 1234.6 gives 1,235.
        return value.ToString("#,##0.00", US);
    }

    public string getFormattedvalueWithounDecimalPlaceOriginalSign(decimal value)
    {
        return value.ToString("#,##0", US);
    }

    public string ArrangeDate2(string date)
    {
        return Convert.ToDateTime(date).ToString("dd-MMM-yyyy", US);
    }

    public string ConvertDataTableToXML(DataTable table)
    {
        DataSet ds = new DataSet();
        // Works on a copy because a table can belong to only one DataSet. The caller's table also
        // keeps its own name.
        DataTable copy = table.Copy();
        copy.TableName = "Table";
        ds.Tables.Add(copy);
        return ds.GetXml();
    }
}
