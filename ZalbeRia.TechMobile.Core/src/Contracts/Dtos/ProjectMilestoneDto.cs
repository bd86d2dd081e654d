/*
 * A project milestone on the wire: id, label, current value, type and class strings, the choices
 * in Options, its project, and a comment.
 */
using System.Collections.Generic;

namespace ZalbeRia.TechMobile.Core.Contracts.Dtos
{
    public class ProjectMilestoneDto
    {
        public string MilestoneID { get; set; }
        public string MilestoneLabel { get; set; }
        public string MilestoneValue { get; set; }
        public string MilestoneType { get; set; }
        public string MilestoneClass { get; set; }
        /// <summary>
        /// Options is null until assigned, because nothing here creates the list.
        /// </summary>
        public List<string> Options { get; set; }
        public string ProjectID { get; set; }
        public string ProjectName { get; set; }
        public string Comment { get; set; }
    }
}
