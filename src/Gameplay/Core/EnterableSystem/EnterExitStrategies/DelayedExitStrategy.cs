/*
 * Lets non-worker characters exit at once and spaces out worker exits. Workers go into a queue
 * that holds each character once, and one coroutine on the invoker drains it, letting one
 * character out per elapsed interval.
 */
using System.Collections;
using System.Collections.Generic;
using Controllers.Time;
using Gameplay.Units.Virtual;
using UnityEngine;

namespace Gameplay.Core.EnterableSystem.EnterExitStrategies
{
	/// <summary>
	/// Strategy with delayed exit from enterable.
	/// </summary>
	public class DelayedExitStrategy : EnterExitStrategy
	{
		private readonly MonoBehaviour _invoker;

		private float _exitInterval = 0.1f;
		private float _currentExitInterval;
		private const float WorkerExitInterval = 0.4f;
		private const float WorkerExitIntervalVariance = 0.2f;
		private Coroutine _exitingCoroutine;

		private readonly HashSet<ICharacter> _exitQueueCharacters = new();
		private readonly Queue<ICharacter> _exitQueue = new();

		public DelayedExitStrategy(IEnterable enterable, MonoBehaviour invoker) : base(enterable)
		{
			_invoker = invoker;
		}

		public override void Exit(ICharacter character)
		{
			if (!character.IsWorker)
			{
				base.Exit(character);
				return;
			}

			// The set rejects a character already waiting, so repeated Exit calls queue it once; a
			// coroutine is started only if none is running.
			if (_exitQueueCharacters.Add(character)) _exitQueue.Enqueue(character);

			if (_exitingCoroutine == null && _exitQueue.Count > 0)
			{
				_exitingCoroutine = _invoker.StartCoroutine(ExitQueueCoroutine());
			}
		}

		private IEnumerator ExitQueueCoroutine()
		{
			while (_exitQueue.Count != 0)
			{
				// The countdown starts at zero and persists between runs, so the first queued
				// worker leaves on the first frame; after a worker the wait is 0.4 ± 0.2, i.e. 0.2
				// to 0.6 gameplay seconds.
				if ((_currentExitInterval -= TimeController.GameplayDeltaTime) > 0)
				{
					yield return null;
					continue;
				}

				var character = _exitQueue.Dequeue();
				_exitQueueCharacters.Remove(character);

				_currentExitInterval = _exitInterval;
				// A null entry is dropped, and the wait still resets to the default 0.1.
				if (character != null)
				{
					if (character.IsWorker)
						_currentExitInterval = WorkerExitInterval +
						                       Random.Range(-WorkerExitIntervalVariance, WorkerExitIntervalVariance);

					base.Exit(character);
				}
			}

			_exitingCoroutine = null;
		}
	}
}
