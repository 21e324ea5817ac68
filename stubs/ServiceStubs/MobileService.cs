// Stand-in for the Azure Mobile Services .NET backend package, which no package registry here
// serves. It holds only the types that the service calls; the host (Azure, or
// stubs/MobileServiceHost here) sets each job's Services before it runs the job.
using System;
using System.Threading.Tasks;
using System.Web.Http;

namespace Microsoft.WindowsAzure.Mobile.Service
{
    /// <summary>
    /// A job that the host's scheduler runs.
    /// </summary>
    public abstract class ScheduledJob
    {
        public ApiServices Services { get; set; }

        public abstract Task ExecuteAsync();
    }

    /// <summary>
    /// What the host hands to a job.
    /// </summary>
    public class ApiServices
    {
        public ApiServices()
        {
            Log = new ServiceLog();
        }

        public ServiceLog Log { get; private set; }
    }

    /// <summary>
    /// The service log, written to standard output.
    /// </summary>
    public class ServiceLog
    {
        public void Info(string message)
        {
            Console.WriteLine(message);
        }
    }

    public class ConfigOptions
    {
    }

    public class ConfigBuilder
    {
        public ConfigBuilder(ConfigOptions options)
        {
        }
    }

    public static class ServiceConfig
    {
        /// <summary>
        /// Gives the Web API configuration that the service runs with.
        /// </summary>
        public static HttpConfiguration Initialize(ConfigBuilder builder)
        {
            return new HttpConfiguration();
        }
    }
}
