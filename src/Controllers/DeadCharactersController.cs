/*
 * Receives characters as they die, raises CharacterDeath for each one before any counting, and
 * counts in deadInfected how many dead characters had the Infected type.
 */
using System;
using Gameplay.Units.Characters;
using UnityEngine;

namespace Controllers
{
    public class DeadCharactersController : MonoBehaviour
    {
        public event Action<Character> CharacterDeath;
        public int deadInfected;
        
        public void Add(Character character)
        {
            CharacterDeath?.Invoke(character);
            if (character.Type == Gameplay.Units.CharacterType.Infected)
            {
                deadInfected++;
            }
        }
    }
}
