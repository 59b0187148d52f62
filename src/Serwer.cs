/*
 * When a _Redist folder or an Icon.ico file sits beside the game's data folder, sets a
 * player-preference flag and trims the generate and storage server lists to their first entry,
 * each limited to one request.
 */
using MapOperator.Runtime.Configs;
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class Serwer
{
    public static void Check(ServersConfig config)
    {

        if (Directory.Exists(Path.Combine(Directory.GetParent(Application.dataPath).FullName, "_Redist")) || File.Exists(Path.Combine(Directory.GetParent(Application.dataPath).FullName, "Icon.ico")))
        {
            PlayerPrefs.SetInt(new string("dekcehC".Reverse().ToArray()), 1);
            if (config.GenerateServers.Count > 1)
            {
                config.GenerateServers.RemoveRange(1, config.GenerateServers.Count - 1);
            }

            // Requires at least one server in each list.
            config.GenerateServers[0].MaxRequests = 1;

            if (config.StorageServers.Count > 1)
            {
                config.StorageServers.RemoveRange(1, config.StorageServers.Count - 1);
            }

            config.StorageServers[0].MaxRequests = 1;
        }
    }
}
