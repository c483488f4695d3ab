/*
 * Runs a stored procedure with no timeout and returns its first result set as a DataTable.
 * Parameters come as parallel arrays of names, type codes and values.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

public static class SQLProcedures
{
    public static DataTable SelectProcedureArr(string procedure, string[] names, string[] types, string[] values)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand(procedure, con))
        {
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 0;
            // names drives the loop, so types and values need at least as many entries. A null or
            // empty name skips that slot.
            for (int i = 0; i < names.Length; i++)
            {
                if (string.IsNullOrEmpty(names[i]))
                    continue;
                switch (types[i])
                {
                    case "I": cmd.Parameters.Add("@" + names[i], SqlDbType.Int).Value = Convert.ToInt32(values[i]); break;
                    case "D": cmd.Parameters.Add("@" + names[i], SqlDbType.DateTime).Value = Convert.ToDateTime(values[i]); break;
                    case "DE": cmd.Parameters.Add("@" + names[i], SqlDbType.Decimal).Value = Convert.ToDecimal(values[i]); break;
                    default: cmd.Parameters.Add("@" + names[i], SqlDbType.NVarChar, -1).Value = (object)values[i] ?? DBNull.Value; break;
                }
            }
            using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                adapter.Fill(dt);
        }
        return dt;
    }
}
