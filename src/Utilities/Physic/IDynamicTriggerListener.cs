/*
 * Callbacks that receive the other Collider when a dynamic trigger is entered or exited.
 */
using UnityEngine;

namespace Utilities.Physic
{
	public interface IDynamicTriggerListener
	{
		void OnDynamicTriggerEnter(Collider other);
		void OnDynamicTriggerExit(Collider other);
	}
}
