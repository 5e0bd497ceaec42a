using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Belveza.Runtime.Wrappers.ELOIndexServerBS;
using Belveza.Runtime.Wrappers.ELOIndexServerBS.Configuration;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ECMCommander.Tests
{
    /// <summary>
    /// Test set-up: the stand-in repositories and the user's settings go to a fresh folder, and
    /// window code waits by pumping the message loop.
    /// </summary>
    internal static class TestEnvironment
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "ECMCommanderTests", Guid.NewGuid().ToString("N"));

        static TestEnvironment()
        {
            Environment.SetEnvironmentVariable("ECMCOMMANDER_STUB_DATA", Path.Combine(Root, "stub"));
            Environment.SetEnvironmentVariable("MONO_IOMAP", "all");
        }

        /// <summary>A repository URL of its own for each caller.</summary>
        public static string NewRepositoryUrl()
        {
            return "http://localhost:9090/ix-T" + Guid.NewGuid().ToString("N").Substring(0, 8) + "/ix";
        }

        /// <summary>
        /// Signs in to a new stand-in repository as its administrator, as the login window does
        /// (the first login creates the repository), and makes it the program's connection.
        /// </summary>
        public static IELOIXWrapper LoginNewRepository(string user = "Administrator", string password = "geheim")
        {
            ELOIXConfig config = new ELOIXConfig { IndexServerURL = NewRepositoryUrl(), UserName = user, Password = password };
            ELOIXWrapper wrapper = new ELOIXWrapper(config);
            wrapper.Login();
            Program.ELOIXWrapper = wrapper;
            return wrapper;
        }

        public static void PumpUntil(Func<bool> condition, int timeoutMs = 20000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Bedingung nicht erreicht");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
