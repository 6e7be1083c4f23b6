using JalnoNia.Filters;
using System.Web.Mvc;

namespace CRM_MVC.Controllers
{
    public class HomeController : Controller
    {
        /// <summary>
        /// Errors from this action go to the shared error filter; Authorize requires sign-in.
        /// </summary>
        [MyExceptionHandler]
        [Authorize]
        public ActionResult Index()
        {
            return View();
        }
    }
}
