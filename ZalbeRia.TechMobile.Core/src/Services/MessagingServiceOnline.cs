/*
 * Keeps messages in the local repository and pulls them from the server. SynchronizeMessagesAsync
 * fetches the list with the session token, maps the DTOs to Message entities, merges them into the
 * database and then publishes RefreshMessages; adding and deleting publish the same notice.
 * Acknowledgements are posted to the server at once, and an error reply becomes an exception.
 */
using System;
using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.DomainEntities;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.Infrastructure.Logging;
using ZalbeRia.TechMobile.Core.Messages;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Responses;
using System.Linq;
using ZalbeRia.TechMobile.Core.Domain;
using ZalbeRia.TechMobile.Core.Platform;
using MvvmCross.Localization;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using MvvmCross.Plugins.File;
using AutoMapper;

namespace ZalbeRia.TechMobile.Core.Services
{
    public class MessagingServiceOnline : IMessagingService
    {
        private IRepository _repository;
        private IAppContext _appContext;

        /// <summary>
        /// Resolved from the container on each use.
        /// </summary>
        private ICommunicationService CommunicationService => Mvx.Resolve<ICommunicationService>();
        public IMvxMessenger Messenger => Mvx.Resolve<IMvxMessenger>();

        public MessagingServiceOnline(IRepository repository, IAppContext appContext)
        {
            _repository = repository;
            _appContext = appContext;
        }

        public async Task<int> AddAsync(Message message)
        {
            var messageid = await _repository.InsertAsync(message);
            Messenger.Publish(new RefreshMessages(true));
            return messageid;
        }

        public async Task<List<Message>> GetAllAsync()
        {
            return await _repository.GetAllAsync<Message>();
        }

        public async Task DeleteAsync(Message message)
        {
            await _repository.DeleteAsync(message);
            Messenger.Publish(new RefreshMessages(true));
        }

        public async Task SynchronizeMessagesAsync()
        {
            var request = new GetMessagesRequest
            {
                Token = _appContext.Token
            };

            var messagesDtos = await CommunicationService.GetAsync<GetMessagesRequest, List<MessageDto>>(request);
            var messages = Mapper.Map<List<Message>>(messagesDtos);

            await UpdateDatabaseAsync(messages);

            Messenger.Publish(new RefreshMessages(true));
        }

        /// <summary>
        /// Messages are matched on MessageId together with MessageType, so one id under two types
        /// stays as two rows. An unknown pair is inserted. A known one is updated only when
        /// KeyHashCode differs, taking the stored row's Id so the update targets that row. Local
        /// messages missing from the server list are kept.
        /// </summary>
        private async Task UpdateDatabaseAsync(IEnumerable<Message> messages)
        {
            var messagesFromDb = await GetAllAsync();

            foreach (var message in messages)
            {
                // Every incoming message gets the stamp, but it only reaches the database for
                // inserted or changed ones.
                message.LastSyncTimeStamp = DateTime.Now;
                var fromDb = messagesFromDb.FirstOrDefault(x => x.MessageId == message.MessageId && x.MessageType == message.MessageType);

                if (fromDb == null)
                {
                    await _repository.InsertAsync(message);
                }
                else if (fromDb.KeyHashCode != message.KeyHashCode)
                {
                    message.Id = fromDb.Id;
                    await _repository.UpdateAsync(message);
                }
            }
        }

        public async Task AckMessageAsync(Message message)
        {
            var request = new AckMessageRequest
            {
                MessageId = message.MessageId,
                MessageType = message.MessageType,
                Token = _appContext.Token
            };
            var response = await CommunicationService.GetAsync<AckMessageRequest, ResultResponse>(request);

            // A reply containing "error" in any letter case is treated as a failed
            // acknowledgement.
            if(response.Response.ToLower().Contains("error"))
               throw new Exception($"Message #{message.MessageId} was not acknowledged");

        }
    }
}
