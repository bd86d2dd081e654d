/*
 * Registration step where the technician sets skill strengths. Start asks the server for the skill
 * profiles, keyed only by device id. The success callback wraps each profile in a
 * SingleSkillViewModel and groups them by SkillClass into Skills. GoToNext replaces the user's
 * stored skills with the ones on screen, then opens CompleteRegistration. IsBusy stays set from
 * Start until one of the two callbacks clears it.
 */
using MvvmCross.Core.ViewModels;
using ZalbeRia.TechMobile.Core.ViewModels.Base;
using ZalbeRia.TechMobile.Core.ViewModels.SkillViewModels;
using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using MvvmCross.Platform;
using ZalbeRia.TechMobile.Core.Services;
using ZalbeRia.TechMobile.Core.Localization;
using System.Linq;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.AppEntities;
using ZalbeRia.TechMobile.Core.Platform;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public class SkillsViewModel : BaseViewModel
    {
        readonly IRepository _repository;
        readonly ICommunicationService _communicationService;
        IDictionary<string, List<SingleSkillViewModel>> _skills;
        IMvxCommand _goToNextCommand;
        IMvxCommand _rowClickedCommand;

        public override string ScreenTitle => "Profile";

        public SkillsViewModel(
            IRepository repository
            , ICommunicationService communicationService)
        {
            _repository = repository;
            _communicationService = communicationService;

            // Starts out empty, so GoToNext before the reply arrives deletes the stored skills and
            // inserts none.
            Skills = new Dictionary<string, List<SingleSkillViewModel>>();
        }

        public override void Start()
        {
            IsBusy = true;

            base.Start();

            // No session exists yet, so the token carries only the device id, an empty token id
            // and zero coordinates.
            var dto = new GetRegistrationSkillsRequest()
            {
                Token = new TokenDto()
                {
                    DeviceId = AppContext.DeviceId,
                    TokenId = "",
                    Longitude = 0,
                    Latitude = 0,
                }
            };

            _communicationService.Get<GetRegistrationSkillsRequest, List<SkillProfileDto>>(dto, GetRegistrationSkillsSuccess, FailedRequest);
        }

        public IDictionary<string, List<SingleSkillViewModel>> Skills
        {
            get { return _skills; }
            set { SetProperty(ref _skills, value); }
        }

        public IMvxCommand GoToNextCommand => _goToNextCommand ?? (_goToNextCommand = new MvxCommand(GoToNextScreen));

        public IMvxCommand RowClickedCommand => _rowClickedCommand ?? (_rowClickedCommand = new MvxCommand<SingleSkillViewModel>(RowClicked));

        private void GetRegistrationSkillsSuccess(List<SkillProfileDto> skillProfiles)
        {
            List<SingleSkillViewModel> modelsList = new List<SingleSkillViewModel>();
            foreach (var skillProfileDto in skillProfiles)
            {
                var singleSkillViewModel = new SingleSkillViewModel()
                {
                    Skill = new Skill()
                    {
                        Id = skillProfileDto.SkillId,
                        Name = skillProfileDto.Skill,
                        SkillType = skillProfileDto.SkillType,
                        SkillClass = skillProfileDto.SkillClass,
                        ServerSkillId = skillProfileDto.SkillId,
                        SkillOptions = new Dictionary<int, string>()
                    }
                };

                // Options are copied key by key. A duplicate key from the server would throw in
                // Add.
                foreach (var skillOption in skillProfileDto.SkillOptions)
                {
                    singleSkillViewModel.Skill.SkillOptions.Add(skillOption.Key, skillOption.Value);
                }

                modelsList.Add(singleSkillViewModel);
            }

            // One key per distinct SkillClass, each holding every skill of that class. For
            // example, classes A, B, A give two groups, and A holds two skills.
            var groupedSkills = modelsList.Select(o => o.Skill.SkillClass).Distinct().ToDictionary(groupedSkill => groupedSkill, groupedSkill => modelsList.Where(x => x.Skill.SkillClass == groupedSkill).ToList());

            Skills = groupedSkills;
            RaisePropertyChanged(() => Skills);

            IsBusy = false;
        }

        private void FailedRequest(Error error)
        {
            IsBusy = false;

            Mvx.Resolve<IUserInteraction>().Alert(Translater.T(LocalizeKey.AnErrorHasOccurredTemplate, error.Message), null, Translater.T(LocalizeKey.Error), "OK");
        }

        async void GoToNextScreen()
        {
            // Every stored skill of the user is deleted before the new ones are inserted, so the
            // save replaces them rather than merging.
            var user = await _repository.GetWithChildrenAsync<User>(AppContext.UserId);

            foreach (var skill in user.Skills)
            {
                await _repository.DeleteAsync(skill);
            }

            var skills = new List<SingleSkillViewModel>();

            foreach (var skillGroup in Skills)
            {
                skills.AddRange(skillGroup.Value);
            }

            foreach (var skillDb in skills)
            {
                // Each skill is tied to the current user before it is inserted, using the Strength
                // set on screen.
                skillDb.Skill.UserId = AppContext.UserId;
                await _repository.InsertAsync(skillDb.Skill);
            }

            ShowViewModel<CompleteRegistrationViewModel>();
        }

        void RowClicked(SingleSkillViewModel skill)
        {
            skill.SlidingIsVisible = !skill.SlidingIsVisible;
        }
    }
}
