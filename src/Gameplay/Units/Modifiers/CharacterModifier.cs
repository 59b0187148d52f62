/*
 * Abstract ScriptableObject base for effects applied to a Character through paired Activate and
 * Deactivate calls.
 */
using System;
using Gameplay.Units.Characters;
using UnityEngine;

namespace Gameplay.Units.Modifiers
{
    [Serializable]
    public abstract class CharacterModifier : ScriptableObject
    {
        public abstract void Activate(Character character);

        public abstract void Deactivate(Character character);
    }
}
