/*
 * Contract for places that characters can enter and leave. It exposes entrance positions, the
 * closest entrance to a point, a driveway end, a settable fight flag and fight timer, a stockroom
 * check and a read-only list of the characters inside.
 */
using System.Collections.Generic;
using Gameplay.Units.Virtual;
using UnityEngine;

namespace Gameplay.Core.EnterableSystem
{
    public interface IEnterable
    {
        public Vector3[] GetEntrances();
        public Vector3 GetClosestEntrance(Vector3 pos);
        public Vector3 GetDrivewayEndPosition();
        public bool IsFightInside { get; set; }
        public float FightTime { get; set; }
        public void Enter( ICharacter character);
        public void Exit( ICharacter character);
        public bool IsStockroom();
        public IReadOnlyList<ICharacter> CharactersInside { get; }
    }
}
