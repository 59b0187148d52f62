using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using Gameplay.Units;
using Gameplay.Units.AI.Tasks.AttackBehavior;
using Gameplay.Units.AI.Tasks.OrdersBehavior;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    [Collection("Engine")]
    public class BehaviorTreeTests
    {
        private static readonly HashSet<string> Met = new HashSet<string>();
        private static readonly Dictionary<string, TaskStatus> Results = new Dictionary<string, TaskStatus>();
        private static readonly List<string> Log = new List<string>();

        private class When : Conditional
        {
            public string Name;

            public override TaskStatus OnUpdate() => Met.Contains(Name) ? TaskStatus.Success : TaskStatus.Failure;
        }

        private class Act : Action
        {
            public string Name;

            public override void OnStart() => Log.Add("start " + Name);

            public override TaskStatus OnUpdate() => Results[Name];

            public override void OnEnd() => Log.Add("end " + Name);
        }

        private static List<string> Frame()
        {
            Log.Clear();
            PlayerLoopRunner.RunFrame(0.05f);
            return new List<string>(Log);
        }

        [Fact]
        public void ABranchRunsUntilItsConditionsChangeAndAHigherOneTakesOver()
        {
            var orders = ScriptableObject.CreateInstance<ExternalBehavior>();
            orders.RootTask = new Sequence { abortType = AbortType.LowerPriority, Children = { new When { Name = "order" }, new Act { Name = "order" } } };
            var tree = ScriptableObject.CreateInstance<ExternalBehavior>();
            tree.RootTask = new Selector
            {
                Children =
                {
                    new BehaviorTreeReference { externalBehaviors = new[] { orders } },
                    new Sequence { abortType = AbortType.LowerPriority, Children = { new When { Name = "day" }, new Act { Name = "hide" } } },
                    new Sequence { abortType = AbortType.Self, Children = { new When { Name = "target" }, new Act { Name = "attack" } } },
                },
            };
            var group = new GameObject("group");
            try
            {
                var behavior = group.AddComponent<BehaviorTree>();
                behavior.ExternalBehavior = tree;
                behavior.EnableBehavior();
                Met.Clear();
                Met.Add("target");
                Results["hide"] = TaskStatus.Running;
                Results["attack"] = TaskStatus.Running;

                Assert.Equal(new[] { "start attack" }, Frame());
                Assert.Empty(Frame());

                // A referenced tree's branch takes over as one of the selector's own.
                Met.Add("order");
                Results["order"] = TaskStatus.Running;
                Assert.Equal(new[] { "end attack", "start order" }, Frame());
                Results["order"] = TaskStatus.Success;
                Met.Remove("order");
                Assert.Equal(new[] { "end order" }, Frame());
                Assert.Equal(new[] { "start attack" }, Frame());

                Met.Add("day");
                Assert.Equal(new[] { "end attack", "start hide" }, Frame());

                // A branch that fails while its conditions hold lets the lower one run, and does not take over again.
                Results["hide"] = TaskStatus.Failure;
                Assert.Equal(new[] { "end hide", "start attack" }, Frame());
                Assert.Empty(Frame());

                // A sequence that aborts itself ends its running task once its condition fails, and runs nothing after it.
                Met.Remove("target");
                Assert.Equal(new[] { "end attack" }, Frame());
                Met.Remove("day");
                Assert.Empty(Frame());

                Met.Add("day");
                Results["hide"] = TaskStatus.Running;
                Assert.Equal(new[] { "start hide" }, Frame());
                Log.Clear();
                behavior.DisableBehavior();
                Assert.Equal(new[] { "end hide" }, Log);
                Assert.Empty(Frame());
            }
            finally
            {
                Object.DestroyImmediate(group);
            }
        }

        [Fact]
        public void EachGroupRunsItsOwnCopyOfTheDataTreeWithItsGroupBound()
        {
            var draft = ScriptableObject.CreateInstance<GroupDraft>();
            Host.DataReader.Populate("{ \"HostileBehavior\": \"ExternalBehavior/HostileBehavior\" }", draft);
            var first = new GameObject("first").AddComponent<BehaviorTree>();
            var second = new GameObject("second").AddComponent<BehaviorTree>();
            try
            {
                foreach (BehaviorTree behavior in new[] { first, second })
                {
                    behavior.ExternalBehavior = draft.HostileBehavior;
                    behavior.EnableBehavior();
                    // The group is handed to the tree after it started, as Group.RefreshAiBehavior does.
                    behavior.SetVariable("Group", new SharedBehaviour { Value = behavior });
                }

                AttackTarget attack = first.FindTasks<AttackTarget>()[0];
                Assert.Same(first, attack.GroupBehaviour.Value);
                Assert.Same(second, second.FindTasks<AttackTarget>()[0].GroupBehaviour.Value);
                Assert.Same(first, first.FindTasks<HasTarget>()[0].GroupBehaviour.Value);
                Assert.Null(draft.HostileBehavior.FindTasks<AttackTarget>()[0].GroupBehaviour.Value);

                // The orders tree it references is its own too, and is what the reference hands out for injection.
                ExternalBehavior orders = first.FindTasks<BehaviorTreeReference>()[0].GetExternalBehaviors()[0];
                Assert.Empty(first.FindTasks<ExecuteOrders>());
                Assert.Same(first, orders.FindTasks<ExecuteOrders>()[0].GroupBehavior.Value);
                Assert.NotSame(orders, second.FindTasks<BehaviorTreeReference>()[0].GetExternalBehaviors()[0]);
            }
            finally
            {
                Object.DestroyImmediate(first.gameObject);
                Object.DestroyImmediate(second.gameObject);
                Object.DestroyImmediate(draft);
            }
        }
    }
}
