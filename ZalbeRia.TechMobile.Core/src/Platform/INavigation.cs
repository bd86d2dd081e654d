/*
 * Platform abstraction that opens a map showing results for a search query.
 */
namespace ZalbeRia.TechMobile.Core.Platform
{
    public interface INavigation
    {
        void ShowOnMap(string searchQuery);
    }
}
