/*
 * A request that adds no fields to RequestBase.
 */
namespace ZalbeRia.TechMobile.Core.Contracts.Messages.Requests
{
    public class ConnectivityRequest : RequestBase
    {
    }
}
