/*
 * Implements the empty ICacheManager contract, with no state or members of its own.
 */
namespace ZalbeRia.TechMobile.Core.Caching
{
    public class MemoryCacheManager : ICacheManager
    {
    }
}
