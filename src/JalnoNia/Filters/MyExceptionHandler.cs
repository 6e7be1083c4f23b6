/*
 * Redirects any request whose session holds no AdminID to /Account/Login; setting
 * filterContext.Result stops the action from running, and no exceptions are handled here.
 */
using System.Web;
using System.Web.Mvc;

namespace JalnoNia.Filters
{
    public class MyExceptionHandler : ActionFilterAttribute
    {

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var httpContext = filterContext.HttpContext;

            if (httpContext.Session["AdminID"] == null)
            {
                filterContext.Result = new RedirectResult("/Account/Login");
            }

            base.OnActionExecuting(filterContext);
        }


    }


}
