/*
 * Defines the AutoMapper maps between the server's DTOs and response messages and the app's local
 * domain entities. User profiles and skills map both ways. Work orders, locations, deliverables,
 * shipments, milestones, notes, files, messages and alerts map only from DTO to entity. Most maps
 * name each destination member, rename fields whose names differ on the two sides, and ignore the
 * collections and nested objects they do not convert. Date strings from the server go through
 * StringToDate, which drops fractional seconds, marks the result as local time and moves a bare
 * midnight to 17:00. The profile only holds configuration; all maps are registered once, in the
 * constructor.
 */
using System;
using System.Linq;
using AutoMapper;

using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Responses;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core
{
    /// <summary>
    /// AutoMapper profile whose constructor registers every map; members that a map does not list
    /// fall back to AutoMapper's name matching under the naming convention set at the top of the
    /// constructor.
    /// </summary>
    public class AutoMapperProfile : Profile
    {
        public AutoMapperProfile()
        {
            // Destination names are matched whole: splitting them makes AutoMapper 8 fail on .NET 10.
            DestinationMemberNamingConvention = new LowerUnderscoreNamingConvention();
            // Outgoing profile: the user's Id becomes TechID, and StreetAdress, PhoneNumber,
            // AlternatePhoneNumber, ServiceAreaMiles, Email and ServiceRate are renamed to the
            // DTO's field names. TechSkills is ignored, so this map never converts the user's
            // skills into the DTO.
            CreateMap<User, TechnicianProfileDto>()
                .ForMember(d => d.TechID, o => { o.MapFrom(s => s.Id); })
                .ForMember(d => d.Address, o => { o.MapFrom(s => s.StreetAdress); })
                .ForMember(d => d.City, o => { o.MapFrom(s => s.City); })
                .ForMember(d => d.Country, o => { o.MapFrom(s => s.Country); })
                .ForMember(d => d.PostalCode, o => { o.MapFrom(s => s.PostalCode); })
                .ForMember(d => d.HomePhone, o => { o.MapFrom(s => s.PhoneNumber); })
                .ForMember(d => d.OtherPhone, o => { o.MapFrom(s => s.AlternatePhoneNumber); })
                .ForMember(d => d.ServiceRange, o => { o.MapFrom(s => s.ServiceAreaMiles); })
                .ForMember(d => d.EmailAddress, o => { o.MapFrom(s => s.Email); })
                .ForMember(d => d.Rate, o => { o.MapFrom(s => s.ServiceRate); })
                .ForMember(d => d.FirstName, o => { o.MapFrom(s => s.FirstName); })
                .ForMember(d => d.LastName, o => { o.MapFrom(s => s.LastName); })
                .ForMember(d => d.TechSkills, o => { o.Ignore(); });

            // Reverse of the map above, from the server's profile response into a User with the
            // same field pairs swapped. Skills is ignored, so mapping a response leaves the
            // entity's skill collection untouched. No member is mapped to the user's Id here.
            CreateMap<GetProfileResponse, User>()
                .ForMember(d => d.StreetAdress, o => { o.MapFrom(s => s.Address); })
                .ForMember(d => d.City, o => { o.MapFrom(s => s.City); })
                .ForMember(d => d.Country, o => { o.MapFrom(s => s.Country); })
                .ForMember(d => d.PostalCode, o => { o.MapFrom(s => s.PostalCode); })
                .ForMember(d => d.PhoneNumber, o => { o.MapFrom(s => s.HomePhone); })
                .ForMember(d => d.AlternatePhoneNumber, o => { o.MapFrom(s => s.OtherPhone); })
                .ForMember(d => d.ServiceAreaMiles, o => { o.MapFrom(s => s.ServiceRange); })
                .ForMember(d => d.Email, o => { o.MapFrom(s => s.EmailAddress); })
                .ForMember(d => d.ServiceRate, o => { o.MapFrom(s => s.Rate); })
                .ForMember(d => d.FirstName, o => { o.MapFrom(s => s.FirstName); })
                .ForMember(d => d.LastName, o => { o.MapFrom(s => s.LastName); })
                .ForMember(d => d.Skills, o => { o.Ignore(); });

            // The skill's Name becomes the DTO's Skill and ServerSkillId becomes SkillId.
            // SkillOptions is not listed, so any value it gets in this direction comes from
            // convention matching only.
            CreateMap<Skill, SkillProfileDto>()
                .ForMember(d => d.Skill, o => { o.MapFrom(s => s.Name); })
                .ForMember(d => d.SkillClass, o => { o.MapFrom(s => s.SkillClass); })
                .ForMember(d => d.SkillType, o => { o.MapFrom(s => s.SkillType); })
                .ForMember(d => d.Strength, o => { o.MapFrom(s => s.Strength); })
                .ForMember(d => d.SkillId, o => { o.MapFrom(s => s.ServerSkillId); });

            // Inverse of the skill map, except that SkillOptions is copied explicitly here. The
            // DTO's SkillId is kept as ServerSkillId on the entity.
            CreateMap<SkillProfileDto, Skill>()
                .ForMember(d => d.Name, o => { o.MapFrom(s => s.Skill); })
                .ForMember(d => d.SkillClass, o => { o.MapFrom(s => s.SkillClass); })
                .ForMember(d => d.SkillType, o => { o.MapFrom(s => s.SkillType); })
                .ForMember(d => d.Strength, o => { o.MapFrom(s => s.Strength); })
                .ForMember(d => d.SkillOptions, o => { o.MapFrom(s => s.SkillOptions); })
                .ForMember(d => d.ServerSkillId, o => { o.MapFrom(s => s.SkillId); });
            
            // Builds a WorkOrder from a list digest. EarliestServiceDate, LatestServiceDate and
            // ServiceDate arrive as strings and go through StringToDate, so an empty string
            // becomes null rather than a default date. The server's WorkOrderID, ProjectID and
            // TechID land in ServerWorkOrderId, ProjectId and TechId. ServiceLocation is ignored.
            // This map also copies the contact fields and the check-in and check-out limit
            // minutes, which the detail map further down does not list.
            CreateMap<WorkOrderDigestDto, WorkOrder>()
                .ForMember(d => d.Status, o => { o.MapFrom(s => s.Status); })
                .ForMember(d => d.Category, o => { o.MapFrom(s => s.Category); })
                .ForMember(d => d.DeliverableStatus, o => { o.MapFrom(s => s.DeliverableStatus); })
                .ForMember(d => d.Description, o => { o.MapFrom(s => s.Description); })
                .ForMember(d => d.EarliestServiceDate, o => { o.MapFrom(s => StringToDate(s.EarliestServiceDate)); })
                .ForMember(d => d.EstimatedPay, o => { o.MapFrom(s => s.EstimatedPay); })
                .ForMember(d => d.ExpectedDurationMinutes, o => { o.MapFrom(s => s.ExpectedDurationMinutes); })
                .ForMember(d => d.IsAccepted, o => { o.MapFrom(s => s.IsAccepted); })
                .ForMember(d => d.IsAssigned, o => { o.MapFrom(s => s.IsAssigned); })
                .ForMember(d => d.IsCheckedIn, o => { o.MapFrom(s => s.IsCheckedIn); })
                .ForMember(d => d.IsCheckedOut, o => { o.MapFrom(s => s.IsCheckedOut); })
                .ForMember(d => d.IsConfirmed24Hour, o => { o.MapFrom(s => s.IsConfirmed24Hour); })
                .ForMember(d => d.IsConfirmed4Hour, o => { o.MapFrom(s => s.IsConfirmed4Hour); })
                .ForMember(d => d.LatestServiceDate, o => { o.MapFrom(s => StringToDate(s.LatestServiceDate)); })
                .ForMember(d => d.PayRateFlat, o => { o.MapFrom(s => s.PayRateFlat); })
                .ForMember(d => d.PayRateTrip, o => { o.MapFrom(s => s.PayRateTrip); })
                .ForMember(d => d.PayRateHourly, o => { o.MapFrom(s => s.PayRateHourly); })
                .ForMember(d => d.ProjectId, o => { o.MapFrom(s => s.ProjectID); })
                .ForMember(d => d.ProjectName, o => { o.MapFrom(s => s.ProjectName); })
                .ForMember(d => d.ServiceDate, o => { o.MapFrom(s => StringToDate(s.ServiceDate)); })
                .ForMember(d => d.ServerWorkOrderId, o => { o.MapFrom(s => s.WorkOrderID); })
                .ForMember(d => d.ServiceLocation, o => { o.Ignore(); })
                .ForMember(d => d.TechId, o => { o.MapFrom(s => s.TechID); })
                .ForMember(d => d.Subject, o => { o.MapFrom(s => s.Subject); })
                .ForMember(d => d.SupportPhone, o => { o.MapFrom(s => s.SupportPhone); })
                .ForMember(d => d.TechName, o => { o.MapFrom(s => s.TechName); })
                .ForMember(d => d.lVL10Email, o => { o.MapFrom(s => s.lVL10Email); })
                .ForMember(d => d.lVL10Contact, o => { o.MapFrom(s => s.lVL10Contact); })
                .ForMember(d => d.SupportContact, o => { o.MapFrom(s => s.SupportContact); })
                .ForMember(d => d.CanCheckOut, o => { o.MapFrom(s => s.CanCheckOut); })
                .ForMember(d => d.DurationAlertOffset, o => { o.MapFrom(s => s.DurationAlertOffset); })
                .ForMember(d => d.EarlyCheckInLimitMinutes, o => { o.MapFrom(s => s.EarlyCheckInLimitMinutes); })
                .ForMember(d => d.LateCheckInLimitMinutes, o => { o.MapFrom(s => s.LateCheckInLimitMinutes); })
                .ForMember(d => d.LateCheckInAlertStartMinutes, o => { o.MapFrom(s => s.LateCheckInAlertStartMinutes); })
                .ForMember(d => d.LateCheckOutLimitMinutes, o => { o.MapFrom(s => s.LateCheckOutLimitMinutes); })
                .ForMember(d => d.EarlyCheckOutLimitMinutes, o => { o.MapFrom(s => s.EarlyCheckOutLimitMinutes); });

            // The server's LocationID is stored as ServerLocationID. Every other member, including
            // latitude and longitude, is copied under the same name.
            CreateMap<LocationDto, Location>()
                .ForMember(d => d.CustomerID, o => { o.MapFrom(s => s.CustomerID); })
                .ForMember(d => d.LocationAddress1, o => { o.MapFrom(s => s.LocationAddress1); })
                .ForMember(d => d.LocationAddress2, o => { o.MapFrom(s => s.LocationAddress2); })
                .ForMember(d => d.LocationCity, o => { o.MapFrom(s => s.LocationCity); })
                .ForMember(d => d.LocationCountry, o => { o.MapFrom(s => s.LocationCountry); })
                .ForMember(d => d.LocationLatitude, o => { o.MapFrom(s => s.LocationLatitude); })
                .ForMember(d => d.LocationLongitude, o => { o.MapFrom(s => s.LocationLongitude); })
                .ForMember(d => d.LocationName, o => { o.MapFrom(s => s.LocationName); })
                .ForMember(d => d.LocationPostalCode, o => { o.MapFrom(s => s.LocationPostalCode); })
                .ForMember(d => d.LocationState, o => { o.MapFrom(s => s.LocationState); })
                .ForMember(d => d.ServerLocationID, o => { o.MapFrom(s => s.LocationID); });

            // Copies a deliverable's ID, name, content type and status under the same names.
            CreateMap<DeliverableDto, Deliverable>()
                .ForMember(d => d.DeliverableID, o => { o.MapFrom(s => s.DeliverableID); })
                .ForMember(d => d.Name, o => { o.MapFrom(s => s.Name); })
                .ForMember(d => d.ContentType, o => { o.MapFrom(s => s.ContentType); })
                .ForMember(d => d.Status, o => { o.MapFrom(s => s.Status); });

            // Copies tracking number, status link and status into a Shipment.
            CreateMap<TrackingInfoDto, Shipment>()
                .ForMember(d => d.TrackingNumber, o => { o.MapFrom(s => s.TrackingNumber); })
                .ForMember(d => d.StatusLink, o => { o.MapFrom(s => s.StatusLink); })
                .ForMember(d => d.Status, o => { o.MapFrom(s => s.Status); });

            // Options is a list on the DTO but a single string on the entity. It is joined with
            // commas, so ["Yes","No"] becomes "Yes,No", an empty list becomes "", and a null list
            // also becomes "". The server's ProjectID and MilestoneID become ProjectId and
            // MilestoneId.
            CreateMap<ProjectMilestoneDto, Milestone>()
                .ForMember(d => d.ProjectName, o => { o.MapFrom(s => s.ProjectName); })
                .ForMember(d => d.ProjectId, o => { o.MapFrom(s => s.ProjectID); })
                .ForMember(d => d.Options, o => { o.MapFrom(s => s.Options != null ? String.Join(",", s.Options) : "" ); })
                .ForMember(d => d.MilestoneLabel, o => { o.MapFrom(s => s.MilestoneLabel); })
                .ForMember(d => d.MilestoneId, o => { o.MapFrom(s => s.MilestoneID); })
                .ForMember(d => d.MilestoneValue, o => { o.MapFrom(s => s.MilestoneValue); })
                .ForMember(d => d.MilestoneType, o => { o.MapFrom(s => s.MilestoneType); })
                .ForMember(d => d.MilestoneClass, o => { o.MapFrom(s => s.MilestoneClass); });

            // The DTO's Note text becomes the entity's Description; Author and CreateDate are
            // copied as they are.
            CreateMap<TechNoteDto, Note>()
                .ForMember(d => d.Author, o => { o.MapFrom(s => s.Author); })
                .ForMember(d => d.Description, o => { o.MapFrom(s => s.Note); })
                .ForMember(d => d.CreateDate, o => { o.MapFrom(s => s.CreateDate); });

            // Copies the reference type and id, the file name, and both the inline DataBase64
            // content and the Url, whichever the DTO carries.
            CreateMap<TechFileDigestDto, WorkOrderFile>()
                .ForMember(d => d.ReferenceType, o => { o.MapFrom(s => s.ReferenceType); })
                .ForMember(d => d.ReferenceId, o => { o.MapFrom(s => s.ReferenceID); })
                .ForMember(d => d.FileName, o => { o.MapFrom(s => s.FileName); })
                .ForMember(d => d.DataBase64, o => { o.MapFrom(s => s.DataBase64); })
                .ForMember(d => d.Url, o => { o.MapFrom(s => s.Url); });

            // Builds a WorkOrder from the full detail response. It sets the same core fields as
            // the digest map, plus TermsAndConditions, ProgressNotes, IsAssignable,
            // IsReschedulable, the onsite and not-to-exceed durations, and StartServiceDate and
            // EndServiceDate, which are also converted by StringToDate. Deliverables, Milestones,
            // WorkOrderFiles and ServiceLocation are ignored, so they are not converted by this
            // map. Members the digest map sets but this one omits, such as the check-in limits,
            // depend on convention matching only.
            CreateMap<GetWorkOrderDetailResponse, WorkOrder>()
                .ForMember(d => d.Deliverables, o => { o.Ignore(); })
                .ForMember(d => d.Milestones, o => { o.Ignore(); })
                .ForMember(d => d.WorkOrderFiles, o => { o.Ignore(); })
                .ForMember(d => d.Status, o => { o.MapFrom(s => s.Status); })
                .ForMember(d => d.TermsAndConditions, o => { o.MapFrom(s => s.TermsAndConditions); })
                .ForMember(d => d.ProgressNotes, o => { o.MapFrom(s => s.ProgressNotes); })
                .ForMember(d => d.IsAssignable, o => { o.MapFrom(s => s.IsAssignable); })
                .ForMember(d => d.IsReschedulable, o => { o.MapFrom(s => s.IsReschedulable); })
                .ForMember(d => d.StartServiceDate, o => { o.MapFrom(s => StringToDate(s.StartServiceDate)); })
                .ForMember(d => d.EndServiceDate, o => { o.MapFrom(s => StringToDate(s.EndServiceDate)); })
                .ForMember(d => d.OnsiteDurationMinutes, o => { o.MapFrom(s => s.OnsiteDurationMinutes); })
                .ForMember(d => d.DurationNotToExceedMinutes, o => { o.MapFrom(s => s.DurationNotToExceedMinutes); })
                .ForMember(d => d.Category, o => { o.MapFrom(s => s.Category); })
                .ForMember(d => d.DeliverableStatus, o => { o.MapFrom(s => s.DeliverableStatus); })
                .ForMember(d => d.Description, o => { o.MapFrom(s => s.Description); })
                .ForMember(d => d.EarliestServiceDate, o => { o.MapFrom(s => StringToDate(s.EarliestServiceDate)); })
                .ForMember(d => d.EstimatedPay, o => { o.MapFrom(s => s.EstimatedPay); })
                .ForMember(d => d.ExpectedDurationMinutes, o => { o.MapFrom(s => s.ExpectedDurationMinutes); })
                .ForMember(d => d.IsAccepted, o => { o.MapFrom(s => s.IsAccepted); })
                .ForMember(d => d.IsAssigned, o => { o.MapFrom(s => s.IsAssigned); })
                .ForMember(d => d.IsCheckedIn, o => { o.MapFrom(s => s.IsCheckedIn); })
                .ForMember(d => d.IsCheckedOut, o => { o.MapFrom(s => s.IsCheckedOut); })
                .ForMember(d => d.IsConfirmed24Hour, o => { o.MapFrom(s => s.IsConfirmed24Hour); })
                .ForMember(d => d.IsConfirmed4Hour, o => { o.MapFrom(s => s.IsConfirmed4Hour); })
                .ForMember(d => d.LatestServiceDate, o => { o.MapFrom(s => StringToDate(s.LatestServiceDate)); })
                .ForMember(d => d.PayRateFlat, o => { o.MapFrom(s => s.PayRateFlat); })
                .ForMember(d => d.PayRateTrip, o => { o.MapFrom(s => s.PayRateTrip); })
                .ForMember(d => d.PayRateHourly, o => { o.MapFrom(s => s.PayRateHourly); })
                .ForMember(d => d.ProjectId, o => { o.MapFrom(s => s.ProjectID); })
                .ForMember(d => d.ProjectName, o => { o.MapFrom(s => s.ProjectName); })
                .ForMember(d => d.ServiceDate, o => { o.MapFrom(s => StringToDate(s.ServiceDate)); })
                .ForMember(d => d.ServerWorkOrderId, o => { o.MapFrom(s => s.WorkOrderID); })
                .ForMember(d => d.ServiceLocation, o => { o.Ignore(); })
                .ForMember(d => d.TechId, o => { o.MapFrom(s => s.TechID); })
                .ForMember(d => d.Subject, o => { o.MapFrom(s => s.Subject); })
                .ForMember(d => d.SupportPhone, o => { o.MapFrom(s => s.SupportPhone); })
                .ForMember(d => d.TechName, o => { o.MapFrom(s => s.TechName); });

            // Only TimeStamp needs converting, from the server's string through StringToDate. All
            // other message members are matched by name.
            CreateMap<MessageDto, Message>()
                .ForMember(d => d.TimeStamp, o => { o.MapFrom(s => StringToDate(s.TimeStamp)); });

            // No member options: every CustomFormDto member is filled by name matching from the
            // check-out form response.
            CreateMap<GetCheckOutFormResponse, CustomFormDto>();

            // Entity-to-DTO milestone map with no member options. The comma-joined Options string
            // built above is not split back into a list here.
            CreateMap<Milestone, ProjectMilestoneDto>();
            // Alert members are matched by name only.
            CreateMap<AlertDto, Alert>();
        }

        /// <summary>
        /// Turns a server date string into a nullable local DateTime for the maps above. Null or
        /// empty input gives null. Otherwise everything from the first '.' onward is removed, so
        /// "T08:30:15.250" parses as 08:30:15. Any suffix after the fraction, such as a zone
        /// marker, is dropped along with it. The result is then labelled local, and a time of
        /// exactly 00:00:00 is moved to 17:00:00 on the same day. Text that DateTime.Parse rejects
        /// throws FormatException, which makes the mapping call fail.
        /// </summary>
        private DateTime? StringToDate(string str)
        {
            // Stays null when the input is null or empty, which is what lets the nullable date
            // members stay empty.
            DateTime? val = null;

            if (!string.IsNullOrEmpty(str))
            {
                // Ordinal search for the first dot. Any dot, not only one that starts a fraction
                // of a second, cuts the string at that point.
                int dotIndex = str.IndexOf(".", StringComparison.Ordinal);
                // DateTime.Parse uses the current culture's formats, so how day and month are read
                // depends on the device settings.
                val = DateTime.Parse(dotIndex >= 0 ? str.Substring(0, dotIndex) : str);

                // SpecifyKind only changes the Kind label to Local; the clock value is not shifted
                // by any time-zone conversion.
                val = DateTime.SpecifyKind(val.Value, DateTimeKind.Local);

                // Fractions were already cut off, so this test matches exactly a midnight value,
                // including a date-only string, which parses to midnight.
                if (val.Value.Hour == 0 && val.Value.Minute == 0 && val.Value.Second == 0)
                {
                    // A midnight value becomes 17:00 on the same calendar day. For example,
                    // 00:00:00 becomes 17:00:00, while 00:00:30 is left as it is.
                    val = val.Value.AddHours(17);
                }
            }

            // Either null, or a Local-kind DateTime with no fractional seconds whose time is never
            // exactly midnight.
            return val;
        }
    }
}
