/*
 * Abstract hooks that a DragCaller invokes when a drag starts and when it ends or is canceled.
 */
using UnityEngine;

namespace UI.InfoPanels.NestedUIElements
{
	public abstract class DragReactor : MonoBehaviour
	{
		public abstract void ReactOnDragStart();
		public abstract void ReactOnDragEnd();
	}
}
