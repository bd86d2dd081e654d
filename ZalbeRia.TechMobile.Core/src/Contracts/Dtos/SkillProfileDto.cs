using System.Collections.Generic;

namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    public class SkillProfileDto
    {
        public int SkillId { get; set; }
        public string Skill { get; set; }
        public string SkillClass { get; set; }
        public string SkillType { get; set; }
        public int Strength { get; set; }
        /// <summary>
        /// Option key to its text; the keys run 0..n-1 in order.
        /// </summary>
        public Dictionary<int, string> SkillOptions { get; set; }
    }
}
