/*
 * Shows a single alert. Init copies the alert's reference, text, expiry and acknowledgement fields
 * into bindable properties and uses the title as the screen title. It then marks the alert as
 * looked at and saves it to the local repository, with the busy overlay shown during the update.
 * Deriving from ExpirableViewModel, this screen also gets the sync-age check when it appears.
 */
using MvvmCross.Core.ViewModels;
using ZalbeRia.TechMobile.Core.AppEntities;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Responses;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Services;

namespace ZalbeRia.TechMobile.Core.ViewModels.Alerts
{
  public class SingleAlertViewModel : ExpirableViewModel
  {
    private readonly IRepository _repository;
    private readonly ICommunicationService _communicationService;

    public SingleAlertViewModel(IRepository repository, ICommunicationService communicationService)
    {
      _repository = repository;
      _communicationService = communicationService;
    }

    public string ReferenceType { get; set; }
    public string ReferenceId { get; set; }

    public string Title { get; set; }

    public string Body { get; set; }

    public string Epiration { get; set; }

    public bool Acknowledged { get; set; }


    public async void Init(Alert alert)
    {
      ReferenceType = alert.ReferenceType;
      ReferenceId = alert.ReferenceID;

      Title = alert.Title;
      Body = alert.Body;
      Epiration = alert.Epiration;
      Acknowledged = alert.Acknowledged;
      ScreenTitle = Title;

      // Init is async void, so control returns to the caller at this await. IsBusy keeps the
      // loading overlay up until UpdateAsync completes, and an exception from that call is not
      // caught here.
      IsBusy = true;
      alert.IsLook = true;
      await _repository.UpdateAsync(alert);
      IsBusy = false;
    }

    private void FailedRequest(Error error)
    {
      IsBusy = false;
    }

    private void AckAlertsSuccess(AckAlertResponse response)
    {
      IsBusy = false;
    }
  }
}
