/*
 * SQLite row for a project milestone tied to a work order. It holds a label, value, type, class,
 * comment and a comma-separated Options string. OptionsList splits that string into Option objects
 * and marks the one whose text equals MilestoneValue as selected.
 */
using SQLite.Net.Attributes;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    [Table("Milestone")]
    public class Milestone : BaseEntity
    {
        public string ProjectName { get; set; }
        public string ProjectId { get; set; }
        public string MilestoneLabel { get; set; }
        public string MilestoneId { get; set; }
        public string MilestoneValue { get; set; }
        public string MilestoneType { get; set; }

        public const string TechEditClass = "Tech Edit";
        public string MilestoneClass { get; set; }
        public string Options { get; set; }
        public string Comment { get; set; }
        [SQLiteNetExtensions.Attributes.ForeignKey(typeof(WorkOrder))]
        public int WorkOrderId { get; set; }
        /// <summary>
        /// CascadeRead loads the parent WorkOrder when a milestone is read recursively; writes do
        /// not cascade to it.
        /// </summary>
        [ManyToOne(CascadeOperations = CascadeOperation.CascadeRead)]
        public WorkOrder WorkOrder { get; set; }

        /// <summary>
        /// Not stored, and recomputed on every read. For Options "Yes,No" and MilestoneValue "No"
        /// it gives Yes unselected and No selected. Spaces after commas stay part of each value,
        /// and a null Options throws.
        /// </summary>
        [Ignore]
        public List<Option> OptionsList => Options
            .Split(',')
            .ToList()
            .Select(option => new Option() { Value = option, IsSelected = option == MilestoneValue }).ToList();
    }

    /// <summary>
    /// One entry of a milestone's option list, flagged when it equals the current value.
    /// </summary>
    public class Option
    {
        public string Value { get; set; }
        public bool IsSelected { get; set; }
    }
}
