/*
 * Gives every entity an integer primary key, which SQLite assigns by auto-increment on insert.
 */
using SQLite.Net.Attributes;

namespace ZalbeRia.TechMobile.Core.DomainEntities
{
	public class BaseEntity : IBaseEntity
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
	}
}
