/*
 * At application start, registers the mobile service configuration once.
 */
using System.Web;

namespace CodeProjectAPIService
{
    public class WebApiApplication : System.Web.HttpApplication
    {
        protected void Application_Start()
        {
            WebApiConfig.Register();
        }
    }
}
