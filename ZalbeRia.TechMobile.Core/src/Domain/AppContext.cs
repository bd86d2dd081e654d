/*
 * Holds per-session state: user identity, device, token, connectivity and sync flags, the current
 * work order and a free-form ViewBag. TokenId is cached and loaded lazily from the repository's
 * User table. Token and the current work order ids are computed on each read, so reading Token can
 * trigger that blocking load. CurrentWorkOrder must be set before either work order id is read.
 */
using System.Threading.Tasks;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.Data;
using ZalbeRia.TechMobile.Core.DomainEntities;
using MvvmCross.Platform;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace ZalbeRia.TechMobile.Core.Domain
{
    public class AppContext : IAppContext
    {
        /// <summary>
        /// An empty string counts as not cached, so assigning "" makes the next read query the
        /// repository again.
        /// </summary>
        private string _tokenId;

        public AppContext()
        {
            // ViewBag starts empty so callers can add entries without a null check; its setter can
            // still replace it.
            ViewBag = new Dictionary<string, object>();
        }

        public int UserId { get; set; }

        public string UserEmail { get; set; }

        public string TokenId
        {
            get
            {
                // Without a cached token, blocks the caller until the first stored User's token is
                // read; with no user, or a failed read, the wait ends with no token.
                if (string.IsNullOrEmpty(_tokenId))
                {

                    Task<SQLite.Net.TableQuery<User>> taskCheck = Mvx.Resolve<IRepository>()
                        .AsQueryable<User>();
                    // The event bridges the async query to this synchronous getter, and is
                    // disposed only after WaitOne has returned.
                    using var manualEvent = new ManualResetEvent(false);
                    taskCheck.ContinueWith(task =>
                    {
                        try
                        {
                            // task.Result rethrows a faulted query and First throws on an empty
                            // table, so in both cases _tokenId stays unset.
                            _tokenId = task.Result.First().Token;
                        }
                        finally
                        {
                            // Set sits in finally because WaitOne has no timeout, and without it a
                            // throwing read would leave the caller waiting forever.
                            manualEvent.Set();
                        }
                    });
                    manualEvent.WaitOne();
                }

                return _tokenId;
            }
            set
            {
                // A set value, null included, replaces the cache without touching the repository.
                _tokenId = value;
            }
        }
        public string DeviceId { get; set; }

        /// <summary>
        /// A new TokenDto each read, with location fixed at zero.
        /// </summary>
        public TokenDto Token => new TokenDto
        {
            DeviceId = DeviceId,
            TokenId = TokenId,
            Latitude = 0,
            Longitude =  0
        };

        /// <summary>
        /// Both throw if CurrentWorkOrder is null.
        /// </summary>
        public string CurrentServerWorkOrderId => CurrentWorkOrder.ServerWorkOrderId;

        public int CurrentDbWorkOrderId => CurrentWorkOrder.Id;

        public string OneSignalAppId { get; set; }

        public bool IsOnline { get; set; }

        public string UserName { get; set; }

        public bool IsBackgroundSyncStarted { get; set; }

        public DateTime? LastSyncDateUtc { get; set; }

        public bool IsMainMenuSynced { get; set; }

        public string Version { get; set; }

        public Dictionary<string, object> ViewBag { get; set; }

        public WorkOrder CurrentWorkOrder { get; set; }
    }
}
