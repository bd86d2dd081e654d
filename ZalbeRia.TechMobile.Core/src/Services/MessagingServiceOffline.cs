/*
 * Keeps messages in the local repository and publishes RefreshMessages after each insert or delete
 * so listeners reload. Acknowledgements are not sent; they are serialized with the current token
 * and stored as an OfflineQueue row to be delivered later. Server synchronization completes at
 * once without fetching anything.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using AutoMapper;
using ZalbeRia.TechMobile.Core.Contracts.Messages.Requests;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.Messages;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using ZalbeRia.TechMobile.Core.Domain;
using MvvmCross.Plugins.File;

namespace ZalbeRia.TechMobile.Core.Services
{
    public class MessagingServiceOffline : IMessagingService
    {
        private IRepository _repository;
        /// <summary>
        /// Resolved from the container on every access rather than injected through the
        /// constructor.
        /// </summary>
        public IMvxMessenger Messenger => Mvx.Resolve<IMvxMessenger>();

        public MessagingServiceOffline(IRepository repository)
        {
            _repository = repository;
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
            await Task.Run(() => { });
        }

        public async Task AckMessageAsync(Message message)
        {
            var request = new AckMessageRequest
            {
                MessageId = message.MessageId,
                MessageType = message.MessageType,
                Token = Mvx.Resolve<IAppContext>().Token
            };

            // The request is serialized now, so the queued row holds the full payload and the
            // request's Endpoint. The row is keyed by the message id with entity type "Message".
            var requestSerialized = Mvx.Resolve<ICommunicationService>().PrepareSerializedRpcRequiest(request);

            var offlineQueue = new OfflineQueue
            {
                Endpoint = request.Endpoint,
                ServerEntityId = request.MessageId,
                EntityType = "Message",
                RequestPayload = requestSerialized
            };

            await _repository.InsertWithChildrenAsync(offlineQueue);
        }
    }
}
