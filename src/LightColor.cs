/*
 * Holds a serializable hour and temperature pair, read-only after construction; the Inspector
 * limits hour to 0–24, but the constructor stores any value unclamped.
 */
using System;
using UnityEngine;

[Serializable]
public struct LightColor
{
    [SerializeField]
    [Range(0f, 24f)]
    private float hour;

    [SerializeField]
    private float temperature;

    public float Hour => hour;

    public float Temperature => temperature;

    public LightColor(float hour, float temperature)
    {
        this.hour = hour;
        this.temperature = temperature;
    }
}
