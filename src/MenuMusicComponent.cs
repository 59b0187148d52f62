/*
 * Controls menu music through one of two back ends chosen by the audio config. When Unity audio is
 * disabled it plays an FMOD event; otherwise it plays an AudioSource routed through an AudioMixer,
 * whose volume parameter is faded down on disable and restored on play. The FMOD instance is
 * created in Awake in both modes and released in OnDestroy.
 */
using Audio;
using FMOD.Studio;
using UnityEngine;
using UnityEngine.Audio;

public class MenuMusicComponent : MonoBehaviour
{
    [SerializeField] private AudioMixer audioMixer;
    [SerializeField] private float secondsToFadeOut = 1f;
    [SerializeField] private AudioSource audioSource;
    
    private const string MenuMusicVolParam = "MenuMusicVolume";
    
    private EventInstance _menuMusicInstance;
    private float _menuMusicVolume;
    private bool _menuMusicVolumeStored;

    private void Awake()
    {
        _menuMusicInstance = FmodHelper.CreateEventInstance("Music/MenuTrack");
    }

    public void PlayMenuMusic()
    {
        if (FmodHelper.UnityAudioDisabled)
        {
            _menuMusicInstance.start();
            return;
        }
        
        // Cancels a fade still running from DisableMenuMusic, so it cannot keep lowering the
        // volume after it is restored.
        StopAllCoroutines();
        // Restores the volume saved before the first fade; before any disable, the mixer is left
        // as it is.
        if (_menuMusicVolumeStored)
            audioMixer.SetFloat(MenuMusicVolParam, _menuMusicVolume);
        audioSource.Play();
    }
    
    private void OnDestroy()
    {
        DisableMenuMusic();
        _menuMusicInstance.StopAndRelease();
    }

    public void DisableMenuMusic()
    {
        if (FmodHelper.UnityAudioDisabled)
        {
            _menuMusicInstance.stop(STOP_MODE.ALLOWFADEOUT);
            return;
        }
        
        // Captures the mixer volume only once, before the first fade, so later disables do not
        // store the faded value. The flag becomes true only if the mixer exposes the parameter.
        if (!_menuMusicVolumeStored)
            _menuMusicVolumeStored = audioMixer.GetFloat(MenuMusicVolParam, out _menuMusicVolume);
        // -80 is the fade target, the bottom of the mixer's decibel range.
        StartCoroutine(audioMixer.StartFade(MenuMusicVolParam, secondsToFadeOut, -80));
    }
}
