/*
 * Pairs an AdminLogin with a BD_Roles so both travel as one model.
 */
using System.Data.SqlClient;
using System.Web;
using System.ComponentModel.DataAnnotations;

namespace CRM_MVC.Models
{
    public class UserModulesMaster
    {
        public AdminLogin AdminMaster { get; set; }
        public BD_Roles RolesMaster { get; set; }
    }
}
