// Stand-in for Zenject's GameObjectContext: a sub-context for one GameObject subtree, run when its parent container injects it.
namespace Zenject
{
    public class GameObjectContext : Context
    {
    }
}
