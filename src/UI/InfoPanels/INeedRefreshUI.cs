/*
 * Declares one event whose Action subscribers each receive a GameObject argument.
 */
using System;
using UnityEngine;

namespace UI.InfoPanels
{
	public interface INeedRefreshUI
	{
		event Action<GameObject> refreshUI;
	}
}
