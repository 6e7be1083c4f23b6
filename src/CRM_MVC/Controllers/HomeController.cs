using JalnoNia.Filters;
using System.Web.Mvc;

namespace CRM_MVC.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// MyExceptionHandler sends a visitor with no AdminID in the session to the login page;
        /// Authorize requires sign-in.
        /// </summary>
        [MyExceptionHandler]
        [Authorize]
        public ActionResult Index()
        {
            return View();
        }
    }
}
