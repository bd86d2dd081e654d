/*
 * Holds app-wide session state: the signed-in user and token, device and OneSignal app ids, online
 * and background-sync flags, last sync time, version, a free-form ViewBag, and the current work
 * order. Token and both current work order ids have only getters here, so callers cannot set them
 * through this interface.
 */
using System;
using System.Collections.Generic;
using ZalbeRia.TechMobile.Core.Contracts.Dtos;
using ZalbeRia.TechMobile.Core.DomainEntities;

namespace ZalbeRia.TechMobile.Core.Domain
{
    /// <summary>
    ///     Context information about activites that are in process.
    /// </summary>
    public interface IAppContext
    {
        int UserId { get; set; }
        string UserEmail { get; set; }
        string UserName { get; set; }
        string TokenId { get; set; }
        string DeviceId { get; set; }
        TokenDto Token { get; }

        string CurrentServerWorkOrderId { get; }
        int CurrentDbWorkOrderId { get; }
        string OneSignalAppId { get; set; }
        bool IsOnline { get; set; }
        bool IsBackgroundSyncStarted { get; set; }

        DateTime? LastSyncDateUtc { get; set; }

        bool IsMainMenuSynced { get; set; }

        string Version { get; set; }
        Dictionary<string, object> ViewBag { get; set; }
        WorkOrder CurrentWorkOrder { get; set; }
    }
}
