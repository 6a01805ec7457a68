/*
 * Serves fixed text files over HTTP on a free loopback port and builds throwaway main-program
 * folders whose parameters point at it. The constructor starts a background thread that answers
 * each request from the dictionary. NewParam records each folder it creates, so Dispose can stop
 * the listener, which ends that thread, and then delete them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace TrainUpdate.Tests
{
    /// <summary>
    /// 测试用更新服务器：在 127.0.0.1 上用 HttpListener 提供文件，没有的文件回 404；结束时删除它建的主程序目录
    /// </summary>
    sealed class UpdateServer : IDisposable
    {
        private readonly HttpListener Listener = new HttpListener();
        private readonly List<string> Dirs = new List<string>();
        public readonly string Url;

        public UpdateServer(Dictionary<string, string> files)
        {
            // Port 0 lets the system pick a free port; the probe is stopped right away so
            // HttpListener can bind it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            Listener.Prefixes.Add(Url);
            Listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    // GetContext throws once Dispose closes the listener, which ends this thread.
                    try { ctx = Listener.GetContext(); } catch { return; }
                    string content;
                    // A request for /Data/b.dat looks up the key "Data/b.dat".
                    if (files.TryGetValue(ctx.Request.Url.AbsolutePath.TrimStart('/'), out content))
                    {
                        byte[] bytes = Encoding.UTF8.GetBytes(content);
                        ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    }
                    else
                    {
                        ctx.Response.StatusCode = 404;
                    }
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 新建主程序目录，主程序为一个启动后留下标记文件 MainSoftPath + ".started" 的脚本，返回更新参数
        /// </summary>
        public JObject NewParam(string mainSoftName, params string[] files)
        {
            string dir = Path.Combine(Path.GetTempPath(), "TrainUpdateTest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Dirs.Add(dir);
            string mainSoftPath = Path.Combine(dir, "main.sh");
            // The script touches "$0.started", its own path plus ".started", e.g. main.sh.started
            // beside it.
            File.WriteAllText(mainSoftPath, "#!/bin/sh\ntouch \"$0.started\"\n");
            Process.Start("chmod", "+x \"" + mainSoftPath + "\"").WaitForExit();
            // UpdateFrm reads MainSoftPath, UpdateUrl and Files from this; Url ends with "/", so
            // file names append directly.
            return new JObject
            {
                ["MainSoftName"] = mainSoftName,
                ["MainSoftPath"] = mainSoftPath,
                ["UpdateUrl"] = Url,
                ["Files"] = new JArray(files)
            };
        }

        public void Dispose()
        {
            Listener.Close();
            Dirs.ForEach(dir => Directory.Delete(dir, true));
        }
    }
}
