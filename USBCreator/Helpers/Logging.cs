using System;
using System.IO;

namespace USBCreator.Helpers
{
    public static class Logging
    {
        /// <summary>
        /// Appends a timestamped line to USBCreator.log in the temp folder.
        /// </summary>
        public static void Log(string message)
        {
            File.AppendAllText(
                Path.Combine(Path.GetTempPath(), "USBCreator.log"),
                DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
    }
}
