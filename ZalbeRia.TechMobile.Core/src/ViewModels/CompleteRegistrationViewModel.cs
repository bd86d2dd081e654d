/*
 * View model for the final registration step. Submit loads the stored user with its skills by
 * AppContext.UserId, then maps the user and each skill to the profile DTOs. It sends them through
 * the communication service and turns the outcome, whether success, a server error or an
 * exception, into an InfoMessage on the messenger. GoToLogin opens the login screen and is never
 * called by Submit itself.
 */
using System;
using System.Linq;
using AutoMapper;
using MvvmCross.Core.ViewModels;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Responses;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using ZalbeRia.TechMobile.Core.Localization;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.ViewModels.Base;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    /// <summary>
    /// Last registration step: sends the profile and skills the previous screens saved. The
    /// server's answer is published as an InfoMessage, whose OK leads to the login screen.
    /// </summary>
    public class CompleteRegistrationViewModel : BaseViewModel
    {
        private readonly IRepository _repository;
        private readonly ICommunicationService _communicationService;
        /// <summary>
        /// Created on first use of SubmitCommand and reused after that.
        /// </summary>
        private IMvxCommand _submitCommand;

        public CompleteRegistrationViewModel(IRepository repository, ICommunicationService communicationService)
        {
            _repository = repository;
            _communicationService = communicationService;
            ScreenTitle = "Registration";
        }

        public IMvxCommand SubmitCommand => _submitCommand ?? (_submitCommand = new MvxCommand(Submit));

        /// <summary>
        /// Because this is async void, exceptions cannot reach the command, so everything is caught
        /// here and reported as a message.
        /// </summary>
        private async void Submit()
        {
            IsBusy = true;
            try
            {
                // This throws when no user row has this id, and the catch below reports it.
                var user = await _repository.GetWithChildrenAsync<User>(AppContext.UserId);
                var profile = Mapper.Map<User, TechnicianProfileDto>(user);
                // If Skills is null this throws, and the catch reports the error.
                profile.TechSkills = user.Skills.Select(Mapper.Map<Skill, SkillProfileDto>).ToList();

                // The user is not registered yet, so the token carries only the device id.
                var response = await _communicationService.GetAsync<RegisterTechnicianRequest, ResultResponse>(new RegisterTechnicianRequest
                {
                    Token = new TokenDto { DeviceId = AppContext.DeviceId, TokenId = "", Latitude = 0, Longitude = 0 },
                    TechnicianProfile = profile
                });

                IsBusy = false;
                // A Response containing "error" in any case, for example "ERROR" or "Error:
                // taken", gets the localized Error title; anything else is titled Registration. A
                // null Response throws here and is caught.
                var title = response.Response.ToLower().Contains("error") ? Translater.T(LocalizeKey.Error) : "Registration";
                Messenger.Publish(new InfoMessage(title, response.ResponseDetails));
            }
            catch (Exception exception)
            {
                // IsBusy is cleared on both paths before anything is published.
                IsBusy = false;
                Messenger.Publish(new InfoMessage(Translater.T(LocalizeKey.Error), exception.Message));
            }
        }

        public void GoToLogin()
        {
            ShowViewModel<LoginViewModel>();
        }
    }
}
