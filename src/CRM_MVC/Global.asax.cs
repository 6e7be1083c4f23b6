/*
 * Runs once at application start, registering MVC areas and then the routes from RouteConfig, so
 * incoming URLs resolve to controllers before any request is served.
 */
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using CRM_MVC;


namespace CRM_MVC
{
    // Note: For instructions on enabling IIS6 or IIS7 classic mode, 
    // visit http://go.microsoft.com/?LinkId=9394801

    public class MvcApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            AreaRegistration.RegisterAllAreas();
             RouteConfig.RegisterRoutes(RouteTable.Routes);

        }
    }
}
