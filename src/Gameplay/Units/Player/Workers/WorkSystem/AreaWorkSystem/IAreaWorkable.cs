/*
 * Selectable, disposable object that can take part in area work and supply its Work.
 */
using System;
using Gameplay.Units.Workers;

namespace Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem
{
    public interface IAreaWorkable : ISelectable, IDisposable
    {
        bool IsInAreaWork { get; }

        Work GetWork();

    }
}
