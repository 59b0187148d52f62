/*
 * Source of map notifications. It shows a notification of a given type about a resource, and
 * exposes its position, its current work, its living citizens and whether it is a stockroom.
 */
using System.Collections.Generic;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using UnityEngine;

namespace Gameplay.Notifications
{
    public interface INotificationSource
    {
        void ShowNotification(NotificationType notificationType, ResourceID resourceID);
        Vector3 GetPosition();
        WorkBase CurrentWork { get; }
        IReadOnlyList<Character> LivingCitizens { get; }
        bool IsStockroom();
    }
}
