/*
 * Loads the current work order and computes the overage as time on site minus expected duration.
 * The technician then explains that overage in 15-minute chunks, each with a reason and a
 * description. The view binds to two sections in OutOfScopeRepresenterItems. Index 0 holds five
 * summary rows in a fixed order: time on site, expected duration, overage, explained and
 * remaining. Index 1 holds one row per explanation added. OutOfScopeDelayHandler adds a row and
 * shifts minutes from remaining to explained, which drives SuggestionDurations and IsDone.
 * DoneTapHandler serializes the detail rows as overage records and navigates to the work order
 * checkout with them.
 */
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Platform;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.Alerts;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;
using System.Linq;
using System.Collections.Generic;
using System;

namespace ZalbeRia.TechMobile.Core.ViewModels.WorkOrders.Tabs
{
    public class OutOfScopeViewModel : ExpirableViewModel
    {
        private IWorkOrderService _workOrderService
        {
            get { return Mvx.Resolve<IWorkOrderService>(); }
        }

        /// <summary>
        /// Minute counters: Start sets _remaining to _overage, and each explanation then moves its
        /// minutes from _remaining to _explained.
        /// </summary>
        private int _expectedDurationMinutes;
        private int _explained;
        private int _overage;
        private int _remaining;
        private int _timeOnsiteMinutes;
        private List<OutOfScopeRepresentModel> _outOfScopeRepresenterItems;
        private Duration _selectedSuggestionDuration;
        private bool _isDone;
        private bool _isNeedReload;
        private string _selectedExplanationReason;
        private string _description;
        private List<string> _explanationReasons;

        /// <summary>
        /// Builds the same two-section layout as Start so bindings have a list before loading
        /// finishes; every counter is still zero here, so each summary row shows 0.
        /// </summary>
        public OutOfScopeViewModel()
        {
            OutOfScopeRepresenterItems = new List<OutOfScopeRepresentModel>
            {
                new OutOfScopeRepresentModel
                {
                    SectionTitle = "Out Of Scope",
                    DescriptionItems = new List<OutOfScopeRepresentItem>
                    {
                        new OutOfScopeRepresentItem
                        {
                            Title = "Time On-Site",
                            Value = _timeOnsiteMinutes
                        },
                        new OutOfScopeRepresentItem
                        {
                            Title = "Expected Duration",
                            Value = _expectedDurationMinutes
                        },
                        new OutOfScopeRepresentItem
                        {
                            Title = "Overage",
                            Value = _overage
                        },
                        new OutOfScopeRepresentItem
                        {
                            Title = "Explained",
                            Value = _explained
                        },
                        new OutOfScopeRepresentItem
                        {
                            Title = "Remaining",
                            Value = _remaining
                        }
                    }
                },
                new OutOfScopeRepresentModel
                {
                    SectionTitle = "Details",
                    DescriptionItems = new List<OutOfScopeRepresentItem>()
                }
            };
        }

        /// <summary>
        /// Duration is multiple of 15 units (minutes)
        /// </summary>
        public List<Duration> SuggestionDurations
        {
            // Built fresh on every read from the current _remaining, so no list is cached.
            get
            {
                List<Duration> durations = new List<Duration>();
                // The step count is rounded up, so with 50 minutes remaining the choices are 15,
                // 30, 45 and 60, the last covering the leftover. With nothing remaining, or a
                // negative remaining, the list is empty.
                int steps = (_remaining + 14) / 15;
                // With steps at 3 this yields Time values of 15, 30 and 45.
                for (int i = 1; i < steps + 1; i++)
                {
                    durations.Add(new Duration
                    {
                        Time = 15 * i
                    });
                }
                return durations;
            }
        }
        public List<OutOfScopeRepresentModel> OutOfScopeRepresenterItems
        {
            get { return _outOfScopeRepresenterItems; }
            set { SetProperty(ref _outOfScopeRepresenterItems, value); }
        }

        public Duration SelectedSuggestionDuration
        {
            get { return _selectedSuggestionDuration; }
            set { SetProperty(ref _selectedSuggestionDuration, value); }
        }

        public bool IsDone
        {
            get { return _isDone; }
            set { SetProperty(ref _isDone, value); }
        }

        public bool IsNeedReload
        {
            get { return _isNeedReload; }
            set { SetProperty(ref _isNeedReload, value); }
        }

        public string SelectedExplanationReason
        {
            get { return _selectedExplanationReason; }
            set { SetProperty(ref _selectedExplanationReason, value); }
        }

