/*
 * Drives Core.States.StateMachine with two logging states to check transitions, the return to a
 * previous state, and lookup by type. Idle appends its Type with start, run or end to a shared
 * list, and Hiding reuses that logging under another Type, so the list records the exact order of
 * hooks.
 */
using System;
using System.Collections.Generic;
using Core.States;
using Xunit;

namespace Game.Tests
{
    public class StateMachineTests
    {
        private class Idle : State
        {
            public readonly List<string> Log;

            public Idle(List<string> log)
            {
                Log = log;
            }

            public override StateType Type => StateType.Idle;

            public override void OnStart()
            {
                Log.Add(Type + " start");
            }

            public override void Execute()
            {
                Log.Add(Type + " run");
            }

            public override void OnEnd()
            {
                Log.Add(Type + " end");
            }
        }

        private class Hiding : Idle
        {
            public Hiding(List<string> log) : base(log)
            {
            }

            public override StateType Type => StateType.Hiding;
        }

        [Fact]
        public void GroupHidesAndReturnsToItsPreviousState()
        {
            var log = new List<string>();
            // The expected log starts with "Idle end" and has no "Idle start" before it, so
            // building the machine with Idle does not call OnStart.
            var machine = new StateMachine(new Idle(log));
            int changes = 0;
            machine.OnStateChange += () => changes++;
            var hiding = new Hiding(log);
            machine.AddState(hiding);
            // A second Hiding is added with its own list; GetState still returns the first one, so
            // a repeated type does not replace the earlier state.
            machine.AddState(new Hiding(new List<string>()));

            machine.SetState<Hiding>();
            // Setting the current state again by Type logs no second start and raises no change,
            // which keeps the count at 2.
            machine.SetState(typeof(Hiding));
            machine.CustomUpdate();
            Assert.True(machine.InState(StateType.Hiding));
            Assert.Same(hiding, machine.GetState<Hiding>());

            machine.SetPreviousState();
            Assert.True(machine.InState(StateType.Idle));
            // Log order: Idle ends, Hiding starts, Hiding runs once on CustomUpdate, Hiding ends,
            // and Idle starts again on SetPreviousState.
            Assert.Equal(new[] { "Idle end", "Hiding start", "Hiding run", "Hiding end", "Idle start" }, log);
            Assert.Equal(2, changes);
            // State itself was never added, so asking for it throws.
            Assert.Throws<InvalidOperationException>(() => machine.SetState<State>());
        }
    }
}
