/*
 * Platform abstraction that returns the device's unique identifier as a string.
 */
namespace ZalbeRia.TechMobile.Core.Platform
{
    public interface IDevice
    {
        string GetUDID();
    }
}
