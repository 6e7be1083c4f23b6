/*
 * Describes one DomainMaster row: a required code and name for form validation, plus audit fields
 * that userType's domain methods read and write.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CRM_MVC.Models
{
    [Table("DomainMaster")]
    public class Domain
    {
        [Key]

        public int DomainID { get; set; }
        [Required]
        [Display(Name = "Domain Code")]
        public string DomainCode { get; set; }
        [Required]
        [Display(Name = "Domain Name")]
        public string DomainName { get; set; }
        public int CreatedBy { get; set; }
        /// <summary>
        /// Both dates start as the UTC time the instance is built, and keep that value unless a
        /// reader overwrites it.
        /// </summary>
        public DateTime CreatedDate = DateTime.UtcNow;
        public int ModifiedBy { get; set; }
        public DateTime ModifiedDate = DateTime.UtcNow;
    }
}
