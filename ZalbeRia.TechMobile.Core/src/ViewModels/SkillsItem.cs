/*
 * Holds a group name with the skills that belong to it.
 */
using ZalbeRia.TechMobile.Core.DomainEntities;
using System.Collections.Generic;

namespace ZalbeRia.TechMobile.Core.ViewModels
{
    public class SkillsItem
    {
        public string SkillsGroup { get; set; }

        public List<Skill> Skills { get; set; }
    }
}
