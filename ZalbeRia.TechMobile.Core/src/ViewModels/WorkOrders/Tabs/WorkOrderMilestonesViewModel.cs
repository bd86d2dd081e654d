/*
 * Backs the milestones tab of the current work order. It loads the work order's milestones into a
 * bindable list when the view model starts and again each time the screen appears. Tapping a
 * milestone opens the task performance detail screen for it. Loading shows the busy overlay, and a
 * failure is reported as a localized alert while the previous list stays in place.
 */
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.Alerts;
using MvvmCross.Platform;

namespace ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs
{
  public sealed class WorkOrderMilestonesViewModel : ExpirableViewModel
  {
    private List<Milestone> _milestones;
    public WorkOrderMilestonesViewModel()
    {
      ScreenTitle = "Location Profile";
      Milestones = new List<Milestone>();
    }

    public override void Start()
    {
      base.Start();
      ReladData();
    }

    public List<Milestone> Milestones
    {
      get { return _milestones; }
      set { SetProperty(ref _milestones, value); }
    }

    private IMvxCommand _tableCellTapCommand;

    public IMvxCommand TableCellTapCommand
    {
      get { return _tableCellTapCommand = _tableCellTapCommand ?? new MvxCommand<Milestone>(TableCellTap); }
    }

    private void TableCellTap(Milestone milestone)
    {
      // Only the milestone id is passed, under the name milestoneId.
      ShowViewModel<WorkOrderTaskPerformanceDetailViewModel>(
        new { milestoneId = milestone.MilestoneId });
    }


    public override async void Appearance()
    {
      base.Appearance();
      // ExpirableViewModel.Appearance is async void, so its sync-age check and this reload can run
      // at the same time.
      ReladData();
    }



    private async void ReladData()
    {
      IsBusy = true;
      try
      {
        // Assigning through the setter replaces the whole list and raises a property change for
        // the bound view.
        Milestones = await _milestoneService.GetMilestonesByWorkOderId(AppContext.CurrentServerWorkOrderId);
      }
      catch (System.Exception e)
      {
        Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, e.Message), null,
          Translater.T(LocalizeKey.Error));
      }
      IsBusy = false;
    }

    private IMilestoneService _milestoneService => Mvx.Resolve<IMilestoneService>();
  }
}
