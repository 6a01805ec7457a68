// 主程序的替身（stand-in），不是本项目的产品代码：
// 带JSON参数启动时，用 Security.TripleDESEncrypt(json, null) 加密后启动同目录的 TrainUpdate.exe 并等待其结束；
// 不带参数启动时（更新完成后由 UpdateFrm 重新启动），打印已启动后结束。
using System;
using System.Diagnostics;
using System.IO;
using TrainUpdate;

namespace MainSoft
{
    static class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("MainSoft started");
                return;
            }
            string updater = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TrainUpdate.exe");
            Process.Start(updater, Security.TripleDESEncrypt(args[0], null)).WaitForExit();
        }
    }
}
