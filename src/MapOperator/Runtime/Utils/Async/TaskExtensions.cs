using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine;

namespace MapOperator.Runtime.Utils.Async
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Logs the exception of a task that nobody awaits; cancellations are ignored.
        /// </summary>
        public static async Task WrapErrors(this Task task)
        {
            try
            {
                await task;
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        /// <summary>
        /// A coroutine step that waits for the task and rethrows its exception.
        /// </summary>
        public static IEnumerator AsIEnumerator(this Task task)
        {
            while (!task.IsCompleted)
            {
                yield return null;
            }

            if (task.IsFaulted && task.Exception != null)
            {
                throw task.Exception.InnerException ?? task.Exception;
            }
        }
    }
}
