/*
 * Holds one instance each of the work-order and connectivity jobs, and starts a job by its type
 * name on a task from the default task factory.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ZalbeRia.TechMobile.Core.Infrastructure.Jobs
{
    public class JobManager
    {
        private string _tag;
        private readonly List<Job> _jobs;

        public void Run<T>()
        {
            // Jobs are matched on GetName, which both jobs return as their class name. An unknown
            // type yields null, and the task then does nothing.
            var job = _jobs.FirstOrDefault(x => x.GetName() == typeof(T).Name);
            Task.Factory.StartNew(() =>
            {
                job?.ExecuteJob();
            });
        }

        public JobManager()
        {
            _tag = "JobManager";
            _jobs = new List<Job>
            {
                new CheckWorkOrdersJob(),
                new ConnectivityJob()
            };
        }
    }
}
