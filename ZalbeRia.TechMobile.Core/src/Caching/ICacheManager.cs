/*
 * Empty cache-manager contract that declares no members at all.
 */
namespace ZalbeRia.TechMobile.Core.Caching
{
    public interface ICacheManager
    {
    }
}
