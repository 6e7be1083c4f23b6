/*
 * Runs stored procedures on the "Admin" connection for domains, modules and module–role links;
 * each method opens its own connection and no state is kept between calls. Writers return either
 * the procedure's scalar when it is at least 1 (else 0), or whether any row was affected. Readers
 * fill a DataTable and map each row into Domain or ViewRoleModules objects, with DBNull handling
 * that differs from column to column. A module's role links are read by GetSiteRoleModulesViews,
 * removed by deleteSiteRoleModules keyed by ModuleID alone, and written one ModuleID/RoleID pair
 * per SaveSiteRoleModule call.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace CRM_MVC.Models
{
    public class userType
    {
        /// <summary>
        /// Inserts a domain with adminID as both creator and modifier, ignoring domain.CreatedBy
        /// and domain.ModifiedBy. The dates are the domain's construction-time UTC values unless
        /// they were changed. It returns the scalar when that is at least 1 and 0 otherwise: a
        /// result of 5 returns 5, and no row returns 0.
        /// </summary>
        public int AddDomain(Domain domain, int adminID)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {                
                SqlCommand cmd = new SqlCommand("Domain_Insert", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@DomainCode", domain.DomainCode);               
                cmd.Parameters.AddWithValue("@DomainName", domain.DomainName);
                cmd.Parameters.AddWithValue("@CreatedBy", adminID);
                cmd.Parameters.AddWithValue("@CreatedDate", domain.CreatedDate);
                cmd.Parameters.AddWithValue("@ModifiedBy", adminID);
                cmd.Parameters.AddWithValue("@ModifiedDate", domain.ModifiedDate);
                con.Open();
                // A DBNull scalar throws InvalidCastException; the using block still disposes the
                // connection.
                int i = Convert.ToInt32(cmd.ExecuteScalar());
                con.Close();
                if (i >= 1)
                {
                    return i;
                }
                return 0;
            }
        }
        /// <summary>
        /// Inserts a module tied to a domain, an icon and a parent module ID, and returns the
        /// scalar when it is at least 1, else 0.
        /// </summary>
        public int AddModules(BD_Modules modules)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))

            {
                // Both audit IDs are sent as -1 for every module, so nothing from modules or the
                // caller fills CreatedBy or ModifiedBy.
                int adminID = -1;
                SqlCommand cmd = new SqlCommand("BD_Modules_Insert", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@DomainID", modules.DomainID);
                cmd.Parameters.AddWithValue("@IconID", modules.IconID);
                cmd.Parameters.AddWithValue("@ParentModuleID", modules.ParentModuleID);
                cmd.Parameters.AddWithValue("@ModuleName", modules.ModuleName);
                cmd.Parameters.AddWithValue("@Url", modules.Url);
                cmd.Parameters.AddWithValue("@Status", modules.Status);
                cmd.Parameters.AddWithValue("@CreatedBy", adminID);
                cmd.Parameters.AddWithValue("@CreatedDate", modules.CreatedDate);
                cmd.Parameters.AddWithValue("@ModifiedBy", adminID);
                cmd.Parameters.AddWithValue("@ModifiedDate", modules.ModifiedDate);

                con.Open();
                // A null scalar, as when no row comes back, converts to 0, while a DBNull scalar
                // throws.
                int i = Convert.ToInt32(cmd.ExecuteScalar());
                con.Close();
                if (i >= 1)
                {
                    return i;
                }
                return 0;
            }
        }

        


        /// <summary>
        /// Only ID, code, name and CreatedDate are filled; other Domain members keep their
        /// defaults. A DBNull CreatedDate becomes DateTime.MinValue, and the string round trip
        /// drops fractions of a second.
        /// </summary>
        public List<Domain> GetDomainViews()
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                List<Domain> masters = new List<Domain>();
                SqlCommand cmd = new SqlCommand("GetFullDomain", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                con.Open();
                adapter.Fill(dt);
                con.Close();

                // An empty result gives an empty list. A DBNull DomainID throws
                // InvalidCastException, and a DBNull code or name becomes an empty string.
                foreach (DataRow dr in dt.Rows)
                {
                    masters.Add(new Domain
                    {
                        DomainID = Convert.ToInt32(dr["DomainID"]),
                        DomainCode = Convert.ToString(dr["DomainCode"]),
                        DomainName= Convert.ToString(dr["DomainName"]),                                                                        
                        CreatedDate = Convert.ToDateTime((dr["CreatedDate"] == DBNull.Value) ? null : dr["CreatedDate"].ToString()),
                        
                    });
                }
                return masters;
            }
        }
        /// <summary>
        /// Returns one domain's rows as a list, which is empty when DomainID matches nothing.
        /// Unlike GetDomainViews, it fills every audit column: a DBNull ID becomes 0 by way of a
        /// null string, and a DBNull date becomes DateTime.MinValue.
        /// </summary>
        public List<Domain> GetEditDomain(int DomainID)

        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))

            {
                List<Domain> masters = new List<Domain>();
                SqlCommand cmd = new SqlCommand("DomainMaster_Edit", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@DomainID", DomainID);

                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                con.Open();
                adapter.Fill(dt);
                con.Close();


                foreach (DataRow dr in dt.Rows)
                {
                    masters.Add(new Domain
                    {
                        DomainID = Convert.ToInt32(dr["DomainID"]),
                        DomainCode = Convert.ToString(dr["DomainCode"]),
                        DomainName = Convert.ToString(dr["DomainName"]),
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
        /// Sends every field, creation audit pair included, so a Domain whose CreatedBy was never
        /// loaded sends 0, and its construction time as CreatedDate. ModifiedBy comes from domain
        /// itself, not from a separate admin ID as in AddDomain. Returns true only when at least
        /// one row is affected.
        /// </summary>
        public bool UpdateDomain(Domain domain)
        {
            using (SqlConnection cn = new SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("DomainMaster_Update", cn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@DomainID", domain.DomainID);
                cmd.Parameters.AddWithValue("@DomainCode", domain.DomainCode);
                cmd.Parameters.AddWithValue("@DomainName", domain.DomainName);
                cmd.Parameters.AddWithValue("@CreatedBy", domain.CreatedBy);
                cmd.Parameters.AddWithValue("@CreatedDate", domain.CreatedDate);
                cmd.Parameters.AddWithValue("@ModifiedBy", domain.ModifiedBy);
                cmd.Parameters.AddWithValue("@ModifiedDate", domain.ModifiedDate);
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
        /// Returns true only when DomainMaster_Delete reports at least one affected row. A count of
        /// 0, or the -1 ADO.NET returns when no count is reported, gives false.
        /// </summary>
        public bool DeleteDomain(int DomainID)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("DomainMaster_Delete", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@DomainID", DomainID);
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


        /// <summary>
        /// Returns every module from BD_Modules_SelectDomainModules as ViewRoleModules; RoleName is
        /// not assigned here.
        /// </summary>
        public List<ViewRoleModules> GetRoleModulesViews()
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                List<ViewRoleModules> masters = new List<ViewRoleModules>();
                SqlCommand cmd = new SqlCommand("BD_Modules_SelectDomainModules", con);
                cmd.CommandType = CommandType.StoredProcedure;
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                con.Open();
                adapter.Fill(dt);
                con.Close();

                foreach (DataRow dr in dt.Rows)
                {
                    // ModuleID, DomainID, ParentModuleID, IconID and CreatedDate are converted
                    // straight from the column, so a DBNull in any of them throws
                    // InvalidCastException. CreatedDate skips the string round trip the other
                    // dates take. Text columns become empty strings on DBNull, and CreatedBy,
                    // ModifiedBy and ModifiedDate fall back to 0 or DateTime.MinValue.
                    masters.Add(new ViewRoleModules()
                    {
                        ModuleID = Convert.ToInt32(dr["ModuleID"]),
                        DomainID = Convert.ToInt32(dr["DomainID"]),
                        ParentModuleID = Convert.ToInt32(dr["ParentModuleID"]),
                        IconID= Convert.ToInt32(dr["IconID"]),
                        ModuleName = Convert.ToString(dr["ModuleName"]),
                        Url = Convert.ToString(dr["Url"]),
                        Status= Convert.ToString(dr["Status"]),
                        CreatedBy = Convert.ToInt32((dr["CreatedBy"] == DBNull.Value) ? null : dr["CreatedBy"].ToString()),
                        CreatedDate = Convert.ToDateTime(dr["CreatedDate"]) ,
                        ModifiedBy = Convert.ToInt32((dr["ModifiedBy"] == DBNull.Value) ? null : dr["ModifiedBy"].ToString()),
                        ModifiedDate = Convert.ToDateTime((dr["ModifiedDate"] == DBNull.Value) ? null : dr["ModifiedDate"].ToString()),

                    });
                }
                return masters;
            }
        }

        /// <summary>
        /// Returns the rows for one ModuleID using the same mapping and DBNull behavior as
        /// GetRoleModulesViews; no match yields an empty list.
        /// </summary>
        public List<ViewRoleModules> GetEditRoleModulesViews(int id)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                List<ViewRoleModules> masters = new List<ViewRoleModules>();
                SqlCommand cmd = new SqlCommand("BD_Modules_SelectDomainEditModules", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@ModuleID", id);

                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                con.Open();
                adapter.Fill(dt);
                con.Close();

                foreach (DataRow dr in dt.Rows)
                {
                    masters.Add(new ViewRoleModules()
                    {
                        ModuleID = Convert.ToInt32(dr["ModuleID"]),
                        DomainID = Convert.ToInt32(dr["DomainID"]),
                        IconID = Convert.ToInt32(dr["IconID"]),
                        ParentModuleID = Convert.ToInt32(dr["ParentModuleID"]),
                        ModuleName= Convert.ToString(dr["ModuleName"]),
                        Url= Convert.ToString(dr["Url"]),
                        Status= Convert.ToString(dr["Status"]),
                        CreatedBy = Convert.ToInt32((dr["CreatedBy"] == DBNull.Value) ? null : dr["CreatedBy"].ToString()),
                        CreatedDate = Convert.ToDateTime(dr["CreatedDate"]),
                        ModifiedBy = Convert.ToInt32((dr["ModifiedBy"] == DBNull.Value) ? null : dr["ModifiedBy"].ToString()),
                        ModifiedDate = Convert.ToDateTime((dr["ModifiedDate"] == DBNull.Value) ? null : dr["ModifiedDate"].ToString()),
                    });
                }
                return masters;
            }
        }
        /// <summary>
        /// Lists the roles linked to moduleID. Each row supplies only RoleName (an empty string on
        /// DBNull), and ModuleID is copied from the argument rather than the row, so every other
        /// member keeps its default.
        /// </summary>
        public List<ViewRoleModules> GetSiteRoleModulesViews(int moduleID)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                List<ViewRoleModules> masters = new List<ViewRoleModules>();
                SqlCommand cmd = new SqlCommand("BD_SiteRoleModules_SelectOne", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@ModuleID", moduleID);
                SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                con.Open();
                adapter.Fill(dt);
                con.Close();

                foreach (DataRow dr in dt.Rows)
                {
                    masters.Add(new ViewRoleModules()
                    {
                        RoleName = Convert.ToString(dr["RoleName"]),
                        ModuleID=moduleID
                    });
                }
                return masters;
            }
        }
        /// <summary>
        /// Removes the role links stored under ModuleID. It returns true only when at least one row
        /// was affected, so a call that deletes nothing returns false rather than throwing.
        /// </summary>
        public bool deleteSiteRoleModules( int ModuleID)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("Modules_DeleteSiteRoleModules", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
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
        /// <summary>
        /// Writes one ModuleID/RoleID link per call and returns true only when at least one row is
        /// affected; giving a module several roles takes one call per role.
        /// </summary>
        public bool SaveSiteRoleModule(int ModuleID, int RoleID)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("BD_SiteRoleModules_Update", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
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
        /// <summary>
        /// Returns true only when Modules_Delete affects at least one row. This call and
        /// deleteSiteRoleModules each open their own connection with no shared transaction, so when
        /// both are used one can succeed while the other fails.
        /// </summary>
        public bool DeleteModule(int ModuleID)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("Modules_Delete", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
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
