using System.Collections.Generic;
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    /// <summary>
    /// A skill of the tech; Strength is the chosen SkillOptions key.
    /// </summary>
    [Table("Skill")]
    public class Skill : BaseEntity
    {
        public string Name { get; set; }
        public string SkillClass { get; set; }
        public string SkillType { get; set; }
        public int Strength { get; set; }
        public int ServerSkillId { get; set; }

        /// <summary>
        /// Kept in memory only; the server sends the options with each skill list.
        /// </summary>
        [Ignore]
        public Dictionary<int, string> SkillOptions { get; set; }

        [ForeignKey(typeof(User))]
        public int UserId { get; set; }
    }
}
