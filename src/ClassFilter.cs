/*
 * Loads the lists a class is picked by, each from one parameterized query on the "DSN" database:
 * Select runs the query and Bind replaces the list's items with trimmed text and value pairs.
 * Batch and degree depend only on the college. Branch needs the chosen degree's course id, and sem
 * and sec need the batch year and the branch's degree code, so a caller binds them in that order.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using System.Web.UI.WebControls;

// Fills the class filter lists (batch, degree, branch, sem, sec) of the alternate schedule and absentee pages.
public static class ClassFilter
{
    /// <summary>
    /// nameValues alternates parameter name and value; a trailing name without a value is skipped,
    /// since the loop needs i + 1 inside the array.
    /// </summary>
    static DataTable Select(string sql, params string[] nameValues)
    {
        DataTable dt = new DataTable();
        using (SqlConnection con = new SqlConnection(ConfigurationManager.AppSettings["DSN"]))
        {
            SqlCommand cmd = new SqlCommand(sql, con);
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                cmd.Parameters.AddWithValue(nameValues[i], Convert.ToString(nameValues[i + 1]));
            SqlDataAdapter da = new SqlDataAdapter(cmd);
            da.Fill(dt);
        }
        return dt;
    }

    static void Bind(DropDownList ddl, DataTable dt, string textField, string valueField)
    {
        // Clearing first means a rebind replaces the items rather than appending to them; an empty
        // table leaves the list empty.
        ddl.Items.Clear();
        foreach (DataRow dr in dt.Rows)
            ddl.Items.Add(new ListItem(Convert.ToString(dr[textField]).Trim(), Convert.ToString(dr[valueField]).Trim()));
    }

    public static void BindBatch(DropDownList ddlbatch, string collegecode)
    {
        DataTable dt = Select("select distinct batch_year from Registration where college_code=@collegecode and batch_year is not null order by batch_year desc", "@collegecode", collegecode);
        Bind(ddlbatch, dt, "batch_year", "batch_year");
    }

    public static void BindDegree(DropDownList ddldegree, string collegecode)
    {
        DataTable dt = Select("select distinct course_id, course_name from Course where college_code=@collegecode order by course_id", "@collegecode", collegecode);
        Bind(ddldegree, dt, "course_name", "course_id");
    }

    public static void BindBranch(DropDownList ddlbranch, string courseId, string collegecode)
    {
        DataTable dt = Select("select distinct d.degree_code, dp.dept_name from Degree d join Department dp on dp.dept_code=d.dept_code where d.course_id=@courseid and d.college_code=@collegecode order by d.degree_code", "@courseid", courseId, "@collegecode", collegecode);
        // The value is degree_code, which BindSem and BindSec take as degreeCode.
        Bind(ddlbranch, dt, "dept_name", "degree_code");
    }

    public static void BindSem(DropDownList ddlsem, string batchYear, string degreeCode)
    {
        DataTable dt = Select("select distinct semester from seminfo where batch_year=@batchyear and degree_code=@degreecode order by semester", "@batchyear", batchYear, "@degreecode", degreeCode);
        Bind(ddlsem, dt, "semester", "semester");
    }

    public static void BindSec(DropDownList ddlsec, string batchYear, string degreeCode)
    {
        DataTable dt = Select("select distinct sections from Registration where batch_year=@batchyear and degree_code=@degreecode and cc=0 and delflag=0 and exam_flag<>'debar' and isnull(sections,'')<>'' order by sections", "@batchyear", batchYear, "@degreecode", degreeCode);
        Bind(ddlsec, dt, "sections", "sections");
        // A class with no sections gets a disabled, empty list, whose selected value is then
        // empty.
        ddlsec.Enabled = ddlsec.Items.Count > 0;
    }
}
