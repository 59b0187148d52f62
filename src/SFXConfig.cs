/*
 * Config asset of visual effect settings: fog-of-war behaviour, fog start time, sprite-to-collider
 * ratio, and switches for god rays, rainy clouds and birds.
 */
using Gameplay.FogOfWar;
using JutsuGamesConfig.Runtime;
using UnityEngine;

[CreateAssetMenu(menuName = "Configs/Gameplay/SFXConfig", fileName = nameof(SFXConfig), order = 0)]
public class SFXConfig : Config
{
    public FogOfWarBehavior FogOfWarBehavior;
    public bool showGodRays;
    public bool showRainyClouds;
    public bool showBirds;
    public float fogInitializeTime = 2;
    public float fowSprite2ColliderRatio = 2.1f;
}
