/*
 * Backs the deliverables tab of the current work order. ReloadTableData fetches the work order's
 * deliverables, splits them into two sections and signals the view through IsNeedReload. Tapping a
 * row opens either the deliverable screen or its checkout screen. The submit command sends all
 * unsent deliverables once the work order is checked in. AddNewSupplementalCommandHandler collects
 * a name and description and adds a pending picture deliverable. Each server call reports errors
 * as a localized alert and reloads the table afterwards, and the work order id is read from the
 * app context on every call.
 */
using MvvmCross.Core.ViewModels;
using System.Collections.Generic;
using System.Linq;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.Alerts;
using MvvmCross.Platform;

namespace ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs
{
  public sealed class WorkOrderDeliverablesViewModel : ExpirableViewModel
  {
    private bool _isNeedReload;

    public WorkOrderDeliverablesViewModel()
    {
      ScreenTitle = "Deliverables";
      Deliverables = new List<KeyValuePair<string, List<Deliverable>>>();
    }

    public override void Start()
    {
      base.Start();
      // Loads the table when the view model starts; ReloadTableData is async void and is not
      // awaited.
      ReloadTableData();
    }

    public bool IsNeedReload
    {
      get { return _isNeedReload; }
      set { SetProperty(ref _isNeedReload, value); }
    }

    /// <summary>
    /// Reads the app context's online state each time it is accessed.
    /// </summary>
    public bool SubmitAllButtonEnabled => AppContext.IsOnline;

    private List<KeyValuePair<string, List<Deliverable>>> _deliverables;
    public List<KeyValuePair<string, List<Deliverable>>> Deliverables
    {
      get { return _deliverables; }
      set { SetProperty(ref _deliverables, value); }
    }

    private IMvxCommand _tableCellTapCommand;

    public IMvxCommand TableCellTapCommand => _tableCellTapCommand = _tableCellTapCommand
      ?? new MvxCommand<Deliverable>(TableCellTapCommandHandler);

    private void TableCellTapCommandHandler(Deliverable deliverable)
    {
      // An Id of 0 marks a deliverable with no stored record, which the alert text links to the
      // work order not having been accepted or checked in.
      if (deliverable.Id == 0)
      {
        Mvx.Resolve<IUserInteraction>().Alert("Work Order was not accepted or checked in.");
        return;
      }
      // A CheckOutDataId of 0 opens the deliverable screen with drId; any other value opens the
      // checkout screen with id.
      if (deliverable.CheckOutDataId == 0)
        ShowViewModel<DeliverablesViewModel>(new { drId = deliverable.Id });
      else
      {
        ShowViewModel<DeliverablesCheckoutViewModel>(new { id = deliverable.Id });
      }
    }

    public IMvxCommand SubmitAllButtonCommand => _submitAllButtonClickCommand = _submitAllButtonClickCommand ??
      new MvxCommand(SubmitAllUnsentDeliverables);

    private IMvxCommand _submitAllButtonClickCommand;

