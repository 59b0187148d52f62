using System;
using System.Collections.Generic;

namespace BehaviourTreeCore.Nodes
{
    /// <summary>
    /// A node with children, ticked in the order they were added, from the first one on every tick.
    /// </summary>
    public abstract class CompositeNode : Node
    {
        private readonly List<Node> _children = new List<Node>();

        public IReadOnlyList<Node> Children => _children;

        public void Add(Node node)
        {
            _children.Add(node ?? throw new ArgumentNullException(nameof(node)));
        }

        public void AddCondition(Condition condition)
        {
            Add(condition);
        }

        /// <summary>
        /// With inverted on (the default) the child succeeds when the predicate is false; with it off,
        /// when the predicate is true. It fails otherwise.
        /// </summary>
        public void AddCondition(Func<bool> predicate, bool inverted = true)
        {
            Add(new PredicateCondition(predicate, inverted));
        }

        public void AddAction(Action action)
        {
            Add(action);
        }

        /// <summary>
        /// The method is called each time the child is ticked, and the child then succeeds.
        /// </summary>
        public void AddAction(System.Action method)
        {
            Add(new MethodAction(method));
        }

        public void AddSequence(SequenceNode sequence)
        {
            Add(sequence);
        }

        public void AddFallback(FallbackNode fallback)
        {
            Add(fallback);
        }

        /// <summary>
        /// Ticks the children in order and returns the first status that is not passOn, or passOn
        /// when every child returned it.
        /// </summary>
        protected BehaviourTreeStatus TickChildren(BehaviourTreeStatus passOn)
        {
            for (int i = 0; i < _children.Count; i++)
            {
                BehaviourTreeStatus status = _children[i].Tick();
                if (status != passOn)
                {
                    return status;
                }
            }

            return passOn;
        }

        private sealed class PredicateCondition : Condition
        {
            private readonly Func<bool> _predicate;
            private readonly bool _inverted;

            public PredicateCondition(Func<bool> predicate, bool inverted)
            {
                _predicate = predicate ?? throw new ArgumentNullException(nameof(predicate));
                _inverted = inverted;
            }

            protected override bool Met()
            {
                return _predicate() != _inverted;
            }
        }

        private sealed class MethodAction : Action
        {
            private readonly System.Action _method;

            public MethodAction(System.Action method)
            {
                _method = method ?? throw new ArgumentNullException(nameof(method));
            }

            protected override BehaviourTreeStatus OnTick()
            {
                _method();
                return BehaviourTreeStatus.Success;
            }
        }
    }
}
