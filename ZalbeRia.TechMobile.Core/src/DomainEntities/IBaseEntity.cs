namespace ZalbeRia.TechMobile.Core.DomainEntities
{
    /// <summary>
    ///     Defines an interface for basic data objects.
    /// </summary>
    public interface IBaseEntity
    {
        /// <summary>
        /// Local database key that all repository operations rely on; it is separate from any
        /// server-side id.
        /// </summary>
        int Id { get; set; }
    }
}
