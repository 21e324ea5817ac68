using System.Web.Http;
using Microsoft.WindowsAzure.Mobile.Service;

namespace CodeProjectAPIService
{
    public static class WebApiConfig
    {
        /// <summary>
        /// Called once from Application_Start; the ConfigBuilder result is held locally and
        /// discarded after initialization.
        /// </summary>
        public static void Register()
        {
            // Use this class to set configuration options for your mobile service
            var options = new ConfigOptions();

            // Use this class to set WebAPI configuration options
            var config = ServiceConfig.Initialize(new ConfigBuilder(options));
        }
    }
}
