using System;
using EmblemCustomMenu;
using GameCustomization.Emblem;
using Gameplay.ObjectOnMap;
using Gameplay.PlayerSpace;
using LandetecGames.Common.TimeControl;
using Services.Data.Context;
using UnityEngine;
using UnityEngine.Experimental.AI;
using Random = UnityEngine.Random;

namespace GameCustomization.CitizensCustomization
{
    /// <summary>
    /// An empty component with no fields or methods.
    /// </summary>
    public class CitizensCustomize : MonoBehaviour
    {
    }
}
