using UnityEngine;

/// <summary>
/// Log lines through Unity's console; the coloured ones use Unity's rich-text color tag.
/// </summary>
public class DebugTool
{
    public static void Log(string msg)
    {
        Debug.Log(msg);
    }

    public static void LogError(string msg)
    {
        Debug.LogError(msg);
    }

    public static void LogPurple(string msg)
    {
        Debug.Log("<color=purple>" + msg + "</color>");
    }

    public static void LogYellow(string msg)
    {
        Debug.Log("<color=yellow>" + msg + "</color>");
    }

    public static void LogWhite(string msg)
    {
        Debug.Log("<color=white>" + msg + "</color>");
    }
}
