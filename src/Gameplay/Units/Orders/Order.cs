/*
 * Base class for unit orders that OrdersQueue steps through. StartOrder runs once when the order
 * becomes current and may return another order to run first. GetState is then polled each step,
 * and Execute runs while the state is Running. Any other state triggers InvokedOnEndActions,
 * followed by Cancel and Dispose. The action ids and the obsolete events let OrderDraftResolver
 * fire scripted actions when an order ends, and let the queue drop an order whose target is gone.
 */
using Serialization.Data.Orders;
using System;
using UnityEngine;

namespace Gameplay.Units.Orders
{
    public abstract class Order : IDisposable
    {
        public Group Group;
        public bool PriorityOverTargetSelector;

        public string CompleteActionId;
        public string FailedActionId;
        public string ObsoleteActionId;
        public string CanceledActionId;

        [Obsolete]
        public event Action<Order> OnCompleted;
        [Obsolete]
        public event Action<Order> OnFailed;
        [Obsolete]
        public event Action<Order> OnCanceled;
        [Obsolete]
        public event Action<Order> OnTargetObsolete;

        public abstract OrderState GetState();
        /// <summary>
        /// Returning null lets this order proceed; a non-null order runs first, and this one is put
        /// back in front of the queue to run after it.
        /// </summary>
        public abstract Order StartOrder();
        public abstract void Execute();

        public virtual void Cancel()
        {
            OnCanceled?.Invoke(this);
        }
        /// <summary>
        /// Only Completed and Failed raise an event; any other state just clears the handlers.
        /// </summary>
        public void InvokedOnEndActions(OrderState state)
        {
            switch (state)
            {
                case OrderState.Completed:
                    OnCompleted?.Invoke(this);
                    break;
                case OrderState.Failed:
                    OnFailed?.Invoke(this);
                    break;
            }

            // Completion, failure and cancel handlers are dropped after one end, so the Cancel that
            // then ends the order raises no cancel action; obsolete handlers stay until Dispose.
            OnCompleted = null;
            OnFailed = null;
            OnCanceled = null;
        }

        protected void InvokeOnTargetObsolete()
        {
            OnTargetObsolete?.Invoke(this);
        }

        public abstract Vector3 GetTargetPosition();
        public virtual void Dispose()
        {
            OnCompleted = null;
            OnFailed = null;
            OnTargetObsolete = null;
        }
        public abstract OrderSerializedData GetSerializedData();
    }
}
