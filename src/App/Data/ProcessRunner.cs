using System;
using System.Diagnostics;
using System.Text;

namespace App.Data
{
    /// <summary>Runs a program hidden and returns what it printed; "" when it can't be run.</summary>
    public static class ProcessRunner
    {
        public static string RunProcess(string file, string arguments, int timeoutMs)
        {
            try
            {
                var info = new ProcessStartInfo(file, arguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                };
                using (var process = new Process { StartInfo = info })
                {
                    var output = new StringBuilder();
                    process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                    process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (output) output.AppendLine(e.Data); };
                    process.Start();
                    process.BeginOutputReadLine();
                    process.BeginErrorReadLine();
                    if (!process.WaitForExit(timeoutMs))
                    {
                        try { process.Kill(); } catch { }
                        return "";
                    }
                    process.WaitForExit();
                    lock (output) return output.ToString();
                }
            }
            catch
            {
                return "";
            }
        }

        public static string RunShellCommand(string command, int timeoutMs)
        {
            return RunProcess("cmd.exe", "/c " + command, timeoutMs);
        }
    }
}
