/*
 * Wraps a VideoPlayer and RawImage on the same object as a glitch overlay. The video is prepared
 * in Awake, and Play and Stop forward to the player when one exists. SetActiveState only toggles
 * whether the image renders, and playback stops whenever the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class GlitchEffect : MonoBehaviour
{
    private VideoPlayer _player;
    private RawImage _image;

    public bool IsActive => gameObject.activeSelf;
    public bool IsPlaying => _player.isPlaying;
    /// <summary>
    /// Fetched lazily and cached, so the image can be read even before Awake.
    /// </summary>
    public RawImage Image
    {
        get
        {
            if (_image == null)
            {
                _image = GetComponent<RawImage>();
            }
            return _image;
        }
    }

    private void Awake()
    {
        _player = GetComponent<VideoPlayer>();
        if (_player)
        {
            _player.Prepare();
        }
    }
    
    public void SetActiveState(bool activeState)
    {
        Image.enabled = activeState;
    }

    public void Play()
    {
        if (_player)
        {
            _player.Play();
        }
    }

    public void Stop()
    {
        if (_player)
        {
            _player.Stop();
        }
    }

    private void OnDisable()
    {
        if (_player && _player.isPlaying)
        {
            Stop();
        }
    }
}
