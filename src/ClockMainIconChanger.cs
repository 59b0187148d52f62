/*
 * Animates the clock's season picture and its scrolling cloud layer. A season change fades overlay
 * images in over the current ones, then copies the new sprite and texture into the base images and
 * hides the overlays. Each frame the clouds scroll sideways by shifting uvRect.x. At night the
 * images are tinted toward the configured night color from sunset to midnight, and back again from
 * midnight to sunrise. The overlay fade, the tint and the cloud opacity share fields, so a tint
 * applied mid-fade keeps the fade's current alpha.
 */
using System.Collections;
using Controllers.Time;
using Controllers.Weather;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ClockMainIconChanger : MonoBehaviour
{
    [SerializeField] 
    private Image seasonImage;
    
    [SerializeField] 
    private RawImage cloudsImage;

    [SerializeField] 
    private Image seasonChangeImage;
    
    [SerializeField] 
    private RawImage changeCloudsImage;

    [SerializeField] 
    private SeasonDaytimeSpritesData seasonDaytimeSpritesData;

    [SerializeField] 
    private UIClockConfig clockConfig;

    private const float colorTweenTime = 0.1f;
    
    /// <summary>
    /// Day tint taken from the season image at Start. The night tint blends away from it and back
    /// to it.
    /// </summary>
    private Color _defaultColor;

    private TimeOfDayType _currentTimeOfDay;
    
    private bool _animateClouds;
    private bool _seasonChanging;
    /// <summary>
    /// Current alpha of the fading clouds overlay. It is copied on each tween update so that
    /// tinting during a season change does not reset the fade.
    /// </summary>
    private float _changeAlphaValue;
    private float _windSpeed;
    /// <summary>
    /// Cloud alpha as a 0 to 1 fraction; it stays zero until SetCloudsOpacity is called.
    /// </summary>
    private float _cloudsOpacity;

    private void Start()
    {
        _defaultColor = seasonImage.color;
        
        DisableChangeImages();
        StartCloudsAnimation();
    }

    private void Update()
    {
        if (_animateClouds)
        {
            AnimateClouds();
        }
    }

    public void SetCurrentSeasonImages(Season currentSeason)
    {
        // Unity cannot start a coroutine on an inactive object, so the change is skipped and the
        // old season stays on screen.
        if (!isActiveAndEnabled)
        {
            return;
        }

        StartCoroutine(ImageChangeCoroutine(currentSeason));
    }
    
    private IEnumerator ImageChangeCoroutine(Season currentSeason)
    {
        _seasonChanging = true;
        Sprite newSeasonSprite = seasonDaytimeSpritesData.GetDaySprite(currentSeason);
        Sprite newSeasonCloudsSprite = seasonDaytimeSpritesData.GetCloudsSprite(currentSeason);

        EnableChangeImages(newSeasonSprite, newSeasonCloudsSprite);

        // The season overlay fades to full alpha while the clouds overlay only reaches the cloud
        // opacity, both over the same duration.
        seasonChangeImage.DOFade(1f, clockConfig.SeasonImageChangeDuration);
        var tweener = changeCloudsImage.DOFade(_cloudsOpacity, clockConfig.SeasonImageChangeDuration);
        tweener.onUpdate = OnChangeCloudsImageUpdate;
        yield return tweener.WaitForCompletion();
        tweener.onUpdate = null;

        seasonImage.sprite = newSeasonSprite;
        
        cloudsImage.texture = newSeasonCloudsSprite.texture;
        // The base clouds take the overlay's final tint and alpha, so hiding the overlay causes no
        // visible jump.
        cloudsImage.color = changeCloudsImage.color;
        
        _seasonChanging = false;
        DisableChangeImages();
    }

    private void OnChangeCloudsImageUpdate()
    {
        _changeAlphaValue = changeCloudsImage.color.a;
    }

    /// <summary>
    /// Only stores the value; ChangeTimeOfDayColor reads it and tints only at night.
    /// </summary>
    public void ChangeTimeOfDay(TimeOfDayType timeOfDay)
    {
        if (_currentTimeOfDay == timeOfDay)
        {
            return;
        }

        _currentTimeOfDay = timeOfDay;
    }
    
    private void EnableChangeImages(Sprite seasonSprite, Sprite cloudsSprite)
    {
        Color color = seasonImage.color;
        // Overlays start with the base tint at zero alpha, so the fade begins invisible.
        color.a = 0f;

        seasonChangeImage.sprite = seasonSprite;
        seasonChangeImage.color = color;
        seasonChangeImage.enabled = true;
        
        changeCloudsImage.texture = cloudsSprite.texture;
        changeCloudsImage.color = color;
        changeCloudsImage.enabled = true;
    }

    private void DisableChangeImages()
    {
        seasonChangeImage.color = new Color(1f, 1f, 1f, 0f);
        seasonChangeImage.enabled = false;
        
        changeCloudsImage.color = seasonChangeImage.color;
        changeCloudsImage.enabled = false;
    }

    public void ChangeTimeOfDayColor()
    {
        if (_currentTimeOfDay != TimeOfDayType.Night) return;
        // Example with sunset at 20 and the hour at 22: InverseLerp gives 0.5, the sunset curve
        // maps that, and the clamped result blends from the day color toward the night color.
        if (TimeController.Hour >= TimeController.SunsetHour && TimeController.Hour < 24f)
        {
            float sunsetColorChangeTime = Mathf.InverseLerp(TimeController.SunsetHour, 24, TimeController.Hour);
            float sunsetColorChangeValue = clockConfig.SunsetColorChangeCurve.Evaluate(sunsetColorChangeTime);
            var newColor = Color.Lerp(_defaultColor, clockConfig.NightColor, Mathf.Clamp01(sunsetColorChangeValue));
            
            TweenTimeOfDayColor(newColor);
            return;
        }

        // Example with sunrise at 6 and the hour at 3: the time fraction is 0.5 and the blend runs
        // from the night color back to the day color. Between sunrise and sunset nothing changes.
        if (TimeController.HourInt < TimeController.SunriseHour)
        {
            float sunriseColorChangeTime = Mathf.InverseLerp(0, TimeController.SunriseHour, TimeController.Hour);
            float sunriseColorChangeValue = clockConfig.SunriseColorChangeCurve.Evaluate(sunriseColorChangeTime);
            var newColor = Color.Lerp(clockConfig.NightColor, _defaultColor, Mathf.Clamp01(sunriseColorChangeValue));

            TweenTimeOfDayColor(newColor);
        }
    }

    private void TweenTimeOfDayColor(Color color)
    {
        // Colors are set at once, and the clouds keep the tint's RGB with the cloud opacity as
        // alpha.
        seasonImage.color = color;
        
        color.a = _cloudsOpacity;
        cloudsImage.color = color;

        if (!_seasonChanging)
        {
            return;
        }
        
        color.a = _changeAlphaValue;
        seasonChangeImage.color = color;
        changeCloudsImage.color = color;
    }

    private void StartCloudsAnimation()
    {
        _animateClouds = true;
    }

    private void StopCloudsAnimation()
    {
        _animateClouds = false;
    }

    private void AnimateClouds()
    {
        // The clouds stand still while game time is stopped.
        if (TimeController.SpeedMultiplier == 0f)
        {
            return;
        }

        Rect uvRect = cloudsImage.uvRect;
        // With wind, the speed is wind times modifier over 100, so wind 20 and modifier 0.5 give
        // 0.1 UV units per second. Without wind, a fixed speed is used.
        float newSpeed = clockConfig.UseCurrentWindSpeed
            ? (_windSpeed * clockConfig.CloudsWindModifier) / 100f
            : clockConfig.CloudsSpeedModifier;
        float deltaTime = clockConfig.UseGameplayDeltaTime ? TimeController.GameplayDeltaTime : Time.deltaTime;
       
        // The offset is clamped, then wrapped to 0 once it reaches 1, so any overshoot is dropped:
        // 0.98 plus 0.05 becomes 0, not 0.03.
        uvRect.x = Mathf.Clamp01(uvRect.x + (newSpeed * deltaTime));

        if (uvRect.x == 1f)
        {
            uvRect.x = 0f;
        }

        cloudsImage.uvRect = uvRect;
        // The overlay shares the offset so that both cloud layers line up during a fade.
        changeCloudsImage.uvRect = uvRect;
    }

    public void SetWindSpeed(float speed)
    {
        _windSpeed = speed;
    }

    public void SetCloudsOpacity(float opacity)
    {
        // Opacity arrives as a percentage: 60 becomes 0.6, and both cloud images fade to it over
        // half a second.
        _cloudsOpacity = opacity / 100f;
        cloudsImage.DOFade(_cloudsOpacity, 0.5f);
        changeCloudsImage.DOFade(_cloudsOpacity, 0.5f);
    }
}
