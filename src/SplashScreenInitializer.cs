/*
 * Startup flow for the splash scene. A command-line argument containing LoadTile skips the splash
 * and starts a tile load directly. Otherwise splash videos play, and when they finish an analytics
 * consent prompt is shown if required. Then the next scene loads. That is the menu once the
 * publisher-follow preference is set, and otherwise the PublisherFollow scene.
 */
using System;
using Commands;
using Controllers;
using Core;
using Data.Building;
using EventsSystem;
using Utilities.Extensions;
using JutsuGamesConfig.Runtime;
using TransmissionSystem;
using UnityEngine;
using ZenjectExtensions.Installers;


public class SplashScreenInitializer : MonoBehaviour
{
    [SerializeField] private SplashScreenPlayer splashScreenPlayer;
    [SerializeField] private FollowPublisherChecker followChecker;
    [SerializeField] private AnalyticsConsentUI analyticsConsent;
    
    [Zenject.Inject] private VideoController _videoController;

    /// <summary>
    /// Static, so the value survives scene loads. Only the command-line path sets it.
    /// </summary>
    public static bool SkipToGameplay = false;
    
    private void Awake()
    {
        if (HandleCommandLineArgs())
        {
            return;
        }
        
        splashScreenPlayer.SetVideoController(_videoController);
        splashScreenPlayer.PlaySplashScreens();
        splashScreenPlayer.Finished += CheckAnalyticsConsents;
    }

    private bool HandleCommandLineArgs()
    {
        var cmdLineArgs = Environment.GetCommandLineArgs();
        foreach (var arg in cmdLineArgs)
        {
            if (arg.Contains("LoadTile"))
            {
                // For example, LoadTile_3_7 gives x 3, y 7 and grid 15, while LoadTile_3_7_20 sets
                // the grid to 20. int.Parse throws on non-numeric parts, and an argument with
                // fewer than three parts is ignored.
                var args = arg.Split('_');
                if (args.Length >= 3)
                {
                    SkipToGameplay = true;
                    var x = int.Parse(args[1]);
                    var y = int.Parse(args[2]);
                    var gridSize = 15;
                    if (args.Length > 3)
                    {
                        gridSize = int.Parse(args[3]);
                    }
                    CoroutineRunner.StartGlobalCoroutine(MenuConsoleCommandsHandler.LoadTileCoroutine(x, y, gridSize, true));
                    return true;
                }
            }
        }

        return false;
    }

    private void CheckAnalyticsConsents()
    {
        if (AnalyticsHandler.Instance.ShowOptInRequired)
        {
            // The scene transition waits for the player's answer, which arrives through
            // ConsentResult.
            analyticsConsent.ConsentResult += OnConsentResult;
            analyticsConsent.Show();
        }
        else
        {
            RunNextScene();
        }
    }

    private void OnConsentResult(bool obj)
    {
        // The handler is removed first, so a later result cannot run the scene transition again.
        analyticsConsent.ConsentResult-= OnConsentResult;
        AnalyticsHandler.Instance.ProvideOptInConsent(obj);
        RunNextScene();
        
    }

    private void RunNextScene()
    {
        if (PlayerPrefsExtension.GetBoolAndCheckIfExists("prefs_follow_publisher_prologue", false))
        {
            ScenesManager.GoToMenu(false);
        }
        else
        {
            StartCoroutine(ScenesExtension.LoadSceneByNameAsync("PublisherFollow"));
        }
    }

    private void OnDestroy()
    {
        if (splashScreenPlayer != null)
        {
            splashScreenPlayer.Finished -= CheckAnalyticsConsents;
        }
    }
}
