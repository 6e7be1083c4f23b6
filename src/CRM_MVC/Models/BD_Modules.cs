/*
 * Reads and writes modules, roles and user-module assignments in the database named by the "Admin"
 * connection string. BD_Modules is both an entity with validation attributes and the carrier for
 * an update call. UserModulesBind, Rolelist and SiteRoleModules run stored procedures or plain
 * selects, and the read methods map rows into BD_Modules or RoleModel lists that fill only a few
 * columns. The remaining *Bind-style classes return raw DataSets for lookup lists and keep a
 * connection field created with each instance, which SqlDataAdapter.Fill opens and closes around
 * the query. Each write method reports success as one or more affected rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Configuration;
using System.Data.SqlClient;
using System.Data;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CRM_MVC.Models
{
    /// <summary>
    /// ModuleName, Url and DomainID carry Required messages, so a view that validates this model
    /// rejects a module missing any of them before UpdateModules runs.
    /// </summary>
    [Table("BD_Modules")]
    public class BD_Modules
    {

        [Key]
        public int ModuleID { get; set; }

        [Display(Name = "DomainID")]
        [Required(ErrorMessage = "Choose Domain Name")]
        public int DomainID { get; set; }
        /// <summary>
        /// EditParentModule_Bind matches this column against another row's ModuleID, so it holds
        /// the ID of the module this one is nested under.
        /// </summary>
        public int ParentModuleID { get; set; }
        public int IconID { get; set; }

        [Display(Name = "ModuleName")]
        [Required(ErrorMessage = "Enter Module Name")]
        public string ModuleName { get; set; }

        [Display(Name = "Url")]
        [Required(ErrorMessage = "Enter Url")]
        public string Url { get; set; }
        /// <summary>
        /// UpdateModules never reads this property; it sends its own string Status argument
        /// instead.
        /// </summary>
        public char Status { get; set; }
        public int CreatedBy { get; set; }
        /// <summary>
        /// CreatedDate and ModifiedDate are public fields set once when the object is constructed,
        /// so UpdateModules sends the construction time rather than the time of the call.
        /// </summary>
        public DateTime CreatedDate = DateTime.UtcNow;
        public int ModifiedBy { get; set; }
        public DateTime ModifiedDate = DateTime.UtcNow;
        public List<RoleModel> roles { get; set; }

        /// <summary>
        /// Most values arrive as arguments, but the audit values come from the instance, so the
        /// caller sets CreatedBy and ModifiedBy on the object first; otherwise they go out as 0.
        /// </summary>
        public bool UpdateModules(int ModuleID, int DomainID, int ParentModuleID, int IconID, string ModuleName, string Url, string Status)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("BD_Modules_Update", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                cmd.Parameters.AddWithValue("@DomainID", DomainID);
                cmd.Parameters.AddWithValue("@ParentModuleID", ParentModuleID);
                cmd.Parameters.AddWithValue("@IconID", IconID);
                cmd.Parameters.AddWithValue("@ModuleName", ModuleName);
                cmd.Parameters.AddWithValue("@Url", Url);
                cmd.Parameters.AddWithValue("@Status", Status);
                cmd.Parameters.AddWithValue("@CreatedBy", CreatedBy);
                cmd.Parameters.AddWithValue("@CreatedDate", CreatedDate);
                cmd.Parameters.AddWithValue("@ModifiedBy", ModifiedBy);
                cmd.Parameters.AddWithValue("@ModifiedDate", ModifiedDate);

                conn.Open();
                // For a stored procedure, ExecuteNonQuery returns the rows it reports as affected.
                // If the procedure suppresses row counts, the result is -1 and the method returns
                // false even when the update ran.
                int isUpdate = cmd.ExecuteNonQuery();
                conn.Close();
                if (isUpdate >= 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

    }


    /// <summary>
    /// A role entry for checkbox lists: IsChecked starts false, and GetModules_Roles fills only
    /// RoleID.
    /// </summary>
    public class RoleModel
    {
        [Key]
        public int RoleID { get; set; }
        public string RoleName { get; set; }
        public bool IsChecked { get; set; }
        public IEnumerable<RoleModel> roles { get; set; }
    }

    /// <summary>
    /// A flat row combining module fields with DomainName and role fields. ModuleViews and
    /// ChildModuleViews let one instance carry top-level and child module lists for a view.
    /// </summary>
    public class ViewRoleModules
    {
  
        [Key]
        public int ModuleID { get; set; }
        public int DomainID { get; set; }
        public int ParentModuleID { get; set; }
        public int IconID { get; set; }
        public string ModuleName { get; set; }
        public string Url { get; set; }
        public string Status { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreatedDate = DateTime.UtcNow;
        public int ModifiedBy { get; set; }
        public DateTime ModifiedDate = DateTime.UtcNow;
        public string DomainName { get; set; }
        public string RoleName { get; set; }
        public int RoleID { get; set; }
        public bool IsChecked { get; set; }
        public List<RoleModel> rolesEdit { get; set; }
        public IEnumerable<ViewRoleModules> ModuleViews { get; set; }
        public IEnumerable<ViewRoleModules> ChildModuleViews { get; set; }

    }

    /// <summary>
    /// Both RoleID and ModuleID are marked as keys, so a row is identified by the role and module
    /// pair.
    /// </summary>
    [Table("SiteRoleModules")]
    public class SiteRoleModules
    {
        [Key]
        public int RoleID { get; set; }

        [Key]
        public int ModuleID { get; set; }

        /// <summary>
        /// Inserts the pair currently held in RoleID and ModuleID, so set both before calling; true
        /// means the procedure reported at least one inserted row.
        /// </summary>
        public bool AddSiteRoleModules()
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("BD_SiteRoleModules_Insert", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@RoleID", RoleID);
                cmd.Parameters.AddWithValue("@ModuleID", ModuleID);

                conn.Open();
                int isInserted = cmd.ExecuteNonQuery();
                conn.Close();

                if (isInserted >= 1)
                {
                    return true;
                }
                return false;
            }
        }
    }

    public class UserModulesBind
    {
        /// <summary>
        /// Reads every BD_Modules row and copies six columns. Status, CreatedBy and ModifiedBy stay
        /// at their defaults, and the date fields hold the time each object was built.
        /// </summary>
        public List<BD_Modules> GetRoleModulesViews()
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {

                List<BD_Modules> modules = new List<BD_Modules>();
                SqlCommand cmd = new SqlCommand("Select * From BD_Modules", conn);
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                conn.Open();
                sda.Fill(dt);
                conn.Close();

                // Convert.ToInt32 throws on a DBNull column, so a NULL DomainID, ParentModuleID or
                // IconID stops the whole load. A NULL ModuleName or Url becomes an empty string
                // through Convert.ToString.
                foreach (DataRow dr in dt.Rows)
                {
                    modules.Add(new BD_Modules
                    {
                        ModuleID = Convert.ToInt32(dr["ModuleID"]),
                        DomainID = Convert.ToInt32(dr["DomainID"]),
                        ParentModuleID = Convert.ToInt32(dr["ParentModuleID"]),
                        IconID = Convert.ToInt32(dr["IconID"]),
                        ModuleName = Convert.ToString(dr["ModuleName"]),
                        Url = Convert.ToString(dr["Url"]),
                      

                    });
                }

                return modules;
            }
        }
        /// <summary>
        /// Returns the module IDs assigned to one admin in UserModules, with only ModuleID filled;
        /// an admin with no rows gives an empty list.
        /// </summary>
        public List<BD_Modules> GetModulesViews(int AdminID)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {

                List<BD_Modules> modules = new List<BD_Modules>();
                SqlCommand cmd = new SqlCommand("Select * From UserModules where AdminID=@AdminID", conn);
                cmd.Parameters.AddWithValue("@AdminID", AdminID);
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                conn.Open();
                sda.Fill(dt);
                conn.Close();

                foreach (DataRow dr in dt.Rows)
                {
                    modules.Add(new BD_Modules
                    {
                        ModuleID = Convert.ToInt32(dr["ModuleID"])

                    });
                }

                return modules;
            }
        }

        /// <summary>
        /// Inserts one admin, role and module assignment per call, so assigning several modules
        /// takes one call per module.
        /// </summary>
        public bool SaveUserModule(int adminID, int roleID, int ModulesID)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("AssignUserModules_Insert", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@AdminID", adminID);
                cmd.Parameters.AddWithValue("@RoleID", roleID);
                cmd.Parameters.AddWithValue("@ModuleID", ModulesID);


                conn.Open();
                int isInserted = cmd.ExecuteNonQuery();
                conn.Close();

                if (isInserted >= 1)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Removes all UserModules rows for the admin through the procedure. It returns false when
        /// nothing matched, which also happens for an admin who had no assignments.
        /// </summary>
        public bool deleteUserModules(int AdminID)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("UserModules_Delete", conn);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@AdminID", AdminID);

                conn.Open();
                int isDeleted = cmd.ExecuteNonQuery();
                conn.Close();

                if (isDeleted >= 1)
                {
                    return true;
                }
                return false;
            }
        }
    }


    public class Rolelist
    {
        /// <summary>
        /// Fill opens and closes the connection itself. The roles land in the DataSet's first
        /// table, which is named "Table".
        /// </summary>
        public DataSet Get_Roles()
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("Select * From BD_Roles", conn);
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                sda.Fill(ds);
                return ds;
            }
        }

        /// <summary>
        /// Returns only the RoleID of each role the procedure links to the module, leaving RoleName
        /// empty and IsChecked false for the caller to set.
        /// </summary>
        public List<RoleModel> GetModules_Roles(int ModuleID)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {

                List<RoleModel> roles = new List<RoleModel>();
                SqlCommand cmd = new SqlCommand("SiteRoleModules_SelectOne", conn);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@ModuleID", ModuleID);
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataTable dt = new DataTable();
                conn.Open();
                sda.Fill(dt);
                conn.Close();

                foreach (DataRow dr in dt.Rows)
                {
                    roles.Add(new RoleModel
                    {
                        RoleID = Convert.ToInt32(dr["RoleID"])

                    });
                }

                return roles;
            }
        }
    }

    public class checkusername
    {
        /// <summary>
        /// Returns the first column of the first row the procedure selects. The cast needs that
        /// value to be an int, so a NULL or other type throws instead of returning.
        /// </summary>
        public int CheckUserNameAvailability(string UserName)
        {

            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                using (SqlCommand cmd = new SqlCommand("spCheckUserNameAvailability", con))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.AddWithValue("@UserName", UserName);
                    con.Open();
                    return (int)cmd.ExecuteScalar();
                }
            }

        }
    }
    /// <summary>
    /// Lookup data for domain and parent-module drop-downs, queried through the instance's con
    /// field or a per-call connection.
    /// </summary>
    public class DomainBind
    {

        public DataSet Domain_Bind()
        {
            SqlCommand cmd = new SqlCommand("Select * From DomainMaster", con);
            SqlDataAdapter sda = new SqlDataAdapter(cmd);
            DataSet ds = new DataSet();
            sda.Fill(ds);
            return ds;
        }

        /// <summary>
        /// Field initializers run at construction even though this one is declared after
        /// Domain_Bind, so con exists before any method is called.
        /// </summary>
        SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString);
        public DataSet EditParentModule_Bind(string DomainID, string ParentModuleID)
        {
            using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {

                // The IDs are passed as strings, so AddWithValue sends them as nvarchar and SQL
                // Server converts them for the comparison. The result holds children of the given
                // parent within the domain, plus a Submodule1 column repeating the parent's name
                // on every row. Submodule1 is NULL when no module has that ID, and the query fails
                // if more than one does.
                SqlCommand cmd = new SqlCommand("Select *,(select ModuleName from BD_Modules where ModuleID = @ParentModuleID )  as Submodule1 from BD_Modules where DomainID=@DomainID AND ParentModuleID=@ParentModuleID", conn);
                cmd.Parameters.AddWithValue("@DomainID", DomainID);
                cmd.Parameters.AddWithValue("@ParentModuleID", ParentModuleID);
                SqlDataAdapter sda = new SqlDataAdapter(cmd);
                DataSet ds = new DataSet();
                sda.Fill(ds);
                return ds;
            }
        }
    }
    /// <summary>
    /// Returns every AdminLogin row as a DataSet, using a connection that Fill opens and closes for
    /// the query.
    /// </summary>
    public class AdminBind
    {

        public DataSet Admin_Bind()
        {
            SqlCommand cmd = new SqlCommand("Select * From AdminLogin", conn);
            SqlDataAdapter sda = new SqlDataAdapter(cmd);
            DataSet ds = new DataSet();
            sda.Fill(ds);
            return ds;
        }
        SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString);
    }
    /// <summary>
    /// Gives the same BD_Roles result as Rolelist.Get_Roles, but through a connection field kept
    /// with the instance.
    /// </summary>
    public class RoleBind
    {

        public DataSet Role_Bind()
        {
            SqlCommand cmd = new SqlCommand("Select * From BD_Roles", conn);
            SqlDataAdapter sda = new SqlDataAdapter(cmd);
            DataSet ds = new DataSet();
            sda.Fill(ds);
            return ds;
        }
        SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString);
    }
    public class ParentModule
    {

        /// <summary>
        /// Returns every module in the domain, parents and children alike, since ParentModuleID is
        /// not filtered here.
        /// </summary>
        public DataSet ParentModule_Bind(string DomainID)
        {
            SqlCommand cmd = new SqlCommand("Select * From BD_Modules where DomainID=@DomainID  ", con);
            cmd.Parameters.AddWithValue("@DomainID", DomainID);
            SqlDataAdapter sda = new SqlDataAdapter(cmd);
            DataSet ds = new DataSet();
            sda.Fill(ds);
            return ds;
        }

        SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString);
        /// <summary>
        /// Uses the same con field as ParentModule_Bind; Fill opens and closes it for each call.
        /// </summary>
        public DataSet Get_Icon()
        {
            SqlCommand cmd = new SqlCommand("Select * From IconMaster", con);
            SqlDataAdapter sda = new SqlDataAdapter(cmd);
            DataSet ds = new DataSet();
            sda.Fill(ds);
            return ds;
        }
    }
}
