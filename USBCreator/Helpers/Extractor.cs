using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;

namespace USBCreator.Helpers
{
    /// <summary>
    /// Extracts archives with 7-Zip's command line (7z on PATH), which also opens the macOS voice
    /// packages and their nested Payload~ archive.
    /// </summary>
    public class Extractor : IDisposable
    {
        private Process mProcess;

        /// <summary>
        /// Raised for each percentage that 7-Zip prints.
        /// </summary>
        public event Action<int> ProgressUpdated;

        /// <summary>
        /// Raised for each line that 7-Zip writes to its error output, on the thread that called
        /// Extract, so that an exception thrown by a handler leaves Extract.
        /// </summary>
        public event Action<string> ErrorReceived;

        /// <summary>
        /// Extracts archivePath into targetPath and returns when 7-Zip ends.
        /// </summary>
        public void Extract(string archivePath, string targetPath)
        {
            mProcess = new Process
            {
                StartInfo = new ProcessStartInfo("7z", $"x \"{archivePath}\" -o\"{targetPath}\" -y -bsp1")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            mProcess.Start();

            Task<List<string>> errorLines = Task.Run(() =>
            {
                List<string> lines = new List<string>();
                string line;
                while ((line = mProcess.StandardError.ReadLine()) != null)
                {
                    lines.Add(line);
                }

                return lines;
            });

            // 7-Zip rewrites its progress in place, as a number and a percent sign.
            int number = -1;
            int character;
            while ((character = mProcess.StandardOutput.Read()) != -1)
            {
                if (char.IsDigit((char)character))
                {
                    number = (Math.Max(number, 0) * 10) + (character - '0');
                    continue;
                }

                if (character == '%' && number >= 0)
                {
                    ProgressUpdated?.Invoke(number);
                }

                number = -1;
            }

            mProcess.WaitForExit();
            foreach (string line in errorLines.Result)
            {
                ErrorReceived?.Invoke(line);
            }
        }

        public void Dispose()
        {
            mProcess?.Dispose();
        }
    }
}