    private async void SubmitAllUnsentDeliverables()
    {
      // Submission is refused with an alert until the current work order is checked in.
      // CurrentWorkOrder must be non-null here.
      if (!AppContext.CurrentWorkOrder.IsCheckedIn)
      {
        await Mvx.Resolve<IUserInteraction>().AlertAsync(
          "Check In required before Submitting Deliverables",
          Localization.Translater.T(LocalizeKey.Message));
        return;
      }
      IsBusy = true;
      try
      {
        // ReloadTableData is not awaited, so this method sets IsNeedReload and clears IsBusy while
        // the reload may still be running.
        await _deliverableService.SubmitUnsentDeliverables(_appContext.CurrentServerWorkOrderId);
        ReloadTableData();
        IsNeedReload = true;
      }
      catch (System.Exception e)
      {
        Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, e.Message), null,
          Translater.T(LocalizeKey.Error));
        // The table is reloaded after a failure as well as after success.
        ReloadTableData();
      }
      IsBusy = false;
    }

    public async void ReloadTableData()
    {
      IsBusy = true;
      try
      {
        var deliverables =
          await _deliverableService.GetDeliverablesByWorkOderId(AppContext.CurrentServerWorkOrderId);
        // Deliverables is cleared and refilled in place, so its setter raises no change;
        // IsNeedReload below is what signals the view.
        Deliverables.Clear();
        // Rows with a DeliverableID go under "Deliverables", and rows with a null or empty one go
        // under "Supplemental". For example, IDs "D1", "" and null give one row in the first
        // section and two in the second.
        Deliverables.Add(new KeyValuePair<string, List<Deliverable>>("Deliverables",
          deliverables.Where(a => !string.IsNullOrEmpty(a.DeliverableID)).ToList()));
        Deliverables.Add(new KeyValuePair<string, List<Deliverable>>("Supplemental",
          deliverables.Where(a => string.IsNullOrEmpty(a.DeliverableID)).ToList()));
      }
      catch (System.Exception e)
      {
        Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, e.Message), null,
          Translater.T(LocalizeKey.Error));
      }
      // Set even when loading failed, so the view is signalled in both cases.
      IsNeedReload = true;
      IsBusy = false;
    }

    public async void AddNewSupplementalCommandHandler()
    {
      var requestSupplemental = new DialogForm
      {
        Inputs = new List<InpupDialogForm>(new[]
        {
          new InpupDialogForm
          {
            Value = "",
            Hint = Translater.T(LocalizeKey.AddSupplenentalInputName)
          },
          new InpupDialogForm
          {
            Value = "",
            Hint = Translater.T(LocalizeKey.AddSupplenentalInputDesc)
          }
        })
      };

      DialogFormResponse resp = new DialogFormResponse();
      // Shows the form again until neither field is empty or Cancel is pressed. Leaving the loop
      // does not mean OK was pressed; resp.Ok is checked below.
      while (true)
      {
        resp = await Mvx.Resolve<IUserInteraction>().ShowDialogForm(requestSupplemental,
          Translater.T(LocalizeKey.AddSupplenentalFormMsg), Translater.T(LocalizeKey.AddSupplenentalFormTitle),
        "OK", "Cancel");
        // Only exactly empty strings count as missing; a value made of spaces counts as filled.
        if (!resp.Ok || !resp.Values.Any(a => a.Value == ""))
          break;
        await MvvmCross.Platform.Mvx.Resolve<IUserInteraction>().AlertAsync(Translater.T(LocalizeKey.AddSupplenentalAlert),
          Localization.Translater.T(LocalizeKey.Message));

        // Copies the typed values back into the form, so the dialog shown again keeps what the
        // user entered.
        requestSupplemental.Inputs[0].Value = resp.Values[0].Value;
        requestSupplemental.Inputs[1].Value = resp.Values[1].Value;
      }
      
      if (resp.Ok)
      {
        try
        {
          // The first input becomes the name and the second the comment. The new entry gets
          // Pending status and Picture content, and no DeliverableID is set on it.
          var supplemental = new Deliverable
          {
            Status = "Pending",
            ContentType = "Picture",
            Name = resp.Values[0].Value,
            Comment = resp.Values[1].Value
          };
          await _deliverableService.AddDeliverableToWorkOrer(supplemental, AppContext.CurrentServerWorkOrderId);
          ReloadTableData();
        }
        catch (System.Exception e)
        {
          Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, e.Message), null,
            Translater.T(LocalizeKey.Error));
        }
      }
    }



    /// <summary>
    /// Both services are resolved from the container on every access rather than held in fields.
    /// </summary>
    private IDeliverableService _deliverableService => Mvx.Resolve<IDeliverableService>();
    private IAppContext _appContext => Mvx.Resolve<IAppContext>();
  }
}
