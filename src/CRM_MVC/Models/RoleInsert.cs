/*
 * Runs role create, read, update and delete through stored procedures on the "Admin" connection,
 * opening a new connection per call and keeping no state between calls. A role here is an ID, a
 * title and a status read as one char. Readers map every returned row into a BD_Roles list, and
 * writers turn the procedure's result into an ID or a success flag.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace CRM_MVC.Models
{
    public class RoleInsert
    {
        /// <summary>
        /// Sends only title and status, leaving RoleID out. It returns the scalar when that is at
        /// least 1 and 0 otherwise, so a null or DBNull-free empty result gives 0.
        /// </summary>
        public int AddNewRole(BD_Roles roles)
        {
            using (SqlConnection cn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("BD_Roles_Insert", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@Title", roles.Title);
                cmd.Parameters.AddWithValue("@Status", roles.Status);
                cn.Open();
                int i = Convert.ToInt32(cmd.ExecuteScalar());
                cn.Close();
                if (i >= 1)
                {
                    return i;
                }
                return 0;
            }
        }
        /// <summary>
        /// Maps every BD_Roles_SelectAll row; an empty result gives an empty list.
        /// </summary>
        public List<BD_Roles> GetRoles()
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                List<BD_Roles> masters = new List<BD_Roles>();
                SqlCommand cmd = new SqlCommand("BD_Roles_SelectAll", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                con.Open();
                adapter.Fill(dt);
                con.Close();

                foreach (DataRow dr in dt.Rows)
                {
                    // Convert.ToChar accepts a one-character string such as "A" but throws
                    // FormatException on longer text. It also throws InvalidCastException on
                    // DBNull, as does a DBNull RoleID. A DBNull Title becomes an empty string.
                    masters.Add(new BD_Roles
                    {
                        RoleID = Convert.ToInt32(dr["RoleID"]),
                        Title = Convert.ToString(dr["Title"]),
                        Status = Convert.ToChar(dr["Status"])

                    });
                }
                return masters;
            }
        }
        /// <summary>
        /// Returns the role's rows wrapped in a list, mapped the same way as in GetRoles; a RoleID
        /// with no row yields an empty list.
        /// </summary>
        public List<BD_Roles> GetEditRole(int RoleID)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))                
            {
                List<BD_Roles> masters = new List<BD_Roles>();
                SqlCommand cmd = new SqlCommand("BD_Roles_SelectOne", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@RoleID", RoleID);

                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                con.Open();
                adapter.Fill(dt);
                con.Close();

                foreach (DataRow dr in dt.Rows)
                {
                    masters.Add(new BD_Roles
                    {
                        RoleID = Convert.ToInt32(dr["RoleID"]),
                        Title = Convert.ToString(dr["Title"]),
                        Status = Convert.ToChar(dr["Status"])
                    });
                }
                return masters;
            }
        }
        /// <summary>
        /// Unlike AddNewRole, it reports success as a bool from the affected-row count rather than
        /// returning an ID, so 0 or -1 gives false.
        /// </summary>
        public bool UpdateRole(BD_Roles roles)
        {
            using (SqlConnection cn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("BD_Roles_Update", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@RoleID", roles.RoleID);
                cmd.Parameters.AddWithValue("@Title", roles.Title);
                cmd.Parameters.AddWithValue("@Status", roles.Status);
            
                cn.Open();
                int i = cmd.ExecuteNonQuery();
                cn.Close();
                if (i >= 1)
                {
                    return true;
                }

                return false;
            }
        }
        /// <summary>
        /// Returns true only when RolesMaster_Delete reports at least one affected row.
        /// </summary>
        public bool DeleteRoles(int RoleID)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("RolesMaster_Delete", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@RoleID", RoleID);
                con.Open();
                int i = cmd.ExecuteNonQuery();
                con.Close();
                if (i >= 1)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
