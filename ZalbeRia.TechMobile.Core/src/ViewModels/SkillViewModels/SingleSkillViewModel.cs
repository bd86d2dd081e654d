/*
 * Wraps one Skill so its options can be shown as a checkable list where only one option is
 * checked. The checked option is stored in Skill.Strength as the key of the chosen option text.
 * Skill must be set before Description or the option list is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Core.ViewModels;
using ZalbeRia.TechMobile.Core.ViewModels.Base;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.ViewModels.SkillViewModels
{
    public class SingleSkillViewModel : BaseViewModel
    {
        List<SkillOptionForBind> _skillOptionsForBindList;
        bool _isChanged;
        IMvxCommand _skillSelectedCommand;
        bool _isNeedReload;

        public Skill Skill
        {
            get;
            set;
        }

        public bool IsChanged
        {
            get
            {
                return _isChanged;
            }

            set
            {
                SetProperty(ref _isChanged, value);
            }
        }

        /// <summary>
        /// A plain auto-property, so setting it raises no change notification; SkillsViewModel
        /// flips it when a row is tapped.
        /// </summary>
        public bool SlidingIsVisible
        {
            get;
            set;
        }

        public string Description
        {
            get
            {
                return $"Name: {Skill.Name}";
            }
        }

        public List<SkillOptionForBind> SkillOptionsForBindList
        {
            get
            {
                // Built once on first read and then cached, so later changes to Skill.SkillOptions
                // do not show. An entry is checked when its key equals Skill.Strength.
                return _skillOptionsForBindList ?? (_skillOptionsForBindList = Skill.SkillOptions.Select(s => new SkillOptionForBind() { IsChecked = s.Key == Skill.Strength, SkillOption = s.Value }).ToList());
            }
        }

        public IMvxCommand SkillSelectedCommand => _skillSelectedCommand ?? (_skillSelectedCommand = new MvxCommand<SkillOptionForBind>(SkillSelected));

        public bool IsNeedReload
        {
            get { return _isNeedReload; }
            // Raises a change on every set, even when the value is already true, so each selection
            // triggers a reload.
            set
            {
                _isNeedReload = value;
                RaisePropertyChanged(() => IsNeedReload);
            }
        }

        void SkillSelected(SkillOptionForBind option)
        {
            // Looks up the key by the option text. If two options share a text, the first match
            // wins; if none matches, the default key is used.
            Skill.Strength = Skill.SkillOptions.FirstOrDefault(x => x.Value == option.SkillOption).Key;

            // IndexOf compares references, so option must be an entry from this list; any other
            // instance gives -1, and the indexer below then throws.
            var index = SkillOptionsForBindList.IndexOf(option);

            // clear others entries IsChecked property then set the selected entry
            foreach (var entry in SkillOptionsForBindList)
            {
                entry.IsChecked = false;
            }

            SkillOptionsForBindList[index].IsChecked = true;

            IsNeedReload = true;
        }
    }
}
