/*
 * Downloads all files named in the parameters into the main program's folder at the same time,
 * then starts the main program and closes. Shown starts one WebClient per file; each completion
 * advances the progress bar, and the first failure sets HasError, which stops the count.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

namespace TrainUpdate
{
    /// <summary>
    /// 更新窗体：下载新文件后重新启动主程序
    /// </summary>
    public partial class UpdateFrm : Form
    {
        private readonly JObject param;
        /// <summary>
        /// Set by the first failed download; every later completion is then ignored, so the count
        /// never reaches the maximum and the main program is not started.
        /// </summary>
        private bool HasError;

        public UpdateFrm(JObject param)
        {
            InitializeComponent();
            this.param = param;
        }

        /// <summary>
        /// 窗体显示后同时下载所有文件，每个文件一个WebClient
        /// </summary>
        private void UpdateFrm_Shown(object sender, EventArgs e)
        {
            string dir = Path.GetDirectoryName(param["MainSoftPath"].ToString());
            JArray files = (JArray)param["Files"];
            progressBar.Maximum = files.Count;
            foreach (JToken file in files)
            {
                string name = file.ToString();
                string path = Path.Combine(dir, name);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                WebClient client = new WebClient();
                client.DownloadFileCompleted += Client_DownloadFileCompleted;
                client.DownloadFileAsync(new Uri(param["UpdateUrl"].ToString() + name), path, name);
            }
        }

        /// <summary>
        /// 一个文件下载完成：全部完成后启动主程序并关闭，失败则显示错误且不启动主程序
        /// </summary>
        private void Client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            ((WebClient)sender).Dispose();
            if (HasError)
            {
                return;
            }
            if (e.Error != null)
            {
                HasError = true;
                lblInfo.Text = "更新失败：" + e.UserState + " " + e.Error.Message;
                return;
            }
            progressBar.Value++;
            lblInfo.Text = "已更新：" + e.UserState;
            // The bar counts successes only, so with two files it reaches Maximum 2 only after
            // both have arrived.
            if (progressBar.Value == progressBar.Maximum)
            {
                Process.Start(param["MainSoftPath"].ToString());
                Close();
            }
        }
    }
}
