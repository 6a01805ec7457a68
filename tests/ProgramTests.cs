/*
 * Runs the updater executable as its own process, the way the main program would. It checks that
 * the updater ends the running main program and another updater copy, downloads the file and
 * starts the main script. It also checks that the updater exits at once when started with no
 * argument.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TrainUpdate.Tests
{
    /// <summary>
    /// 以主程序的方式启动 TrainUpdate.exe（需 stubs/ 在 PATH 上，提供 cmd.exe）
    /// </summary>
    public class ProgramTests
    {
        private static readonly string UpdaterPath = typeof(Security).Assembly.Location;

        [Fact]
        public void StartEndsTheMainSoftwareAndAnotherUpdaterUpdatesAndStartsItAgain()
        {
            using (UpdateServer server = new UpdateServer(new Dictionary<string, string> { ["Data/b.dat"] = "new b" }))
            {
                // A random name such as tu1a2b3c4d, so only the copy started here carries it.
                string mainSoftName = "tu" + Guid.NewGuid().ToString("N").Substring(0, 8);
                JObject param = server.NewParam(mainSoftName, "Data/b.dat");
                string mainSoftPath = param["MainSoftPath"].ToString();
                string sleepCopy = Path.Combine(Path.GetDirectoryName(mainSoftPath), mainSoftName);
                string otherUpdater = Path.Combine(Path.GetDirectoryName(mainSoftPath), "TrainUpdate.exe");
                // Copies of sleep run for 60 seconds under the main program's name and as
                // TrainUpdate.exe, and must be gone within a second of the updater ending.
                File.Copy("/bin/sleep", sleepCopy);
                File.Copy("/bin/sleep", otherUpdater);
                Process.Start("chmod", "+x \"" + sleepCopy + "\" \"" + otherUpdater + "\"").WaitForExit();
                Process mainSoft = Process.Start(sleepCopy, "60");
                Process other = Process.Start(otherUpdater, "60");

                // The JSON is passed TripleDES-encrypted with the default key, in the form the
                // updater takes as its argument.
                Process updater = Process.Start(UpdaterPath, Security.TripleDESEncrypt(param.ToString(), null));
                Assert.True(updater.WaitForExit(60000));
                Assert.Equal(0, updater.ExitCode);
                Assert.True(mainSoft.WaitForExit(1000));
                Assert.True(other.WaitForExit(1000));
                Assert.Equal("new b", File.ReadAllText(Path.Combine(Path.GetDirectoryName(mainSoftPath), "Data", "b.dat")));
                // The script is started without waiting, so its marker is polled for up to 50 ×
                // 100 ms.
                for (int i = 0; i < 50 && !File.Exists(mainSoftPath + ".started"); i++) Thread.Sleep(100);
                Assert.True(File.Exists(mainSoftPath + ".started"));
            }
        }

        [Fact]
        public void StartWithNoArgumentExitsAtOnce()
        {
            Process updater = Process.Start(UpdaterPath);
            Assert.True(updater.WaitForExit(10000));
            Assert.Equal(0, updater.ExitCode);
        }
    }
}
