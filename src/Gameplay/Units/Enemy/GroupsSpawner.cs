/*
 * Holds only an injected GroupBuilder and has no behaviour of its own.
 */
using Zenject;

namespace Gameplay.Units.Enemy
{
    public class GroupsSpawner
    {
        [Inject]
        private readonly GroupBuilder _builder;
    }
}
