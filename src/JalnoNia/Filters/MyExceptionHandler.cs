using System.Web;
using System.Web.Mvc;

namespace JalnoNia.Filters
{
    public class MyExceptionHandler : ActionFilterAttribute
    {

        public override void OnActionExecuting(ActionExecutingContext filterContext)
        {
            var session = filterContext.HttpContext;

            if (session.Session["AdminID"] == null)
            {
                filterContext.Result = new RedirectResult("/Account/Login");
            }

            base.OnActionExecuting(filterContext);
        }


    }


}
