/*
 * Minimal scheduled job that writes one log line and returns an already completed task.
 */
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Mobile.Service;

namespace CodeProjectAPIService
{
    public class SampleJob : ScheduledJob
    {
        public override Task ExecuteAsync()
        {
            Services.Log.Info("Hello from scheduled job!");
            return Task.FromResult(true);
        }
    }
}
