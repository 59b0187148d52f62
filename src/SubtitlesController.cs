/*
 * Shows timed subtitles over a playing video. InitSubtitles builds a list of subtitles from all
 * translation keys that start with the video's prefix, taking start and end times from each key
 * and the text from its translation. The coroutine clears the text, waits until the player is
 * playing and sorts the canvas on top. It then polls the video time each frame, shows the matching
 * subtitle, and runs the fade helper again when playback stops.
 */
using Language;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;
using TMPro;
using Utilities.Extensions;


public class SubtitlesController : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup subtitlesCanvasGroup;
    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private TextMeshProUGUI textMeshProUGUI;
    
    private string[] _allTranslationKeys = Array.Empty<string>();
    private readonly List<Subtitle> _videoSubtitles = new List<Subtitle>();
    private Subtitle _activeSubtitle;

    public void RunSubtitlesToVideoPlayer(string videoId, VideoPlayer videoPlayer)
    {
        // The prefix is uppercased and gets a trailing underscore, so "intro" matches keys
        // starting with "INTRO_".
        InitSubtitles(videoId.ToUpper() + "_");
        StartCoroutine(ShowSubtitlesToVideo(videoPlayer));
    }

    private void InitSubtitles(string videoId)
    {
        // All keys are fetched once and cached; later calls reuse them.
        if (_allTranslationKeys.Length == 0)
        {
            _allTranslationKeys = LEManager.GetAllKeys();
        }
        
        if (_videoSubtitles.Count > 0)
        {
            _videoSubtitles.Clear();
        }

        int allKeysCount = _allTranslationKeys.Length;
        for (int i = 0; i < allKeysCount; i++)
        {
            var key = _allTranslationKeys[i];
            if (key.StartsWith(videoId))
            {
                // The rest of the key is split on commas and underscores and only the first two
                // parts are used. Example: "INTRO_00:00:01,00:00:04" gives "00:00:01" and
                // "00:00:04", so 1 s to 4 s. A part that TimeSpan.Parse cannot read throws.
                var times = key.Remove(0, videoId.Length).Split(',', '_');
                var startTime = TimeSpan.Parse(times[0]).TotalSeconds;
                var endTime = TimeSpan.Parse(times[1]).TotalSeconds;

                _videoSubtitles.Add(new Subtitle(startTime, endTime, LEManager.Get(key, false)));
            }
        }
    }

    private IEnumerator ShowSubtitlesToVideo(VideoPlayer videoPlayer)
    {
        SetSubtitleText(string.Empty);
        yield return subtitlesCanvasGroup.LerpAlpha(1, 0);

        // wait to ready before showing
        while (!videoPlayer.isPlaying)
        {
            yield return null;
        }

        canvas.SortOnTop();
        // The count is taken once, which works because the list is not changed during playback.
        int subtitlesCount = _videoSubtitles.Count;

        while (videoPlayer.isPlaying)
        {
            var subtitleInTime = GetSubtitleInTime(videoPlayer.time, subtitlesCount);
            // A gap between subtitles returns null and leaves the previous text shown; the text
            // changes only when a different subtitle comes into range.
            if (subtitleInTime != null && _activeSubtitle != subtitleInTime)
            {
                SetAndShowActiveSubtitle(subtitleInTime);
            }
            
            yield return null;
        }

        yield return subtitlesCanvasGroup.LerpAlpha(0, 1);
    }

    private void SetAndShowActiveSubtitle(Subtitle subtitleInTime)
    {
        _activeSubtitle = subtitleInTime;
        SetSubtitleText(subtitleInTime.Text);

    }

    private void SetSubtitleText(string text)
    {
        textMeshProUGUI.text = text;
    }

    /// <summary>
    /// Both ends are inclusive and the first match in list order wins, so where one subtitle ends
    /// at 4 s and the next starts at 4 s, the earlier one is shown at exactly 4 s.
    /// </summary>
    private Subtitle GetSubtitleInTime(double videoTime, int subtitlesCount)
    {
        for (int i = 0; i < subtitlesCount; i++)
        {
            var subtitle = _videoSubtitles[i];
            if (videoTime >= subtitle.StartTime && videoTime <= subtitle.EndTime)
            {
                return subtitle;
            }
        }

        return null;
    }
}
/// <summary>
/// Immutable subtitle entry whose times are in seconds of video time.
/// </summary>
internal class Subtitle
{
    public readonly double StartTime;
    public readonly double EndTime;
    public readonly string Text;

    public Subtitle(double startTime, double endTime, string text)
    {
        StartTime = startTime;
        EndTime = endTime;
        Text = text;
    }
}
