/*
 * Runs create, read, update and delete for icons through stored procedures on the "Admin"
 * connection string, opening a fresh connection in each call and keeping no state between calls.
 * Writers send IconMaster fields as parameters and turn the procedure's scalar or row count into
 * an ID, 0 or a flag. Readers fill a DataTable and map each row to an IconMaster, giving DBNull
 * columns default values. If the "Admin" entry is absent, ConfigurationManager returns null and
 * every method throws before reaching the database.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace CRM_MVC.Models
{
    public class IconmasterInsert
    {
        /// <summary>
        /// Inserts an icon, taking the audit IDs and dates straight from master. It returns the
        /// procedure's first-row, first-column value when that is at least 1, and 0 otherwise: a
        /// scalar of 17 returns 17, while no rows (null, converted to 0) or -1 both return 0.
        /// </summary>
        public int AddNewIcon(IconMaster master)
        {
            using (SqlConnection cn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("IconMaster_Insert", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@IconName", master.IconName);
                cmd.Parameters.AddWithValue("@ClassName", master.ClassName);
                cmd.Parameters.AddWithValue("@Status", master.Status);
                cmd.Parameters.AddWithValue("@CreatedBy", master.CreatedBy);
                cmd.Parameters.AddWithValue("@CreatedDate", master.CreatedDate);
                cmd.Parameters.AddWithValue("@ModifiedBy", master.ModifiedBy);
                cmd.Parameters.AddWithValue("@ModifiedDate", master.ModifiedDate);

                cn.Open();
                // A null scalar converts to 0, but a DBNull scalar makes Convert.ToInt32 throw
                // InvalidCastException; the using block still disposes the connection.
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
        /// Returns every GetAllIconmaster row as an IconMaster, in the order the procedure gives
        /// them; an empty result gives an empty list, not null.
        /// </summary>
        public List<IconMaster> GetIconMaster() 

        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))

            {
                List<IconMaster> masters = new List<IconMaster>();
                SqlCommand cmd = new SqlCommand("GetAllIconmaster", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                con.Open();
                adapter.Fill(dt);
                con.Close();

                foreach (DataRow dr in dt.Rows)
                {
                    // DBNull text columns become null here. Audit columns pass through strings, so
                    // a DBNull ID becomes null and then 0, a DBNull date becomes
                    // DateTime.MinValue, and a non-null date is printed and reparsed in the
                    // current culture, losing fractions of a second. A DBNull IconID throws
                    // InvalidCastException.
                    masters.Add(new IconMaster
                    {
                        IconID = Convert.ToInt32(dr["IconID"]),
                        IconName= (dr["IconName"] == DBNull.Value)? null: dr["IconName"].ToString(),
                        ClassName = (dr["ClassName"] == DBNull.Value) ? null : dr["ClassName"].ToString(),
                        Status= (dr["Status"] == DBNull.Value) ? null : dr["Status"].ToString(),
                        CreatedBy = Convert.ToInt32((dr["CreatedBy"] == DBNull.Value) ? null : dr["CreatedBy"].ToString()),
                        CreatedDate = Convert.ToDateTime((dr["CreatedDate"] == DBNull.Value) ? null : dr["CreatedDate"].ToString()),
                        ModifiedBy = Convert.ToInt32((dr["ModifiedBy"] == DBNull.Value) ? null : dr["ModifiedBy"].ToString()),
                        ModifiedDate = Convert.ToDateTime((dr["ModifiedDate"] == DBNull.Value) ? null : dr["ModifiedDate"].ToString()),
                    });
                }
                return masters;
            }
        }
        /// <summary>
        /// Returns the IconIDMaster_Edit rows for one IconID as a list rather than one object; the
        /// list is empty when the ID matches no row.
        /// </summary>
        public List<IconMaster> GetEditIconMaster(int IconID)

        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))

            {
                List<IconMaster> masters = new List<IconMaster>();
                SqlCommand cmd = new SqlCommand("IconIDMaster_Edit", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@IconID", IconID);

                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                con.Open();
                adapter.Fill(dt);
                con.Close();


                foreach (DataRow dr in dt.Rows)
                {
                    // Unlike GetIconMaster, Convert.ToString turns DBNull text columns into empty
                    // strings, not null; audit columns fall back to 0 and DateTime.MinValue in the
                    // same way.
                    masters.Add(new IconMaster
                    {
                        IconID = Convert.ToInt32(dr["IconID"]),
                        IconName = Convert.ToString(dr["IconName"]),
                        ClassName = Convert.ToString(dr["ClassName"]),
                        Status = Convert.ToString(dr["Status"]),
                        CreatedBy = Convert.ToInt32((dr["CreatedBy"] == DBNull.Value) ? null : dr["CreatedBy"].ToString()),
                        CreatedDate = Convert.ToDateTime((dr["CreatedDate"] == DBNull.Value) ? null : dr["CreatedDate"].ToString()),
                        ModifiedBy = Convert.ToInt32((dr["ModifiedBy"] == DBNull.Value) ? null : dr["ModifiedBy"].ToString()),
                        ModifiedDate = Convert.ToDateTime((dr["ModifiedDate"] == DBNull.Value) ? null : dr["ModifiedDate"].ToString()),
                    });
                }
                return masters;
            }
        }
        /// <summary>
        /// Sends every field, with IconID as the key and the creation audit pair included, so an
        /// object whose CreatedBy and CreatedDate were never loaded sends 0 and its own
        /// construction time. Returns the scalar when it is at least 1 and 0 otherwise, as
        /// AddNewIcon does.
        /// </summary>
        public int UpdateIconMaster(IconMaster icon)
        {
            using (SqlConnection cn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("IconMaster_Update", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@IconID", icon.IconID);
                cmd.Parameters.AddWithValue("@IconName", icon.IconName);
                cmd.Parameters.AddWithValue("@ClassName", icon.ClassName);
                cmd.Parameters.AddWithValue("@Status", icon.Status);
                cmd.Parameters.AddWithValue("@CreatedBy", icon.CreatedBy);
                cmd.Parameters.AddWithValue("@CreatedDate", icon.CreatedDate);
                cmd.Parameters.AddWithValue("@ModifiedBy", icon.ModifiedBy);
                cmd.Parameters.AddWithValue("@ModifiedDate", icon.ModifiedDate);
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
        /// Returns true only when IconMaster_Delete reports at least one affected row. A count of
        /// 0, or the -1 ADO.NET returns when no row count is reported, gives false.
        /// </summary>
        public bool DeleteIconMaster(int IconID)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("IconMaster_Delete", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@IconID", IconID);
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
