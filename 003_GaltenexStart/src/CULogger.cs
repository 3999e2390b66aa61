/*
 * Appends timestamped, action-tagged lines to the file at Settings.LogPath, and keeps the latest
 * error message in a static field for callers to read.
 */
using System;

namespace Galtenex.Start
{
    public static class CULogger
    {
        public static string lastError;

        public static void fileCheck()
        {
            if (!System.IO.File.Exists(Settings.LogPath))
            {
                string[] arr = new string[1];
                System.IO.File.WriteAllLines(Settings.LogPath, arr);
            }
        }
        public static void writeLine(CUAction action, string line)
        {
            System.IO.File.AppendAllText(Settings.LogPath, DateTime.Now.ToLocalTime().ToString() + " - " + action.ToString() + ": " + line + "\r\n");
        }
        public static void writeError(CUAction action, string error)
        {
            // Set before writing, so the message is kept even if appending to the log throws.
            lastError = error;
            writeLine(action, "Error: " + error);
        }
    }
}
