/*
 * Two tree messages, both structs with readonly fields: one reports a fallen tree, the other asks
 * for regrowth and carries the earlier tree.
 */
using Gameplay.ObjectOnMap;
// ReSharper disable UnusedMember.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
namespace Gameplay.Signals
{
    public struct TreeFallenSignal
    {
        public readonly Tree Tree;

        public TreeFallenSignal(Tree tree)
        {
            Tree = tree;
        }
    }

    public struct RequestTreeRegrowSignal
    {
        public readonly Tree PreviousTree;

        public RequestTreeRegrowSignal(Tree tree)
        {
            PreviousTree = tree;
        }
    }
}
