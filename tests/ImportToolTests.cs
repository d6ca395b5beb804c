using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace XMLImporter.Tests
{
    // What the event log writes to standard error while the action runs.
    internal static class ErrorLog
    {
        public static string Capture(Action action)
        {
            var log = new StringWriter();
            var error = Console.Error;
            Console.SetError(log);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(error);
            }
            return log.ToString();
        }
    }

    // ImportTool starts its program by a name that holds no '/', so it is looked up in the working directory.
    public class ImportToolTests
    {
        private const string Tool = @"C:\Program Files (x86)\ExampleVendor\ConnectTools\MqAccounts.exe";

        [Fact]
        public async Task Run_StartsTheToolWithTheRuleId()
        {
            File.Delete(Tool);
            File.CreateSymbolicLink(Tool, Path.Combine(AppContext.BaseDirectory, "MqAccounts.sh"));

            await new ImportTool().Run("7");

            Assert.Equal("/RuleID 7", File.ReadLines("MqAccounts.log").Last());
        }

        [Fact]
        public void Run_WithoutTheTool_LogsTheError()
        {
            File.Delete(Tool);

            var log = ErrorLog.Capture(() => new ImportTool().Run("7").Wait());

            Assert.Contains("MqAccounts.exe", log);
        }
    }
}
