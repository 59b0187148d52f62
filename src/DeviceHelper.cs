/*
 * Reports whether Unity classifies the running device as handheld.
 */
using UnityEngine;

public static class DeviceHelper
{
    public static bool IsHandheldDevice => SystemInfo.deviceType == DeviceType.Handheld;
}
