/*
 * Runs the update form on the test thread against a local UpdateServer and checks both outcomes:
 * all files downloaded and the main script started, or a 404 shown and nothing started.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;

namespace TrainUpdate.Tests
{
    public class UpdateFrmTests
    {
        private static readonly Dictionary<string, string> Files = new Dictionary<string, string>
        {
            ["a.dll"] = "new a",
            ["Data/b.dat"] = "new b"
        };

        /// <summary>
        /// 显示更新窗体，直到它自己关闭，或 stop 成立，或超时
        /// </summary>
        private static string Show(JObject param, Func<string, bool> stop)
        {
            UpdateFrm frm = new UpdateFrm(param);
            // The form holds exactly one Label, its status line; Single throws otherwise.
            Label label = frm.Controls.OfType<Label>().Single();
            DateTime end = DateTime.Now.AddSeconds(30);
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            // The timer ticks on the form's own message loop every 100 ms, so it can read the
            // label and close the form when stop holds or after 30 seconds.
            timer.Tick += (s, e) => { if (stop(label.Text) || DateTime.Now > end) frm.Close(); };
            timer.Start();
            // Blocks until the form closes, whether by itself after all downloads or through the
            // timer.
            Application.Run(frm);
            timer.Dispose();
            return label.Text;
        }

        [Fact]
        public void DownloadsAllFilesThenStartsTheMainSoftware()
        {
            using (UpdateServer server = new UpdateServer(Files))
            {
                JObject param = server.NewParam("none", "a.dll", "Data/b.dat");
                string mainSoftPath = param["MainSoftPath"].ToString();
                string dir = Path.GetDirectoryName(mainSoftPath);
                Show(param, text => false);
                Assert.Equal("new a", File.ReadAllText(Path.Combine(dir, "a.dll")));
                Assert.Equal("new b", File.ReadAllText(Path.Combine(dir, "Data", "b.dat")));
                for (int i = 0; i < 50 && !File.Exists(mainSoftPath + ".started"); i++) Thread.Sleep(100);
                Assert.True(File.Exists(mainSoftPath + ".started"));
            }
        }

        [Fact]
        public void AFailedDownloadShowsTheErrorAndStartsNothing()
        {
            using (UpdateServer server = new UpdateServer(Files))
            {
                JObject param = server.NewParam("none", "a.dll", "missing.dll");
                // missing.dll is not served, so its download fails with a 404 and the label names
                // it; the form then stays open, so stop closes it.
                string text = Show(param, shown => shown.Contains("missing.dll"));
                Assert.Contains("404", text);
                // Gives any started script time to leave its marker before checking that none
                // appeared.
                Thread.Sleep(500);
                Assert.False(File.Exists(param["MainSoftPath"] + ".started"));
            }
        }
    }
}
