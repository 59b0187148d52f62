using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Steamworks;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace MapEditor
{
	public class MapEditorController : IDisposable
	{
		/// <summary>
		/// Double-checked locking: the outer test skips the lock once the instance exists, and the
		/// inner one stops two threads from both creating it.
		/// </summary>
		public static MapEditorController Instance
		{
			get
			{
				if (_instance == null)
                {
					lock (padlock)
					{
						if (_instance == null)
						{
							_instance = new MapEditorController();
						}
					}
				}

				return _instance;
			}
		}
		
		private readonly AppId_t _appId = new AppId_t(_appIdNumber);
		private const uint _appIdNumber = 2202100;

		private Process _mapEditorProcess;
		private ProcessStartInfo _processStartInfo;
		
		private static MapEditorController _instance = null;
		private static readonly object padlock = new object();
		
		public void Open(string arguments = "")
		{
			if (CheckMapEditorIsInstalled() == false)
            {
				OpenByUrl();
				return;
            }

			if (CheckIfExeExists(out string appPath) == false)
				return;
			
			// CheckIfExeExists can report success with an empty path when no found .exe path
			// contains "MapEditor", so this check stops that case.
			if (string.IsNullOrEmpty(appPath))
				return;

			if (appPath.IsProcessOpen())
				return;

			if (_mapEditorProcess.IsRunning())
				return;
			
			// Runs on a worker thread because StartMapEditorProcess blocks in WaitForExit until
			// the editor closes.
			Task.Run(()=> { StartMapEditorProcess(appPath, arguments); });
		}

		private bool CheckMapEditorIsInstalled()
        {
			return SteamApps.BIsAppInstalled(_appId);
		}

		public void ShowInAppOverlay()
		{
			SteamFriends.ActivateGameOverlayToWebPage($"https://store.steampowered.com/app/{_appIdNumber}", EActivateGameOverlayToWebPageMode.k_EActivateGameOverlayToWebPageMode_Default);
		}

		public void OpenByUrl()
        {
			Application.OpenURL($"steam://rungameid/{_appIdNumber}");
		}

		private void StartMapEditorProcess(string appPath, string arguments)
		{
			try
			{
				// Created once and reused, so later launches change only Arguments and keep the
				// first path.
				if (_processStartInfo == null)
				{
					_processStartInfo = new ProcessStartInfo(appPath);
				}
				
                _processStartInfo.Arguments = arguments;
                _mapEditorProcess = Process.Start(_processStartInfo);
                // Without EnableRaisingEvents the Exited handler would not fire, and Dispose would
                // never clear the process.
                _mapEditorProcess.EnableRaisingEvents = true;
                _mapEditorProcess.Exited += OnProcessExited;
                _mapEditorProcess.WaitForExit();
			}
			catch (Exception e)
			{
				Debug.LogWarning($"StartMapEditorProcess exception: {e.Message}");
			}
		}

		private void OnProcessExited(object sender, EventArgs e) => Dispose();

		public void Dispose()
		{
			if (_mapEditorProcess == null)
				return;
			
			_mapEditorProcess.Exited -= OnProcessExited;
			_mapEditorProcess.Dispose();
			_mapEditorProcess.Close();
			_mapEditorProcess = null;
		}

		private bool CheckIfExeExists(out string appExePath)
		{
			appExePath = string.Empty;
			SteamApps.GetAppInstallDir(_appId, out String installDir, 260);
			if (string.IsNullOrEmpty(installDir))
			{
				Debug.LogWarning($"StartAppProcess not found insall dir for {_appId} app!");
				return false;
			}

			var array = Directory.GetFiles(installDir, "*.exe", SearchOption.AllDirectories);
			if (array == null || array.Length == 0)
			{
				Debug.LogWarning($"StartAppProcess found insall dir for {_appId} app, but not found exe file!");
				return false;
			}

			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].Contains("MapEditor"))
				{
					appExePath = array[i];
					break;
				}
			}

			return true;
		}
	}
}
