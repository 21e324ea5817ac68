// Does the Azure host's part for the service (CodeProjectAPIService), and no more: it starts
// the web app as ASP.NET does, through WebApiApplication.Application_Start, then runs each
// scheduled job named on the command line, in that order, with the Services that the host
// hands a job. Start: MobileServiceHost.exe SampleJob CodeProjectMyArticlesJob ...
using System;
using System.Reflection;
using CodeProjectAPIService;
using Microsoft.WindowsAzure.Mobile.Service;

namespace MobileServiceHost
{
    class Program
    {
        static void Main(string[] args)
        {
            var application = new WebApiApplication();
            typeof(WebApiApplication).GetMethod("Application_Start", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(application, null);

            Assembly service = typeof(WebApiApplication).Assembly;
            foreach (string name in args)
            {
                var job = (ScheduledJob)Activator.CreateInstance(service.GetType(typeof(WebApiApplication).Namespace + "." + name, true));
                job.Services = new ApiServices();
                job.ExecuteAsync().Wait();
            }
        }
    }
}
