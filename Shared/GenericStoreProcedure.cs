/*
 * Runs a stored procedure with no timeout and returns all its result sets as a DataSet. Each
 * parameter is a name|type|size|value string. companyid|_varchar|10|X becomes @companyid
 * varchar(10) = X, and segment|_int|0|5 becomes @segment int = 5.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

public class GenericStoreProcedure
{
    public enum ParamDBType { _varchar, _int }
    public enum ParamType { _in }

    public DataSet Procedure_DataSet(string[] parameters, string procedure)
    {
        DataSet ds = new DataSet();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DBConnectionDefault"]))
        using (SqlCommand cmd = new SqlCommand(procedure, con))
        {
            cmd.CommandType = CommandType.StoredProcedure;
            cmd.CommandTimeout = 0;
            foreach (string parameter in parameters)
            {
                string[] part = parameter.Split('|');
                // Any type other than _int is sent as varchar, so the size part must be a number.
                // Only the fourth part is used as the value, so a value holding a | is cut there.
                if (part[1] == ParamDBType._int.ToString())
                    cmd.Parameters.Add("@" + part[0], SqlDbType.Int).Value = Convert.ToInt32(part[3]);
                else
                    cmd.Parameters.Add("@" + part[0], SqlDbType.VarChar, Convert.ToInt32(part[2])).Value = part[3];
            }
            using (SqlDataAdapter adapter = new SqlDataAdapter(cmd))
                adapter.Fill(ds);
        }
        return ds;
    }
}
