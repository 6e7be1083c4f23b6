/*
 * Holds one IconMaster table row, with validation messages for name, class name and status.
 * IconmasterInsert builds these objects from query rows and sends their fields to stored
 * procedures.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CRM_MVC.Models
{
    [Table("IconMaster")]
    public class IconMaster
    {
        [Key]
        public int IconID { get; set; }
        [Display(Name = "IconName")]
        [Required(ErrorMessage = "Please Enter Icon Name")]
        public string IconName { get; set; }

        [Display(Name = "ClassName")]
        [Required(ErrorMessage = "Please Enter Class Name")]
        public string ClassName { get; set; }
       
        [Display(Name = "Status")]
        [Required(ErrorMessage = "Please Select Status")]
        public string Status { get; set; }
        public int CreatedBy { get; set; }
        /// <summary>
        /// Both dates start as the UTC construction time, and the insert and update methods send
        /// them as they stand.
        /// </summary>
        public DateTime CreatedDate = DateTime.UtcNow;
        public int ModifiedBy { get; set; }
        public DateTime ModifiedDate = DateTime.UtcNow;
        /// <summary>
        /// A list of icons carried alongside one icon's own fields; IconmasterInsert's readers
        /// leave it null.
        /// </summary>
        public IEnumerable<IconMaster> iconMasters { get; set; }
    }
}
