/*
 * Drives the work order details tab: every time the view appears, it reloads the current work
 * order and turns it into titled sections of label/value rows. It shows or hides the accept,
 * confirm, check-in and check-out buttons from the work order's flags, the online state and the
 * check-in state of other work orders. Each action asks the user to confirm and calls the work
 * order service. It then replaces _workOrder with the returned entity and refreshes the buttons or
 * the whole table. IsNeedReload is raised after loading and after each action; the row model
 * classes at the end carry the table content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.JsonRpc;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.WorkOrders;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using System.Globalization;

namespace ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs
{
    public class WorkOrderDetailsViewModel : ViewModels.Alerts.ExpirableViewModel
    {
        /// <summary>
        /// Resolved from the Mvx container on every access.
        /// </summary>
        private IWorkOrderService _workOrderService => Mvx.Resolve<IWorkOrderService>();
        private WorkOrder _workOrder = null;
        private string _subject;
        /// <summary>
        /// Set to true after the table is built and after each action, whether or not it succeeded;
        /// nothing here sets it back to false.
        /// </summary>
        private bool _isNeedReload;
        private List<WorkOrderDetailsRepresentModel> _workDetailsRepresenterItems;

        public WorkOrderDetailsViewModel() : base()
        {
            // All action buttons start hidden so none shows before the first FormUpdate has
            // evaluated a loaded work order.
            IsAcceptHidden = IsConfirmScheduleHidden = IsConfirmAppointmentHidden = IsCheckInHidden = IsCheckOutHidden = true;
        }

        #region Public Properties

        public string Subject
        {
            get { return _subject; }
            set { SetProperty(ref _subject, value); }
        }

        public bool IsNeedReload
        {
            get { return _isNeedReload; }
            set { SetProperty(ref _isNeedReload, value); }
        }

        public List<WorkOrderDetailsRepresentModel> WorkDetailsRepresenterItems
        {
            get { return _workDetailsRepresenterItems;}
            set { SetProperty(ref _workDetailsRepresenterItems, value); }
        }

        #endregion

        #region Public overriden methods

        /// <summary>
        /// Runs on every appearance, not just once, so coming back from other screens reloads the
        /// work order and rebuilds the table.
        /// </summary>
        public override async void Appearance()
        {
            base.Appearance();
            IsBusy = true;

            try
            {
                // Set before the fetch so the title shows even if loading fails, for example WO
                // 1234 for id 1234.
                ScreenTitle = string.Format("WO {0}", AppContext.CurrentServerWorkOrderId);
                _workOrder = await _workOrderService.GetWorkOrderByIdAsync(AppContext.CurrentServerWorkOrderId, true);

                GenTableData();
            }
            catch (RpcClientUnknownException)
            {
                // A connectivity failure from the RPC client gets a brief toast; every other
                // exception gets a modal alert with its message.
                Mvx.Resolve<IUserInteraction>().ShowToast(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, Translater.T(LocalizeKey.ConnectivityProblem)));
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), null, Translater.T(LocalizeKey.Error), "OK");
            }

            // Cleared on every path; on success GenTableData has already cleared it too.
            IsBusy = false;
        }

        #endregion

        #region Table data binding

        /// <summary>
        /// Builds the sections in list order Location, Details, Support, Description, each with its
        /// own SortNumber and numbered rows. It assigns the finished list in one step, then
        /// recomputes button visibility and raises IsNeedReload.
        /// </summary>
        void GenTableData()
        {
            // When the fetch returned no work order, the previous rows and buttons stay as they
            // were.
            if (_workOrder == null) return;

            Subject = string.Format("{0}", _workOrder.Subject);

            var dataList = new List<WorkOrderDetailsRepresentModel>();
            
            // Location section
            dataList.Add(new WorkOrderDetailsRepresentModel()
            {
                SortNumber = 0,
                SectionTitle = "Location",
                DescriptionItems = new List<RepresentItem>()
                {
                    new RepresentItem()
                    {
                        // Location rows use null-conditional access, so a work order without a
                        // ServiceLocation yields rows with null values instead of throwing. The
                        // street address row is a MapLinkItem whose MapSearchData comes from
                        // CreateNavigationData, and the phone number is trimmed.
                        Title = "Site Name",
                        Value = _workOrder.ServiceLocation?.LocationName,
                        SortNumber = 0
                    },

                    new RepresentItem()
                    {
                        Title = "Site ID",
                        Value = _workOrder.ServiceLocation?.ServerLocationID,
                        SortNumber = 1
                    },

                    new MapLinkItem()
                    {
                        Title = "Street Address",
                        Value = _workOrder.ServiceLocation?.LocationAddress1,
                        SortNumber = 2,
                        MapSearchData = CreateNavigationData(),

                        TextColor = "#00F"
                    },

                    new RepresentItem()
                    {
                        Title = "City",
                        Value = _workOrder.ServiceLocation?.LocationCity,
                        SortNumber = 2
                    },

                    new RepresentItem()
                    {
                        Title = "State",
                        Value = _workOrder.ServiceLocation?.LocationState,
                        SortNumber = 3
                    },

                    new RepresentItem()
                    {
                        Title = "Zip Code",
                        Value = _workOrder.ServiceLocation?.LocationPostalCode,
                        SortNumber = 4
                    },

                    new RepresentItem()
                    {
                        Title = "Phone Number",
                        Value = _workOrder.ServiceLocation?.LocationTelephone?.Trim(),
                        SortNumber = 5,

                        TextColor = "#00F"
                    },

                    new RepresentItem()
                    {
                        Title = "Tracking Information",
                        Value = "",
                        SortNumber = 6
                    }
                }
            });

            // Details
            dataList.Add(new WorkOrderDetailsRepresentModel()
            {
                SortNumber = 1,
                SectionTitle = "Details",
                DescriptionItems = new List<RepresentItem>()
                {
                    new RepresentItem()
                    {
                        // Service date uses the invariant short date pattern (numeric
                        // month/day/year). ETA uses the device culture with a 12-hour clock, so
                        // 14:05 local time shows as 02:05 plus the culture's PM designator. Start
                        // and end times are nullable and become empty strings when unset.
                        Title = "Service Date",
                        Value = _workOrder.ServiceDate.ToLocalTime().ToString("d", CultureInfo.InvariantCulture),
                        SortNumber = 0
                    },
                    new RepresentItem()
                    {
                        Title = "ETA",
                        Value = _workOrder.ServiceDate.ToLocalTime().ToString("hh:mm tt"),
                        SortNumber = 1
                    },
                    new RepresentItem()
                    {
                        Title = "Start Date/Time",
                        Value = _workOrder.StartServiceDate?.ToLocalTime().ToString() ?? string.Empty,
                        SortNumber = 2
                    },
                    new RepresentItem()
                    {
                        Title = "End Date/Time",
                        Value = _workOrder.EndServiceDate?.ToLocalTime().ToString() ?? string.Empty,
                        SortNumber = 3
                    },
                    new RepresentItem()
                    {
                        Title = "Expected Duration (minutes)",
                        Value = _workOrder.ExpectedDurationMinutes.ToString(),
                        SortNumber = 4
                    },
                }
            });

            // Support is added third in the list with SortNumber 3, while Description, added after
            // it, has SortNumber 2; the list itself is not sorted here.
            dataList.Add(new WorkOrderDetailsRepresentModel()
            {
                SortNumber = 3,
                SectionTitle = "Support",
                DescriptionItems = new List<RepresentItem>()
                {
                    new RepresentItem()
                    {
                            // The email row carries an Email addressed to the same value, with
                            // subject naming the work order (WO: 1234 for id 1234) and an empty
                            // body.
                            Title = "Contoso Contact",
                            Value = _workOrder?.lVL10Contact,
                            SortNumber = 0,
                    },

                    new EmailRepresentItem()
                    {
                        Title = "Contoso Email",
                        Value = _workOrder?.lVL10Email,
                        Email = new Email()
                        {
                            To = _workOrder?.lVL10Email,
                            Subject = $"WO: {_workOrder?.ServerWorkOrderId}",
                            Body = ""
                        },
                        SortNumber = 1,

                        TextColor = "#00F"
                    },

                    new RepresentItem()
                    {
                        Title = "Support Contact",
                        Value = _workOrder?.SupportContact,
                        SortNumber = 2,
                    },

                    new RepresentItem()
                    {
                        Title = "Support Telephone",
                        Value = _workOrder?.SupportPhone?.Trim(),
                        SortNumber = 3,

                        TextColor = "#00F"
                    },

                    new RepresentItem()
                    {
                        Title = "",
                        Value = "",
                        SortNumber = 3,
                    }
                }
            });

            // Description
            dataList.Add(new WorkOrderDetailsRepresentModel()
            {
                SortNumber = 2,
                SectionTitle = "Description",
                DescriptionItems = new List<RepresentItem>()
                {
                    new RepresentItem()
                    {
                        // The description is a single row flagged IsOnlyTextLabel, with no Title
                        // set.
                        Value = _workOrder.Description,
                        SortNumber = 0,
                        IsOnlyTextLabel = true
                    },
                }
            });

            // Replacing the whole list, rather than editing the old one, is what fires the change
            // notification through SetProperty.
            WorkDetailsRepresenterItems = dataList;

            // Buttons are recomputed from the freshly loaded work order once the rows exist.
            FormUpdate();

            IsNeedReload = true;
            // Clears the busy flag itself, so SubmitCheckIn's rebuild turns it off before that
            // method's own final reset.
            IsBusy = false;
        }

        /// <summary>
        /// Returns the text for a map search. Without a location it returns null. Otherwise it
        /// joins the non-empty address parts with commas and no spaces, so parts A, null, C and D
        /// give A,C,D.
        /// </summary>
        private string CreateNavigationData()
        {
            var location = _workOrder.ServiceLocation;
            if (location == null) return null;
            var fields = new List<string>
            {
                location.LocationAddress1,
                location.LocationAddress2,
                location.LocationCity,
                location.LocationState,
                location.LocationPostalCode,
                location.LocationCountry
            };

            var address = string.Join(",", fields.Where(x => !string.IsNullOrEmpty(x)));

            // Falls back to coordinates only when every address part is null or empty.
            if (!string.IsNullOrEmpty(address))
                return address;

            // The decimal separator is forced to a dot so coordinates read the same under any
            // device culture: latitude 40.5 and longitude -73.25 give 40.5,-73.25.
            var nfi = new System.Globalization.NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
            return $"{location.LocationLatitude.ToString(nfi)},{location.LocationLongitude.ToString(nfi)}";
        }
        #endregion

        #region Form fields

        private void FormUpdate()
        {
            // Accept and both confirm buttons need the device to be online as well as the matching
            // work order flag.
            IsAcceptHidden = !_workOrder.IsAcceptable || !AppContext.IsOnline;
            IsConfirmScheduleHidden = !_workOrder.IsConfirmable24 || !AppContext.IsOnline;
            IsConfirmAppointmentHidden = !_workOrder.IsConfirmable4 || !AppContext.IsOnline;

            // Check-in is hidden while any locally known work order, this one included, is checked
            // in and not yet checked out, so the button never offers a second open check-in.
            IsCheckInHidden = !_workOrder.IsCheckInable 
                || Mvx.Resolve<IWorkOrderService>().GetWorkOrders().Any(x => x.IsCheckedIn && !x.IsCheckedOut);

            // Check-out depends only on the work order flag and stays available offline.
            IsCheckOutHidden = !_workOrder.IsCheckOutable;

            // Raising every property is what refreshes IsButtonsPanelVisible, since it is computed
            // and has no setter.
            RaiseAllPropertiesChanged();
        }

        #region Accept

        private bool _isAcceptHidden;

        public bool IsAcceptHidden
        {
            get { return _isAcceptHidden; }
            set { SetProperty(ref _isAcceptHidden, value); }
        }

        private bool _isDeclineHidden;

        public bool IsDeclineHidden
        {
            get { return _isDeclineHidden; }
            set { SetProperty(ref _isDeclineHidden, value); }
        }

        private IMvxCommand _acceptCommand;

        public IMvxCommand AcceptCommand
        {
            // Commands are created on first read and reused afterwards.
            get { return _acceptCommand = _acceptCommand ?? new MvxCommand(Accept); }
        }

        /// <summary>
        /// Shows the acceptance terms and submits only on Accept. SubmitAccept is not awaited, so
        /// this returns while the request runs.
        /// </summary>
        private async void Accept()
        {
            if (await Mvx.Resolve<IUserInteraction>().ConfirmAsync("By accepting this assignment you are agreeing to perform the scope as outlined in the work order to include scheduled date and time, deliverables and any associated Terms and Conditions.", "Accept Assignment", "Accept", "Cancel"))
            {
                SubmitAccept();
            }
        }

        private async void SubmitAccept()
        {
            IsBusy = true;
            try
            {
                // The returned work order replaces the local one before the buttons are
                // recomputed; the table rows are not rebuilt here.
                _workOrder = await _workOrderService.AcceptWorkOrder(_workOrder.ServerWorkOrderId);
                FormUpdate();
            }
            catch (ServiceCustomException e)
            {
                // Busy is cleared before the alert is awaited so the indicator does not cover it.
                // A ServiceCustomException shows its own message unchanged, while other exceptions
                // go through the error template.
                IsBusy = false;
                await Mvx.Resolve<IUserInteraction>().AlertAsync(e.Message, Translater.T(LocalizeKey.Error), "OK");
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await Mvx.Resolve<IUserInteraction>().AlertAsync(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), Translater.T(LocalizeKey.Error), "OK");
            }

            // Raised after success and failure alike.
            IsNeedReload = true;
            IsBusy = false;
        }

        #endregion

        #region Decline

        private IMvxCommand _declineCommand;

        public IMvxCommand DeclineCommand
        {
            get { return _declineCommand = _declineCommand ?? new MvxCommand(Decline); }
        }

        private async void Decline()
        {
            if (await Mvx.Resolve<IUserInteraction>().ConfirmAsync("This will decline the work order back to Contoso. If you are unsure, press “Cancel”", "Decline Assignment", "Decline", "Cancel"))
            {
                SubmitDecline();
            }
        }

        private async void SubmitDecline()
        {
            IsBusy = true;
            try
            {
                _workOrder = await _workOrderService.DeclineWorkOrder(_workOrder.ServerWorkOrderId);
                // After declining, a close message naming WorkOrderTabsViewModel is published on
                // the messenger instead of refreshing this tab.
                Messenger.Publish(new OnCloseMessage(typeof(WorkOrderTabsViewModel)));
            }
            catch (ServiceCustomException e)
            {
                // These alerts are not awaited, so the busy flag clears as soon as they are shown.
                Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, e.Message), null, Translater.T(LocalizeKey.Error), "OK");
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), null, Translater.T(LocalizeKey.Error), "OK");
            }

            IsBusy = false;
        }
        #endregion

        #region Confirm

        private bool _isConfirmScheduleHidden;

        public bool IsConfirmScheduleHidden
        {
            get { return _isConfirmScheduleHidden; }
            set { SetProperty(ref _isConfirmScheduleHidden, value); }
        }

        private bool _isConfirmAppointmentHidden;

        public bool IsConfirmAppointmentHidden
        {
            get { return _isConfirmAppointmentHidden; }
            set { SetProperty(ref _isConfirmAppointmentHidden, value); }
        }

        private IMvxCommand _confirmScheduleCommand;

        public IMvxCommand ConfirmScheduleCommand
        {
            get { return _confirmScheduleCommand = _confirmScheduleCommand ?? new MvxCommand(ConfirmWorkOrder); }
        }

        private IMvxCommand _confirmAppointmentCommand;

        public IMvxCommand ConfirmAppointmentCommand
        {
            // Both confirm commands run the same method; the work order's ConfirmationGroup
            // decides the question and the confirmation type sent.
            get { return _confirmAppointmentCommand = _confirmAppointmentCommand ?? new MvxCommand(ConfirmWorkOrder); }
        }

        private async void ConfirmWorkOrder()
        {
            // Confirm24 asks about the schedule; any other group asks about the appointment time.
            var question = (_workOrder.ConfirmationGroup == ConfirmationType.Confirm24) ?
                $"Do you want to confirm your schedule for Work Order #{_workOrder.ServerWorkOrderId}?" :
                $"Do you want to confirm your appointment time for Work Order #{_workOrder.ServerWorkOrderId}?";

            if (await Mvx.Resolve<IUserInteraction>().ConfirmAsync(question, "Confirmation", "OK", "Cancel"))
            {
                SubmitConfirmWorkOrder();
            }
            // Set right after the dialog, whether or not the user confirmed, and before the
            // un-awaited submission finishes; SubmitConfirmWorkOrder raises it again when done.
            IsNeedReload = true;
        }

        public async void SubmitConfirmWorkOrder()
        {
            IsBusy = true;
            try
            {
                // Sends the id with the current ConfirmationGroup, then refreshes the buttons from
                // the returned work order.
                _workOrder = await _workOrderService.ConfirmWorkOrder(_workOrder.ServerWorkOrderId, _workOrder.ConfirmationGroup);
                FormUpdate();
            }
            catch (ServiceCustomException e)
            {
                IsBusy = false;
                await Mvx.Resolve<IUserInteraction>().AlertAsync(e.Message, Translater.T(LocalizeKey.Error), "OK");
            }
            catch (Exception ex)
            {
                IsBusy = false;
                await Mvx.Resolve<IUserInteraction>().AlertAsync(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), Translater.T(LocalizeKey.Error), "OK");
            }

            IsNeedReload = true;
            IsBusy = false;
        }
        #endregion

        #region Checkin

        private bool _isCheckInHidden;

        public bool IsCheckInHidden
        {
            get { return _isCheckInHidden; }
            set { SetProperty(ref _isCheckInHidden, value); }
        }

        private IMvxCommand _checkInCommand;

        public IMvxCommand CheckInCommand
        {
            get { return _checkInCommand = _checkInCommand ?? new MvxCommand(CheckIn); }
        }

        private async void CheckIn()
        {
            var accepted = false;

            if (AppContext.IsOnline)
            {
                // Online, the user confirms against the current local time in the full date and
                // short time pattern.
                var msg = DateTime.Now.ToString("f");
                accepted = await Mvx.Resolve<IUserInteraction>().ConfirmAsync(msg, "Check In", "OK", "Cancel");
            }
            else
            {
                // Offline, the user is asked to call the site number. Accepting opens the dialer
                // and still submits the check-in below.
                accepted = await Mvx.Resolve<IUserInteraction>().ConfirmAsync($"Please call {_workOrder.ServiceLocation?.LocationTelephone} to check-in. " + Translater.T(LocalizeKey.DoYouReallyWantToCheckIn), Translater.T(LocalizeKey.Message), "Yes", "Cancel");

                if (accepted)
                {
                    Mvx.Resolve<IUserInteraction>()?.ShowDialer(_workOrder.ServiceLocation?.LocationTelephone);
                }
            }

            if (accepted)
                SubmitCheckIn();

            IsNeedReload = true;
        }

        public async void SubmitCheckIn()
        {
            IsBusy = true;
            try
            {
                // The whole table is rebuilt after check-in, which also recomputes the buttons so
                // check-out can appear and check-in can disappear.
                _workOrder = await _workOrderService.CheckInWorkOrder(_workOrder.ServerWorkOrderId);
                GenTableData();
            }
            catch (Exception ex)
            {
                // Any failure shows the error template; IsNeedReload and the busy reset still run
                // afterwards.
                Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), null, Translater.T(LocalizeKey.Error), "OK");
            }

            IsNeedReload = true;
            IsBusy = false;
        }
        #endregion

        #region Checkout

        private bool _isCheckOutHidden;

        public bool IsCheckOutHidden
        {
            get { return _isCheckOutHidden; }
            set { SetProperty(ref _isCheckOutHidden, value); }
        }

        private IMvxCommand _checkOutCommand;

        public IMvxCommand CheckOutCommand
        {
            get { return _checkOutCommand = _checkOutCommand ?? new MvxCommand(CheckOut); }
        }

        /// <summary>
        /// Picks one of three routes: a phone-number check-out, the out-of-scope screen, or the
        /// check-out form.
        /// </summary>
        private async void CheckOut()
        {
            try
            {
                // When the check-out data holds a phone number, checking out means calling it.
                // After confirmation, the local work order record is deleted, the app returns to
                // the main menu, and the dialer opens with the number still read from the
                // in-memory work order.
                if (!string.IsNullOrEmpty(_workOrder.CheckOutData.PhoneNumber))
                {
                    var accepted = await Mvx.Resolve<IUserInteraction>().ConfirmAsync(Translater.T(LocalizeKey.DoYouReallyWantToCheckOut), Translater.T(LocalizeKey.Message), "Yes", "Cancel");

                    // Cancelling leaves the work order untouched and only raises IsNeedReload.
                    if (!accepted)
                    {
                        IsNeedReload = true;
                        return;
                    }

                    await Mvx.Resolve<IRepository>().DeleteAsync(_workOrder);

                    ShowViewModel<MainMenuRootViewModel>();
                    Mvx.Resolve<IUserInteraction>().ShowDialer(_workOrder.CheckOutData.PhoneNumber);
                }
                else if (_workOrder.TimeOnSite > _workOrder.ExpectedDurationMinutes)
                {
                    // A stay longer than expected goes to the out-of-scope screen, for example
                    // TimeOnSite 95 against ExpectedDurationMinutes 60.
                    ShowViewModel<OutOfScopeViewModel>();
                }
                else
                {
                    // Otherwise the check-out form opens with no overages passed, so its Init
                    // keeps an empty overage list.
                    ShowViewModel<WorkOrderCheckoutViewModel>();
                }
            }
            catch (Exception ex)
            {
                Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), null, Translater.T(LocalizeKey.Error), "OK");
            }

            IsNeedReload = true;
        }
        #endregion

        /// <summary>
        /// True when at least one of the five action buttons is visible; IsDeclineHidden is not
        /// part of it.
        /// </summary>
        public bool IsButtonsPanelVisible => !IsAcceptHidden || !IsConfirmScheduleHidden || !IsConfirmAppointmentHidden || !IsCheckInHidden || !IsCheckOutHidden;

        #endregion
    }

    /// <summary>
    /// One titled section of the details table; DescriptionItems holds its rows, each with its own
    /// SortNumber.
    /// </summary>
    public class WorkOrderDetailsRepresentModel
    {
        public int SortNumber { get; set; }
        public string SectionTitle { get; set; }
        public List<RepresentItem> DescriptionItems { get; set; }
    }

    public class RepresentItem
    {
        public bool IsOnlyTextLabel { get; set; }
        public string Title { get; set; }
        public string Value { get; set; }
        public int SortNumber { get; set; }
        /// <summary>
        /// Rows use this colour unless their initializer sets another, as the link, email and phone
        /// rows in GenTableData do.
        /// </summary>
        public string TextColor { get; set; } = "#000";
    }

    public class MapLinkItem : RepresentItem
    {
        /// <summary>
        /// Address text or, failing that, coordinates, as built by CreateNavigationData.
        /// </summary>
        public string MapSearchData { get; set; }
    }

    public class EmailRepresentItem : RepresentItem
    {
        /// <summary>
        /// Recipient, subject and empty body set in GenTableData; To matches the row's Value.
        /// </summary>
        public Email Email { get; set; }
    }
}
