using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace DravanoDataAccess
{
    /// <summary>
    /// Direct SQL helper used by the alternate schedule page, on the database in appSettings "DSN".
    /// </summary>
    public class DravanoDirectAccess
    {
        /// <summary>
        /// Runs the query and returns its first result set.
        /// </summary>
        public DataTable selectDataTable(string sql)
        {
            DataTable dt = new DataTable();
            using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DSN"]))
            {
                SqlDataAdapter da = new SqlDataAdapter(sql, con);
                da.Fill(dt);
            }
            return dt;
        }

        /// <summary>
        /// Returns the first column of the first row as text, or "" when there is no row.
        /// </summary>
        public string selectScalarString(string sql)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DSN"]))
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(sql, con);
                using (SqlDataReader dr = cmd.ExecuteReader())
                {
                    if (dr.Read())
                    {
                        return Convert.ToString(dr[0]);
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Runs the insert statement and returns the rows affected.
        /// </summary>
        public int insertData(string sql)
        {
            return updateData(sql);
        }

        /// <summary>
        /// Runs the statement and returns the rows affected.
        /// </summary>
        public int updateData(string sql)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DSN"]))
            {
                con.Open();
                SqlCommand cmd = new SqlCommand(sql, con);
                return cmd.ExecuteNonQuery();
            }
        }
    }
}