        public string Description
        {
            get { return _description; }
            set { SetProperty(ref _description, value); }
        }
        public List<string> ExplanationReasons
        {
            get
            {
                // Created on first read and then reused; the reasons are fixed strings.
                _explanationReasons = _explanationReasons ?? new List<string>
                {
                    "Cable Failure",
                    "Equipment Missing",
                    "Hardware Failure",
                    "Materials Missing",
                    "Other",
                    "Software Load Time",
                    "Store Staff / Store Busy",
                    "Technical Support Hold Time"
                };
                return _explanationReasons;
            }
        }
        public override async void Start()
        {
            base.Start();
            IsBusy = true;
            try
            {
                WorkOrder workOrder = await _workOrderService.GetWorkOrderByIdAsync(AppContext.CurrentServerWorkOrderId, false);
                _timeOnsiteMinutes = workOrder.TimeOnSite;
                _expectedDurationMinutes = workOrder.ExpectedDurationMinutes;

                // Example: 150 minutes on site against 120 expected gives an overage of 30 and a
                // remaining of 30, so steps is (30 + 14) / 15 = 2 and the suggestions are 15 and
                // 30.
                _overage = _timeOnsiteMinutes - _expectedDurationMinutes;
                _remaining = _overage;

                // The whole list is replaced so that the setter notifies bindings of the loaded
                // values; this also empties the Details section.
                OutOfScopeRepresenterItems = new List<OutOfScopeRepresentModel>
                {
                    new OutOfScopeRepresentModel
                    {
                        SectionTitle = "Out Of Scope",
                        DescriptionItems = new List<OutOfScopeRepresentItem>
                        {
                            new OutOfScopeRepresentItem
                            {
                                Title = "Time On-Site",
                                Value = _timeOnsiteMinutes
                            },
                            new OutOfScopeRepresentItem
                            {
                                Title = "Expected Duration",
                                Value = _expectedDurationMinutes
                            },
                            new OutOfScopeRepresentItem
                            {
                                Title = "Overage",
                                Value = _overage
                            },
                            new OutOfScopeRepresentItem
                            {
                                Title = "Explained",
                                Value = _explained
                            },
                            new OutOfScopeRepresentItem
                            {
                                Title = "Remaining",
                                Value = _remaining
                            }
                        }
                    },
                    new OutOfScopeRepresentModel
                    {
                        SectionTitle = "Details",
                        DescriptionItems = new List<OutOfScopeRepresentItem>()
                    }
                };
            }
            catch (Exception ex)
            {
                // On failure the list built by the constructor stays in place and the counters
                // keep their prior values.
                Mvx.Resolve<IUserInteraction>()
                    .Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, ex.Message), null,
                        Translater.T(LocalizeKey.Error),
                        "OK");
            }

            IsBusy = false;
        }

        /// <summary>
        /// SelectedSuggestionDuration must be set before this runs, since its Time is read; the
        /// reason becomes the row Title and the minutes become its Value.
        /// </summary>
        public void OutOfScopeDelayHandler()
        {
            OutOfScopeRepresenterItems[1].DescriptionItems.Add(new OutOfScopeRepresentItem
            {
                Title = SelectedExplanationReason,
                Value = SelectedSuggestionDuration.Time,
                Description = Description
            });

            // Remaining is not checked against the chosen duration. Suggestions exceed the
            // remaining minutes as it stood when they were read by less than one step.
            _remaining -= SelectedSuggestionDuration.Time;
            // Example: with 30 remaining, choosing 15 leaves explained at 15 and remaining at 15,
            // so IsDone stays false.
            _explained += SelectedSuggestionDuration.Time;

            // Indexes 3 and 4 are the Explained and Remaining rows in the fixed order built by
            // Start and the constructor, so reordering those rows breaks these updates.
            OutOfScopeRepresenterItems[0].DescriptionItems[3].Value = _explained;
            OutOfScopeRepresenterItems[0].DescriptionItems[4].Value = _remaining;

            // Done once nothing remains. With 50 minutes overage, the 60-minute step covers it
            // and leaves remaining below zero.
            IsDone = _remaining <= 0;
            // The rows are changed in place, so the list setter raises no notification;
            // IsNeedReload is set after each addition.
            IsNeedReload = true;
        }

        public void DoneTapHandler()
        {
            // Each detail row maps its Value to Duration, its Description to Description and its
            // Title to Reason.
            var jsonData = JsonConvert.SerializeObject(OutOfScopeRepresenterItems[1].DescriptionItems
                .Select(x => new OverageDto
                {
                    Duration = x.Value,
                    Description = x.Description,
                    Reason = x.Title
                }).ToList());
            // The overage list travels as a single JSON string in the navigation parameters.
            ShowViewModel<WorkOrderCheckoutViewModel>(new { overages = jsonData });
        }
    }

    /// <summary>
    /// Represent structure for OutOfScope
    /// </summary>
    public class OutOfScopeRepresentModel
    {
        /// <summary>
        /// Not Used
        /// </summary>
        public int SortNumber { get; set; }

        /// <summary>
        /// The view model fills this with "Out Of Scope" and "Details".
        /// </summary>
        public string SectionTitle { get; set; }

        /// <summary>
        /// Contains items for rows in each section
        /// </summary>
        public List<OutOfScopeRepresentItem> DescriptionItems { get; set; }
    }

    /// <summary>
    /// Row value
    /// </summary>
    public class OutOfScopeRepresentItem
    {
        /// <summary>
        /// Not Used
        /// </summary>
        public bool IsOnlyTextLabel { get; set; }

        /// <summary>
        /// Title
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// For logic of OutOfScope
        /// </summary>
        public int Value { get; set; }

        /// <summary>
        /// For Details section
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Not Used
        /// </summary>
        public int SortNumber { get; set; }
    }

    /// <summary>
    /// A suggested explanation length in minutes; ToString renders 45, for example, as "45 min".
    /// </summary>
    public class Duration
    {
        public int Time { get; set; }

        public override string ToString()
        {
            return $"{Time} min";
        }
    }
}
