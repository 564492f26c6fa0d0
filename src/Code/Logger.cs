/*
 * Writes each message to a log file in the save folder and to the Unity console, flushing the file
 * after every line.
 */
using System.IO;

using UnityEngine;

public static class Logger
{
    private static StreamWriter mWriter = new StreamWriter(Tools.GetSavePath() + "application.log");
    
    public static void Message(string title, string message)
    {
        mWriter.WriteLine("> " + title + " < " + message);
        // Flushing every line keeps the file complete if the application stops abruptly.
        mWriter.Flush();
        Debug.Log("> " + title + " < " + message);
    }

    public static void Message(string message)
    {
        mWriter.WriteLine(message);
        mWriter.Flush();
        Debug.Log(message);
    }
}
