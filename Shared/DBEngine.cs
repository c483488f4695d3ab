/*
 * Wraps SQL Server access for the pages. Each call opens its own connection through SqlDataAdapter
 * or SqlCommand, runs one statement and disposes it. Most helpers build the statement by joining
 * the given table, field, where and order-by text, so callers pass ready SQL fragments. Only the
 * parameter overload of GetDataTable and Call_CheckPageaccessebility bind values as parameters.
 * GetFieldValue returns a string grid that AddDataToDropDownList turns into list items.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Web;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxEditors;

public class DBEngine
{
    readonly string connectionString;

    public DBEngine(string connection)
    {
        // Null or empty picks the DBConnectionDefault app setting, which is how the other classes
        // here reach the default database.
        connectionString = string.IsNullOrEmpty(connection) ? ConfigurationManager.AppSettings["DBConnectionDefault"] : connection;
    }

    public DataTable GetDataTable(string sql, params SqlParameter[] parameters)
    {
        DataTable dt = new DataTable();
        using (SqlDataAdapter adapter = new SqlDataAdapter(sql, connectionString))
        {
            // With no parameters AddRange adds nothing, so the string-only helpers land here too.
            // Fill opens and closes the connection itself.
            adapter.SelectCommand.Parameters.AddRange(parameters);
            adapter.Fill(dt);
        }
        return dt;
    }

    public DataTable GetDataTable(string table, string fields)
    {
        return GetDataTable("select " + fields + " from " + table);
    }

    public DataTable GetDataTable(string table, string fields, string where)
    {
        // An empty where returns the whole table.
        return GetDataTable("select " + fields + " from " + table + (string.IsNullOrEmpty(where) ? "" : " where " + where));
    }

    public string[,] GetFieldValue(string table, string fields, string where, int count)
    {
        return GetFieldValue(table, fields, where, count, null);
    }

    public string[,] GetFieldValue(string table, string fields, string where, int count, string orderBy)
    {
        DataTable dt = GetDataTable("select " + fields + " from " + table + (string.IsNullOrEmpty(where) ? "" : " where " + where) + (string.IsNullOrEmpty(orderBy) ? "" : " order by " + orderBy));
        // Always at least one row. A query with no rows still yields a grid whose first row is all
        // n, the marker AddDataToDropDownList skips.
        string[,] values = new string[Math.Max(dt.Rows.Count, 1), count];
        for (int i = 0; i < count; i++)
            values[0, i] = "n";
        for (int r = 0; r < dt.Rows.Count; r++)
            for (int i = 0; i < count; i++)
                values[r, i] = dt.Rows[r][i] == DBNull.Value ? null : Convert.ToString(dt.Rows[r][i]);
        return values;
    }

    public DataSet PopulateData(string fields, string table, string where)
    {
        DataSet ds = new DataSet();
        using (SqlDataAdapter adapter = new SqlDataAdapter("select " + fields + " from " + table + " where " + where, connectionString))
            adapter.Fill(ds, "TableName");
        return ds;
    }

    int Execute(string sql)
    {
        using (SqlConnection con = new SqlConnection(connectionString))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            con.Open();
            // Returns the number of rows affected as ExecuteNonQuery reports it.
            return cmd.ExecuteNonQuery();
        }
    }

    public int InsurtFieldValue(string table, string fields, string values)
    {
        return Execute("insert into " + table + " (" + fields + ") values (" + values + ")");
    }

    public int SetFieldValue(string table, string set, string where)
    {
        return Execute("update " + table + " set " + set + " where " + where);
    }

    public int DeleteValue(string table, string where)
    {
        return Execute("delete from " + table + " where " + where);
    }

    public int getCount(string table, string where)
    {
        return Convert.ToInt32(GetDataTable("select count(*) from " + table + " where " + where).Rows[0][0]);
    }

    public DateTime GetDate()
    {
        // The time comes from the database server, not the web server's clock.
        return Convert.ToDateTime(GetDataTable("select getdate()").Rows[0][0]);
    }

    public string GetDate(int style)
    {
        // The style argument is ignored. The format is always day, short month name, year and time
        // to milliseconds, in invariant culture.
        return GetDate().ToString("dd MMM yyyy HH:mm:ss:fff", CultureInfo.InvariantCulture);
    }

    public void AddDataToDropDownList(string[,] data, DropDownList list)
    {
        list.Items.Clear();
        // Column 0 becomes the item value and column 1 its text, so data needs at least two
        // columns. Rows whose first value is n, such as the filler row of an empty result, are
        // skipped.
        for (int r = 0; r < data.GetLength(0); r++)
            if (data[r, 0] != "n")
                list.Items.Add(new ListItem(data[r, 1], data[r, 0]));
    }

    public void AddDataToDropDownList(string[,] data, ASPxComboBox list, string firstItem)
    {
        // Relies on the combo box being a DropDownList. The first item, with firstItem as both
        // text and value, goes on top after filling.
        AddDataToDropDownList(data, (DropDownList)list);
        list.Items.Insert(0, new ListItem(firstItem, firstItem));
    }

    public void Call_CheckPageaccessebility(string url)
    {
        HttpContext context = HttpContext.Current;
        object user = context.Session["userid"];
        // Compares the file name of the URL path, ignoring case, with pa_page rows for the
        // signed-in user; …/src/Page.aspx?x=1 checks Page.aspx. No session user or no matching row
        // redirects to Default.aspx and ends the response.
        if (user == null || Convert.ToInt32(GetDataTable("select count(*) from tbl_master_pageaccess where pa_userid=@user and lower(pa_page)=lower(@page)",
                new SqlParameter("@user", Convert.ToInt32(user)), new SqlParameter("@page", System.IO.Path.GetFileName(new Uri(url).AbsolutePath))).Rows[0][0]) == 0)
            context.Response.Redirect("~/Default.aspx", true);
    }
}
