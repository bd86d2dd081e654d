/*
 * Shows stored Log records: on Start it reads every Log row from the repository once and publishes
 * them as a new observable collection for the view to bind.
 */
using System;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.ViewModels.Base;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public class LogsViewModel : BaseViewModel
    {
		private MvxObservableCollection<Log> _logs;

		public override async void Start()
		{
			base.Start();

			var logs = await Mvx.Resolve<IRepository>().GetAllAsync<Log>();
            Logs = new MvxObservableCollection<Log>(logs);
		}

		public MvxObservableCollection<Log> Logs
		{
			get { return _logs; }
			set { SetProperty(ref _logs, value); }
		}
    }
}
