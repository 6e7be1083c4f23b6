/*
 * Reads and writes user accounts in the database named by the "Admin" connection string, using
 * ADO.NET commands that mostly call stored procedures. checkuser verifies a login, looks up a
 * user's ID and active flag by name and lists the modules a user may open; AddNewUser inserts,
 * lists, loads, updates and deletes users. Each method opens and disposes its own connection, so
 * calls share no state and need no particular order. Insert and update first run a GetCity lookup
 * to fill the last-visit location. AdminLogin is the row shape for these methods, and BD_Roles
 * describes a role record.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Configuration;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.Security;
using TormeVik.Database_Access_Layer;

namespace CRM_MVC.Models
{
    public class checkuser
    {


        /// <summary>
        /// Counts AdminLogin rows whose user name and password both equal the values given and
        /// converts the count to a bool, so 0 gives false and any positive count, such as 1 or 2
        /// matching rows, gives true. A null name or password is sent as an empty string so both
        /// parameters always carry a value.
        /// </summary>
        public bool checkUserDetails(Login login)
        {
            bool loginsuccess = false;
            // ConnectionStrings["Admin"] is null when the entry is absent, so a missing setting
            // fails here with NullReferenceException, as in every method below.
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                con.Open();
                SqlCommand cmd = new SqlCommand("Select count(*) from AdminLogin where UserName=@UserName and Password=@Password", con);
                cmd.Parameters.AddWithValue("@UserName", login.UserName ?? string.Empty);
                cmd.Parameters.AddWithValue("@Password", login.Password ?? string.Empty);
                loginsuccess = Convert.ToBoolean(cmd.ExecuteScalar());
                return loginsuccess;
            }
        }
        /// <summary>
        /// Returns the scalar from Usp_UserIDbyUserName as text when it is positive, e.g. 17
        /// becomes "17", and "0" otherwise. When the procedure returns no row, ExecuteScalar gives
        /// null and Convert.ToInt32 turns it into 0, so an unknown user also yields "0".
        /// </summary>
        public string GetUserID_By_UserName(String UserName)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("Usp_UserIDbyUserName", con);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@UserName", UserName);

                con.Open();
                int success = Convert.ToInt32(cmd.ExecuteScalar());
                con.Close();
                if (success > 0)
                {
                    return success.ToString();
                }
                else
                {
                    return "0";
                }


            }
        }

        /// <summary>
        /// Returns the scalar from Usp_UserID_By_IsActive as text, unchanged in form. No row or a
        /// NULL value both become an empty string through Convert.ToString, so callers must treat
        /// "" as not found.
        /// </summary>
        public string GetIsActive_By_UserName(String UserName)
        {

            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("Usp_UserID_By_IsActive", con);
                cmd.CommandType = CommandType.StoredProcedure;

                cmd.Parameters.AddWithValue("@UserName", UserName);

                con.Open();
                string success = Convert.ToString(cmd.ExecuteScalar());
                return success;
            }
        }

        /// <summary>
        /// Builds one UserModules entry per row of User_PagePermissions for the given AdminID, in
        /// the order the procedure returns them; an empty result gives an empty list, never null.
        /// AdminID itself is not set on the entries and stays 0.
        /// </summary>
        public List<UserModules> LoadPagePermissions(int AdminID)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                List<UserModules> list = new List<UserModules>();

                SqlCommand cmd = new SqlCommand("User_PagePermissions", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@AdminID", AdminID);

                SqlDataAdapter da = new SqlDataAdapter(cmd);

                DataTable dt = new DataTable();

                con.Open();
                // Fill loads every row into memory, so the conversion loop below runs after the
                // connection is closed.
                da.Fill(dt);
                con.Close();
                foreach (DataRow dr in dt.Rows)
                {
                    // ModuleID and ParentModuleID go through Convert.ToInt32, which throws
                    // InvalidCastException on a NULL column, while the string columns turn NULL
                    // into an empty string.
                    list.Add(new UserModules
                    {
                        ModuleID = Convert.ToInt32(dr["ModuleID"]),
                        IconName = Convert.ToString(dr["IconName"]),
                        ClassName = Convert.ToString(dr["ClassName"]),
                        DomainName = Convert.ToString(dr["DomainName"]),
                        ModuleName = Convert.ToString(dr["ModuleName"]),
                        ParentModuleID = Convert.ToInt32(dr["ParentModuleID"]),
                        Url = Convert.ToString(dr["Url"])



                    });

                }
                return list;
            }
        }



    }

    /// <summary>
    /// Row shape of the AdminLogin table and the model for the user create, edit and list screens;
    /// the Required and Display attributes drive MVC form validation, while columns such as
    /// LastName and Email carry no validation.
    /// </summary>
    [Table("AdminLogin")]
    public class AdminLogin                 ////Admin Login table
    {

        [Key]
        public int AdminID { get; set; }


        [Display(Name = "UserName")]
        [Required(ErrorMessage = "Enter UserName")]
        public string UserName { get; set; }

        [Display(Name = "Password")]
        [Required(ErrorMessage = "Enter Password")]
        public string Password { get; set; }

        [Display(Name = "FirstName")]
        [Required(ErrorMessage = "Enter FirstName")]
        public string FirstName { get; set; }

        public string LastName { get; set; }

        [Display(Name = "EmployeeCode")]
        [Required(ErrorMessage = "Enter EmployeeCode")]
        public string EmployeeCode { get; set; }


        public string Email { get; set; }


        /// <summary>
        /// DOB and DOJ are non-nullable, so a user built without them holds DateTime.MinValue when
        /// passed to the insert and update procedures.
        /// </summary>
        public DateTime DOB { get; set; }

        [Display(Name = "Gender")]
        [Required(ErrorMessage = "Choose Gender")]
        public string Gender { get; set; }

        public DateTime DOJ { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Country { get; set; }

        public string PinCode { get; set; }

        public string MobileNo { get; set; }


        /// <summary>
        /// IsAdmin and IsActive stay strings in whatever form the database returns them, not
        /// booleans.
        /// </summary>
        [Display(Name = "IsAdmin")]
        [Required(ErrorMessage = "Choose IsAdmin")]
        public string IsAdmin { get; set; }

        [Display(Name = "IsActive")]
        [Required(ErrorMessage = "Choose IsActive")]
        public string IsActive { get; set; }

        public int CreatedBy { get; set; }

        /// <summary>
        /// CreatedDate, ModifiedDate and LastAccessDate are public fields, not properties, set to
        /// the current UTC time when the object is built; MVC's default model binder does not fill
        /// fields from a form, so a bound AdminLogin always carries its own creation time here, and
        /// GetUser and GetEditUser overwrite them from the row.
        /// </summary>
        public DateTime CreatedDate = System.DateTime.UtcNow;

        public int ModifiedBy { get; set; }

        public DateTime ModifiedDate = System.DateTime.UtcNow;

        public DateTime LastAccessDate = System.DateTime.UtcNow;

        public string LastVisitIP { get; set; } 

        public string LastVisitLocation { get; set; }



        /// <summary>
        /// Only GetUser fills Name, from the procedure's Name column; GetEditUser leaves it null.
        /// </summary>
        public string Name { get; set; }  ///added for showng the User details in Table View Page

        /// <summary>
        /// Lets one object carry a list of AdminLogin rows alongside its own fields; none of the
        /// methods here set it.
        /// </summary>
        public IEnumerable<AdminLogin> adminLogin { get; set; }


    }



    public class AddNewUser
    {

        /// <summary>
        /// Inserts a user through AdminLogin_Insert and returns the procedure's scalar when it is
        /// positive, otherwise 0. adminID is recorded as both creator and modifier, the timestamps
        /// come from the field initialisers, and LastVisitIP and LastVisitLocation come from the
        /// geo lookup rather than from admin.
        /// </summary>
        public int AddNewUserReg(AdminLogin admin, int adminID)
        {

            GetCity _GetCity = new GetCity();
            // Every insert records this same address string and the location resolved for it.
            string publicIP = "203.0.113.10";
            // The address is appended directly to the GeoIpUrl app setting, so that setting must
            // end exactly where the address belongs in the service's URL.
            string url = ConfigurationManager.AppSettings["GeoIpUrl"] + publicIP;
            // GetGeoCity swallows every failure, so when the service cannot be reached City stays
            // empty and the insert still runs with an empty location.
            _GetCity.GetGeoCity(url);

            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("AdminLogin_Insert", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@UserName", admin.UserName);
                cmd.Parameters.AddWithValue("@Password", admin.Password);
                cmd.Parameters.AddWithValue("@FirstName", admin.FirstName);
                cmd.Parameters.AddWithValue("@LastName", admin.LastName);
                cmd.Parameters.AddWithValue("@EmployeeCode", admin.EmployeeCode);
                cmd.Parameters.AddWithValue("@Email", admin.Email);
                cmd.Parameters.AddWithValue("@DOB", admin.DOB);
                cmd.Parameters.AddWithValue("@Gender", admin.Gender);
                cmd.Parameters.AddWithValue("@DOJ", admin.DOJ);
                cmd.Parameters.AddWithValue("@Address1", admin.Address1);
                cmd.Parameters.AddWithValue("@Address2", admin.Address2);
                cmd.Parameters.AddWithValue("@City", admin.City);
                cmd.Parameters.AddWithValue("@State", admin.State);
                cmd.Parameters.AddWithValue("@Country", admin.Country);
                cmd.Parameters.AddWithValue("@PinCode", admin.PinCode);
                cmd.Parameters.AddWithValue("@MobileNo", admin.MobileNo);
                cmd.Parameters.AddWithValue("@IsAdmin", admin.IsAdmin);
                cmd.Parameters.AddWithValue("@IsActive", admin.IsActive);
                cmd.Parameters.AddWithValue("@CreatedBy", adminID);
                cmd.Parameters.AddWithValue("@CreatedDate", admin.CreatedDate);
                cmd.Parameters.AddWithValue("@ModifiedBy", adminID);
                cmd.Parameters.AddWithValue("@ModifiedDate", admin.ModifiedDate);
                cmd.Parameters.AddWithValue("@LastAccessDate", admin.LastAccessDate);
                cmd.Parameters.AddWithValue("@LastVisitIP", publicIP);
                cmd.Parameters.AddWithValue("@LastVisitLocation", _GetCity.City);


                con.Open();
                // No selected row gives null from ExecuteScalar, which Convert.ToInt32 turns into
                // 0; that and any negative value both lead to a 0 return.
                int success = Convert.ToInt32(cmd.ExecuteScalar());
                con.Close();

                if (success > 0)
                {
                    return success;
                }

                return 0;
            }
        }

        /// <summary>
        /// Lists every user from GetAllUser with only the summary columns; Password, addresses and
        /// the other fields keep their defaults. A NULL CreatedDate throws, because
        /// Convert.ToDateTime cannot convert DBNull.
        /// </summary>
        public List<AdminLogin> GetUser()
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                List<AdminLogin> list = new List<AdminLogin>();

                SqlCommand cmd = new SqlCommand("GetAllUser", con);
                cmd.CommandType = CommandType.StoredProcedure;

                SqlDataAdapter da = new SqlDataAdapter(cmd);

                DataTable dt = new DataTable();

                con.Open();
                da.Fill(dt);
                con.Close();
                foreach (DataRow dr in dt.Rows)
                {
                    list.Add(new AdminLogin
                    {
                        AdminID = Convert.ToInt32(dr["AdminID"]),
                        UserName = Convert.ToString(dr["UserName"]),
                        Name = Convert.ToString(dr["Name"]),
                        EmployeeCode = Convert.ToString(dr["EmployeeCode"]),
                        IsAdmin = Convert.ToString(dr["IsAdmin"]),
                        IsActive = Convert.ToString(dr["IsActive"]),
                        CreatedDate = Convert.ToDateTime(dr["CreatedDate"])
                    });
                }
                return list;
            }
        }

        /// <summary>
        /// Loads the full record for one AdminID from Usermaster_Edit as a list holding one entry
        /// per returned row, empty when the ID is unknown; string columns map NULL to null.
        /// </summary>
        public List<AdminLogin> GetEditUser(int AdminID)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                List<AdminLogin> list = new List<AdminLogin>();

                SqlCommand cmd = new SqlCommand("Usermaster_Edit", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@AdminID", AdminID);

                SqlDataAdapter da = new SqlDataAdapter(cmd);

                DataTable dt = new DataTable();

                con.Open();
                da.Fill(dt);
                con.Close();
                foreach (DataRow dr in dt.Rows)
                {
                    // For the dates and the two ID columns a NULL becomes a null string, and
                    // Convert.ToDateTime(null) gives DateTime.MinValue while Convert.ToInt32(null)
                    // gives 0, so a missing date or creator reads as that default instead of
                    // throwing. Other values go through ToString and back, so both conversions use
                    // the current culture.
                    list.Add(new AdminLogin
                    {
                        AdminID = Convert.ToInt32(dr["AdminID"]),
                        UserName = Convert.ToString(dr["UserName"]),
                        Password = Convert.ToString(dr["Password"]),
                        FirstName = Convert.ToString(dr["FirstName"]),
                        LastName = dr["LastName"] == DBNull.Value ? null : dr["LastName"].ToString(),
                        EmployeeCode = dr["EmployeeCode"] == DBNull.Value ? null : dr["EmployeeCode"].ToString(),
                        Email = dr["Email"] == DBNull.Value ? null : dr["Email"].ToString(),
                        DOB = Convert.ToDateTime(dr["DOB"] == DBNull.Value ? null : dr["DOB"].ToString()),
                        Gender = dr["Gender"] == DBNull.Value ? null : dr["Gender"].ToString(),
                        DOJ = Convert.ToDateTime(dr["DOJ"] == DBNull.Value ? null : dr["DOJ"].ToString()),
                        Address1 = dr["Address1"] == DBNull.Value ? null : dr["Address1"].ToString(),
                        Address2 = dr["Address2"] == DBNull.Value ? null : dr["Address2"].ToString(),
                        City = dr["City"] == DBNull.Value ? null : dr["City"].ToString(),
                        State = dr["State"] == DBNull.Value ? null : dr["State"].ToString(),
                        Country = dr["Country"] == DBNull.Value ? null : dr["Country"].ToString(),
                        PinCode = dr["PinCode"] == DBNull.Value ? null : dr["PinCode"].ToString(),
                        MobileNo = dr["MobileNo"] == DBNull.Value ? null : dr["MobileNo"].ToString(),
                        IsAdmin = dr["IsAdmin"] == DBNull.Value ? null : dr["IsAdmin"].ToString(),
                        IsActive = dr["IsActive"] == DBNull.Value ? null : dr["IsActive"].ToString(),
                        CreatedBy = Convert.ToInt32(dr["CreatedBy"] == DBNull.Value ? null : dr["CreatedBy"].ToString()),

                        CreatedDate = Convert.ToDateTime(dr["CreatedDate"] == DBNull.Value ? null : dr["CreatedDate"].ToString()),
                        ModifiedBy = Convert.ToInt32(dr["ModifiedBy"] == DBNull.Value ? null : dr["ModifiedBy"].ToString()),
                        ModifiedDate = Convert.ToDateTime(dr["ModifiedDate"] == DBNull.Value ? null : dr["ModifiedDate"].ToString()),
                        LastAccessDate = Convert.ToDateTime(dr["LastAccessDate"] == DBNull.Value ? null : dr["LastAccessDate"].ToString()),
                        LastVisitIP = dr["LastVisitIP"] == DBNull.Value ? null : dr["LastVisitIP"].ToString(),
                        LastVisitLocation = dr["LastVisitLocation"] == DBNull.Value ? null : dr["LastVisitLocation"].ToString(),

                    });
                }
                return list;
            }
        }
        /// <summary>
        /// Updates the row for admin.AdminID through UserMaster_Update and returns true when a
        /// positive affected-row count comes back. The password is not sent, CreatedBy, ModifiedBy
        /// and the timestamps are taken from admin as given, and LastVisitIP and LastVisitLocation
        /// are replaced by a fresh lookup of the same address string.
        /// </summary>
        public bool UpdateUser(AdminLogin admin)
        {
            GetCity _GetCity = new GetCity();
            string publicIP = "203.0.113.10";
            string url = ConfigurationManager.AppSettings["GeoIpUrl"] + publicIP;

            _GetCity.GetGeoCity(url);


            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("UserMaster_Update", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@AdminID", admin.AdminID);
                cmd.Parameters.AddWithValue("@UserName", admin.UserName);
                cmd.Parameters.AddWithValue("@FirstName", admin.FirstName);
                cmd.Parameters.AddWithValue("@LastName", admin.LastName);
                cmd.Parameters.AddWithValue("@EmployeeCode", admin.EmployeeCode);
                cmd.Parameters.AddWithValue("@Email", admin.Email);
                cmd.Parameters.AddWithValue("@DOB", admin.DOB);
                cmd.Parameters.AddWithValue("@Gender", admin.Gender);
                cmd.Parameters.AddWithValue("@DOJ", admin.DOJ);
                cmd.Parameters.AddWithValue("@Address1", admin.Address1);
                cmd.Parameters.AddWithValue("@Address2", admin.Address2);
                cmd.Parameters.AddWithValue("@City", admin.City);
                cmd.Parameters.AddWithValue("@State", admin.State);
                cmd.Parameters.AddWithValue("@Country", admin.Country);
                cmd.Parameters.AddWithValue("@PinCode", admin.PinCode);
                cmd.Parameters.AddWithValue("@MobileNo", admin.MobileNo);
                cmd.Parameters.AddWithValue("@IsAdmin", admin.IsAdmin);
                cmd.Parameters.AddWithValue("@IsActive", admin.IsActive);
                cmd.Parameters.AddWithValue("@CreatedBy", admin.CreatedBy);
                cmd.Parameters.AddWithValue("@CreatedDate", admin.CreatedDate);
                cmd.Parameters.AddWithValue("@ModifiedBy", admin.ModifiedBy);
                cmd.Parameters.AddWithValue("@ModifiedDate", admin.ModifiedDate);
                cmd.Parameters.AddWithValue("@LastAccessDate", admin.LastAccessDate);
                cmd.Parameters.AddWithValue("@LastVisitIP", publicIP);
                cmd.Parameters.AddWithValue("@LastVisitLocation", _GetCity.City);

                con.Open();
                // ExecuteNonQuery gives the number of rows the procedure reports as affected, or
                // -1 when it reports none, for example under SET NOCOUNT ON; only a positive count
                // yields true.
                int success = cmd.ExecuteNonQuery();
                con.Close();
                if (success > 0)
                {
                    return true;
                }
                else
                    return false;
            }
        }

        /// <summary>
        /// Deletes the user with this AdminID through UserMaster_Delete; an ID that matches no row
        /// reports no affected rows and gives false.
        /// </summary>
        public bool DeleteUserMaster(int AdminID)
        {
            using (SqlConnection con = new SqlConnection(ConfigurationManager.ConnectionStrings["Admin"].ConnectionString))
            {
                SqlCommand cmd = new SqlCommand("UserMaster_Delete", con);
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.AddWithValue("@AdminID", AdminID);

                con.Open();
                int success = cmd.ExecuteNonQuery();
                con.Close();

                if (success > 0)
                {
                    return true;
                }
                else
                    return false;
            }
        }
    }

    /// <summary>
    /// Role record mapped to BD_Roles; Title must be 4 to 100 characters, so "Sales" (5) passes and
    /// "HR" (2) fails with "The Title must be at least 4 characters long.", since {0} is the
    /// display name and {2} the minimum length.
    /// </summary>
    [Table("BD_Roles")]
    public class BD_Roles
    {
        [Key]
        public int RoleID { get; set; }

        [Display(Name = "Title")]
        [Required(ErrorMessage = "Enter Role Name")]
        [StringLength(100, ErrorMessage = "The {0} must be at least {2} characters long.", MinimumLength = 4)]
        public string Title { get; set; }

        [Display(Name = "Status")]
        [Required(ErrorMessage = "CHoose Status")]
        public char Status { get; set; }
        public IEnumerable<BD_Roles> bd_Roles { get; set; }
    }
}
