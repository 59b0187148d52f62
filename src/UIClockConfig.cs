/*
 * Defines a clock UI config asset: a night color, sunset and sunrise color curves, an image change
 * duration, two cloud modifiers limited to 0–1 in the Inspector, and two boolean switches, all
 * exposed as read-only properties.
 */
using UITools;
using UnityEngine;

[CreateAssetMenu(menuName = "ScriptableObject/UI/UIClockConfig", fileName = "UIClockConfig")]
public class UIClockConfig : ScriptableObject
{
    [SerializeField]
    private Color nightColor;

    [SerializeField]
    private AnimationCurve sunsetColorChangeCurve;

    [SerializeField]
    private AnimationCurve sunriseColorChangeCurve;

    /// <summary>
    /// Serialized as imageChangeDuration but exposed as SeasonImageChangeDuration, with a default
    /// of 2.
    /// </summary>
    [SerializeField]
    private float imageChangeDuration = 2f;

    /// <summary>
    /// Defaults to 1, the top of its range, while the speed modifier below defaults to 0.1.
    /// </summary>
    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float cloudsWindModifier = 1f;

    [SerializeField]
    [Range(0.0f, 1.0f)]
    private float cloudsSpeedModifier = 0.1f;

    [SerializeField]
    private bool useGameplayDeltaTime;

    [SerializeField]
    private bool useCurrentWindSpeed;

    public AnimationCurve SunsetColorChangeCurve => sunsetColorChangeCurve;

    public AnimationCurve SunriseColorChangeCurve => sunriseColorChangeCurve;

    public Color NightColor => nightColor;

    public float SeasonImageChangeDuration => imageChangeDuration;

    public float CloudsSpeedModifier => cloudsSpeedModifier;

    public float CloudsWindModifier => cloudsWindModifier;

    public bool UseGameplayDeltaTime => useGameplayDeltaTime;

    public bool UseCurrentWindSpeed => useCurrentWindSpeed;
}
