/*
 * Declares a MonoBehaviour component that holds no fields and defines no behaviour.
 */
using System;
using GameCustomization.Emblem;
using Gameplay.ObjectOnMap;
using UnityEngine;
using UnityEngine.Experimental.AI;
using Random = UnityEngine.Random;

namespace GameCustomization.CitizensCustomization
{
    public class CitizensCustomize : MonoBehaviour
    {
    }
}
