/*
 * Runs as a standalone updater that takes one encrypted command-line argument, decrypts it with
 * Security.TripleDESDecrypt under the default key and parses it as a JSON object. Before any
 * window opens, it force-closes the processes named by the MainSoftName field and every other
 * running copy of itself. It then passes the parsed object to UpdateFrm. Each process is ended
 * through KillProcess, which tries taskkill via RunCmd before falling back to Process.Kill.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace TrainUpdate
{
    static class Program
    {
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Lets ServicePoint-based HTTP requests open up to 256 concurrent connections per
            // endpoint; it is set first so connections created later use it.
            ServicePointManager.DefaultConnectionLimit = 256;
            // With no argument there is nothing to decrypt, so the updater exits without showing a
            // form.
            if (args == null || args.Length == 0)
            {
                return;
            }
            // A null key selects the built-in default key; a malformed or wrongly keyed argument
            // throws here and nothing catches it.
            args[0]=Security.TripleDESDecrypt(args[0],null);
            JObject param = (JObject)JsonConvert.DeserializeObject(args[0]);
            // -1 spares no process, so every instance of the main program is closed before the
            // form starts.
            KillProcess(param["MainSoftName"].ToString(), -1);///关闭主程序
            Process currentPro = Process.GetCurrentProcess();
            KillProcess(currentPro.ProcessName, currentPro.Id);///关闭其他更新程序实例
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new UpdateFrm(param));
        }

        /// <summary>
        /// Ends each live process with this name except ExceptID, and a zero or negative ExceptID
        /// spares none. Each target gets taskkill /f, a 200 ms pause, then Process.Kill with up to
        /// a 5-second wait if it still runs.
        /// </summary>
        public static void KillProcess(string ProcessName, int ExceptID)
        {
            Process[] processes = Process.GetProcessesByName(ProcessName);
            if (processes.Length > 0)
            {
                foreach (Process p in processes)
                {
                    if (p.HasExited)
                    {
                        continue;
                    }
                    if (ExceptID <= 0 || p.Id != ExceptID)
                    {
                        RunCmd("taskkill /pid " + p.Id + " /f ");
                        Thread.Sleep(200);
                        if (!p.HasExited)
                        {
                            p.Kill();
                            p.WaitForExit(5000);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 杀进程
        /// </summary>
        /// <param name="ProcessName"></param>
        /// <param name="ExceptID">不杀的进程，可以用于进程自杀ID</param>
        public static void KillProcessID(string ProcessName, int ExceptID)
        {
            // Uses the same rule for which processes are spared, but skips taskkill: after a 200
            // ms pause each surviving match is killed and waited on for at most 2 seconds.
            Process[] processes = Process.GetProcessesByName(ProcessName);
            if (processes.Length > 0)
            {
                foreach (Process p in processes)
                {
                    if (ExceptID <= 0 || p.Id != ExceptID)
                    {
                        Thread.Sleep(200);
                        if (!p.HasExited)
                        {
                            p.Kill();
                            p.WaitForExit(2000);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// CMD 命令执行
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public static string RunCmd(string command)
        {
            Process p = new Process();
            p.StartInfo.FileName = "cmd.exe";//确定程序名
            p.StartInfo.Arguments = "/c " + command;//确定程式命令行
            p.StartInfo.UseShellExecute = false;
            //允许output输入信息
            p.StartInfo.RedirectStandardInput = true;
            //允许output输出信息
            p.StartInfo.RedirectStandardOutput = true;
            //允许output输出错误信息
            p.StartInfo.RedirectStandardError = true;

            //不显示程序窗口
            p.StartInfo.CreateNoWindow = true;
            p.Start();
            // Standard output is read until the child closes it, so this blocks until cmd /c
            // finishes; standard error is redirected but not read.
            string output = p.StandardOutput.ReadToEnd();
            p.Dispose();
            return output;
        }

      

    }
}
