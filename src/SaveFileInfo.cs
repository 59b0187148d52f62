/*
 * Pairs a loaded save's info with its folder and copies its timestamp. A null info gives
 * default(DateTime), which sorts last when saves are listed newest first.
 */
using System;

public readonly struct SaveFileInfo
{
    public readonly SaveInfo Data;
    public readonly string DirPath;
    public readonly DateTime DateTime;

    public SaveFileInfo(SaveInfo data, string dirPath)
    {
        Data = data;
        DirPath = dirPath;
        DateTime = Data?.DateTime ?? default;
    }
}
