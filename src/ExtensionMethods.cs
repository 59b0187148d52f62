using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using UnityEngine;

internal static class DictionaryExtensions
{
    internal static bool ContainsKey<V>(this Dictionary<string, V> dictionary, string key,
        System.StringComparison stringComparison)
    {
        // Returns true when any key matches under the given
        // comparison.
        return dictionary.Any(d => string.Equals(d.Key.ToString(), key, stringComparison));
    }

    internal static V TryToGetValue<V>(this Dictionary<string, V> dictionary, string key,
        System.StringComparison stringComparison)
    {
        // Scans all entries in order; with no match it returns default(V), so a missing key and a
        // stored default value look the same.
        return dictionary.FirstOrDefault(d => string.Equals(d.Key.ToString(), key, stringComparison)).Value;
    }

    /// <summary>
    /// Creates the list on the first value for a key; duplicate values are kept.
    /// </summary>
    public static void AddToList<TK, TV>(this Dictionary<TK, List<TV>> dictionary, TK key, TV value)
    {
        if (dictionary.ContainsKey(key))
        {
            dictionary[key].Add(value);
            return;
        }

        dictionary.Add(key, new List<TV> { value });
    }

    /// <summary>
    /// Removes only the first equal value, and an emptied list stays under its key.
    /// </summary>
    public static void RemoveFromList<TK, TV>(this Dictionary<TK, List<TV>> dictionary, TK key, TV value)
    {
        if (dictionary.ContainsKey(key))
            dictionary[key].Remove(value);
    }

    /// <summary>
    /// A missing key starts at 0, so the first call stores the value itself.
    /// </summary>
    public static void SafeAddOrIncrease<TK>(this Dictionary<TK, int> dictionary, TK key, int value)
    {
        if (!dictionary.ContainsKey(key))
            dictionary.Add(key, 0);

        dictionary[key] += value;
    }

    /// <summary>
    /// Adds every value of the other dictionary to this one, key by key.
    /// </summary>
    public static void Merge<TK>(this Dictionary<TK, int> dictionary, Dictionary<TK, int> other)
    {
        foreach (KeyValuePair<TK, int> pair in other)
        {
            dictionary.SafeAddOrIncrease(pair.Key, pair.Value);
        }
    }

    public static void SafeAddOrIncrease<TK>(this Dictionary<TK, uint> dictionary, TK key, uint value)
    {
        if (!dictionary.ContainsKey(key))
            dictionary.Add(key, 0);

        dictionary[key] += value;
    }

    public static void SafeAddOrIncrease<TK>(this Dictionary<TK, float> dictionary, TK key, float value)
    {
        if (!dictionary.ContainsKey(key))
            dictionary.Add(key, 0);

        dictionary[key] += value;
    }

    /// <summary>
    /// The key is dropped once its total reaches zero or less, so a key never holds a non-positive
    /// value.
    /// </summary>
    public static void SafeRemoveOrDecrease<TK>(this Dictionary<TK, float> dictionary, TK key, float value)
    {
        if (!dictionary.ContainsKey(key))
            return;
        dictionary[key] -= value;
        if (dictionary[key] <= 0)
            dictionary.Remove(key);
    }

    public static int Sum<TK>(this Dictionary<TK, int> dictionary)
    {
        var to = 0;
        foreach (var pair in dictionary)
        {
            to += pair.Value;
        }

        return to;
    }
}

public static class ProcessExtensions
{
    /// <summary>
    /// GetProcessById throws ArgumentException once the process has exited, which is read as not
    /// running.
    /// </summary>
    public static bool IsRunning(this Process process)
    {
        if (process == null)
            return false;

        try
        {
            Process.GetProcessById(process.Id);
        }
        catch (System.ArgumentException)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Function to check if a program is opened. If it doesn't exist it doesn't matter.
    /// Need to run with antivirus turned off or application to check the process added to exceptions.
    /// Process can require Administration Rights to get access, app please mind that.
    /// </summary>
    /// <param name="name">name of process to check, non case-sensitive. (It's file name without .exe extension)</param>
    /// <param name="fullPath">Full path containing to check process file</param>
    public static bool IsProcessOpen(string name, string fullPath)
    {
        if (string.IsNullOrEmpty(name) || string.IsNullOrEmpty(fullPath))
            return false;

        Process[] pname = Process.GetProcessesByName(name);
        if (pname.Length == 0)
            return false;

        for (var i = 0; i < pname.Length; i++)
        {
            // Reading MainModule can throw for processes this app may not access; see the summary
            // above.
            if (pname[i].MainModule.FileName.Contains(fullPath))
                return true;
        }

        return false;
    }

    /// <summary>
    /// Function to check if a program is opened. If it doesn't exist it doesn't matter.
    /// Need to run with antivirus turned off or application to check the process added to exceptions.
    /// Process can require Administration Rights to get access, app please mind that.
    /// </summary>
    /// <param name="fullPath">Full path containing to check process file</param>
    public static bool IsProcessOpen(this string fullPath)
    {
        if (string.IsNullOrEmpty(fullPath))
            return false;

        var folderPath = Path.GetDirectoryName(fullPath);
        // Match by executable name, then by folder, so a same-named program elsewhere does not
        // count.
        foreach (var processes in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(fullPath).ToLower()))
        {
            if (processes.MainModule.FileName.StartsWith(folderPath, System.StringComparison.InvariantCultureIgnoreCase))
                return true;
        }

        return false;
    }
}

public static class RandomDoubleWithPlaces
{
    public static double NextDouble(this System.Random rand, double minValue, double maxValue,
        int decimalPlaces)
    {
        // Rounds through text, e.g. 3.14159 with 2 places becomes "3.14" and then 3.14; parsing
        // uses the current culture.
        return System.Convert.ToDouble(
            ((rand.NextDouble() * (maxValue - minValue)) + minValue).ToString("f" + decimalPlaces.ToString()));
    }
}
