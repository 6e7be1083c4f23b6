/*
 * Defines the Entity Framework context for the "Admin" database and the plain data shapes used
 * around sign-in: a menu entry describing one module a user may open, and the login form's two
 * required fields. The context exposes only the domain and icon sets, while UserModules rows are
 * built by hand in LoadPagePermissions rather than queried through it.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Web;
using System.Web.Security;
using TormeVik.Database_Access_Layer;


namespace CRM_MVC.Models
{
    public class AccountContext : DbContext
    {
        /// <summary>
        /// Entity Framework looks for a connection string named "Admin" in config, the same entry
        /// the ADO.NET methods read, and falls back to a database of that name by convention when
        /// none exists.
        /// </summary>
        public AccountContext() : base("Admin")
        {
        }

        public DbSet<Domain> domain { get; set; }
        public DbSet<IconMaster> iconMaster { get; set; }

       
    }

    [Table("UserModules")]
    public class UserModules
    {
        [Key]
        public int AdminID { get; set; }


        [Display(Name = "ModuleID")]
        [Required(ErrorMessage = " Choose Module ID")]
        public int ModuleID { get; set; }

        [Display(Name = "SubModuleID")]
        [Required(ErrorMessage = " Choose SubModule ID")]
        public string DomainName { get; set; }

        public int ParentModuleID { get; set; }
        public string ModuleName { get; set; }
        public string Url { get; set; }

        public string IconName { get; set; }

        public string ClassName { get; set; }
    }

    public class Login
    {
        [Required]
        [Display(Name = "User name")]
        public string UserName { get; set; }

        [Required]
        [DataType(DataType.Password)]
        [Display(Name = "Password")]
        public string Password { get; set; }
    }




}
