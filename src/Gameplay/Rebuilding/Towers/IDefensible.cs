/*
 * Structure that characters can defend. It exposes its resources container, its defence module,
 * the characters inside and its transform, counts the maximum defence workers from its draft, and
 * holds a DefenseWork that can be assigned. Through IGroupEnemy it also reports whether it is
 * attacking a given group.
 */
using System.Collections.Generic;
using Gameplay.GameResources;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Virtual;
using Gameplay.Units.Workers.WorkSystem.Works;
using UnityEngine;

namespace Gameplay.Rebuilding.Towers
{
    public interface IDefensible: IGroupEnemy
    {
        ResourcesContainer ResContainer { get; }
        StructureDefenceModule DefenceModule { get; }
        IReadOnlyList<ICharacter> CharactersInside { get; }
        int CountMaxDefenceWorkersFromDraft();
        DefenseWork DefenseWork { get; }
        Transform DefensibleTransform { get; }
        void SetDefenseWork(DefenseWork defenseWork);
    }
}
