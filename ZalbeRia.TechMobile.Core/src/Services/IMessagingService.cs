using System.Collections.Generic;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Services
{
    /// <summary>
    ///     Interface for the Messages service.
    /// </summary>
    public interface IMessagingService
    {
        /// <summary>
        /// Stores the message locally and returns the count that the repository reports.
        /// </summary>
        Task<int> AddAsync(Message message);

        Task<List<Message>> GetAllAsync();

        Task DeleteAsync(Message message);

        /// <summary>
        /// Brings the local messages in line with the server.
        /// </summary>
        Task SynchronizeMessagesAsync();

        /// <summary>
        ///     Ack Sending to Server.
        /// </summary>
        Task AckMessageAsync(Message message);
    }
}
