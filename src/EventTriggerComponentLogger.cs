/*
 * Logs the hierarchy path of every clicked object by hooking a static click event at load. It
 * unhooks that handler when the application quits.
 */
using UITools;
using UnityEngine;
using Utilities.Extensions;

public class EventTriggerComponentLogger
{
    [RuntimeInitializeOnLoadMethod]
    private static void Init()
    {
        EventTriggerComponent.OnPointerClickActionStatic += PrintClickedGameObjectName;
        Application.quitting += Unassign;
    }
    static void PrintClickedGameObjectName(UnityEngine.EventSystems.PointerEventData obj)
    {
        // Any exception, such as when the press raycast hit no object, is swallowed so that
        // logging cannot break click handling.
        try
        {
            var tr = obj.pointerPressRaycast.gameObject.transform;
            Debug.Log("Player Action - Clicked: " + tr.GetPath());
        }
        catch
        {

        }
    }
    static void Unassign()
    {
        EventTriggerComponent.OnPointerClickActionStatic -= PrintClickedGameObjectName;
    }
}
