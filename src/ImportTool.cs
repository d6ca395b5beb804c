/*
 * Runs the external accounts tool for one rule ID on a thread-pool task and waits for it to exit.
 */
using MqUtilsNET;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace XMLImporter
{
    public class ImportTool
    {
        const string _path = @"C:\Program Files (x86)\ExampleVendor\ConnectTools\";
        const string _fileName = @"MqAccounts.exe";

        /// <summary>
        /// The task completes once the process exits, whatever its exit code. A start failure is
        /// logged and not rethrown, so the caller cannot tell it happened.
        /// </summary>
        public async Task Run(string ruleID)
        {
            try
            {
                await Task.Run(() =>
                {
                    ProcessStartInfo startInfo = new ProcessStartInfo();
                    startInfo.CreateNoWindow = false;
                    startInfo.UseShellExecute = false;
                    startInfo.FileName = _path + _fileName;
                    startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    startInfo.Arguments = "/RuleID " + ruleID;

                    using (Process exeProcess = Process.Start(startInfo))
                    {
                        exeProcess.WaitForExit();
                    }
                });
            }
            catch (Exception ex)
            {
                MqEventLog.LogError(ex.Message);
            }
        }
    }
}
