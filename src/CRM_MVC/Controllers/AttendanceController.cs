/*
 * Serves the attendance pages, each action returning its default view with no model; adding
 * attendance is open to anonymous visitors, while viewing it requires sign-in.
 */
using System;
using System.Web;
using System.Web.Mvc;

namespace CRM_MVC.Controllers
{
    public class AttendanceController : Controller
    {
       
        // GET: Attendance
        public ActionResult Index()
        {
            return View();
        }
        /// <summary>
        /// Only GET requests reach this action.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        public ActionResult AddAttendance()
        {
            return View();
        }

        [Authorize]
        public ActionResult ViewAttendance()
        {
            return View();
        }
    }
}
