/*
 * Repeating job that warns about checked-in work orders close to the end of their expected visit.
 * Each run loads all work orders, marks and saves the ones that qualify, then sends those to the
 * local notifier in one call. The saved flag keeps an order from being warned twice.
 */
using System.Collections.Generic;
using System.Threading;
using ZalbeRia.TechMobile.Core.Data;
using MvvmCross.Platform;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Platform;

namespace ZalbeRia.TechMobile.Core.Infrastructure.Jobs
{
    public class CheckWorkOrdersJob : Job
    {
        private readonly int _repetitionIntervalTime;

        public CheckWorkOrdersJob(int repetitionIntervalTime)
        {
            _repetitionIntervalTime = repetitionIntervalTime;
        }

        /// <summary>
        /// Defaults to one hour: 60 * 60 * 1000 = 3,600,000 ms.
        /// </summary>
        public CheckWorkOrdersJob() : this(60 * 60 * 1000) { }

        public override string GetName()
        {
            return this.GetType().Name;
        }

        protected override void Execute(CancellationTokenSource token)
        {
            var repository = Mvx.Resolve<IRepository>();
            var taskCheck = repository.GetAllAsync<WorkOrder>();
            taskCheck.Wait();

            var localNotifier = Mvx.Resolve<ILocalNotifier>();

            var workOrders = new List<WorkOrder>();
            foreach (var workOrder in taskCheck.Result)
            {
                if (ShouldBeWarned(workOrder))
                {
                    workOrders.Add(workOrder);
                    workOrder.IsBeforeExpiredNotificatioinSent = true;
                    // Each flag is saved before the notifier runs, so if the notifier fails those
                    // orders are not picked again.
                    repository.UpdateAsync(workOrder).Wait();
                }
            }

            if (workOrders.Count > 0)
            {
                localNotifier.WarnWorkOrdersBeforeExpiration(workOrders);
            }
        }

        private bool ShouldBeWarned(WorkOrder workOrder)
        {
            // Example: a start at 10:00 with 60 minutes expected and an offset of 15 leaves 10
            // minutes at 10:50, which is under 15, so the order qualifies. A null start becomes
            // MinValue, which leaves a huge negative remainder.
            var date = workOrder.StartServiceDate ?? System.DateTime.MinValue;
            var dif = (date.AddMinutes(workOrder.ExpectedDurationMinutes) - System.DateTime.Now);
            var nearToEndOfVisit = workOrder.DurationAlertOffset;
            return workOrder.IsCheckedIn && (dif.TotalMinutes < nearToEndOfVisit) && !workOrder.IsBeforeExpiredNotificatioinSent;
        }

        public override bool IsRepeatable()
        {
            return true;
        }

        public override int GetRepetitionIntervalTime()
        {
            return _repetitionIntervalTime;
        }
    }
}
