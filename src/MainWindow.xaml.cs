/*
 * A WPF window that sends a chosen local file to a remote file service and saves a named file
 * fetched from that service into a Download folder beside the app. Selecting a file stores its
 * bare name in a field and shows its full path. Upload reads from the shown path but sends the
 * stored name, so it depends on the select step having run first.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using WPFapp.FileService;
using System.IO;

namespace WPFapp
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Bare file name set by selection and sent as the upload name; empty until a file is
        /// picked.
        /// </summary>
        private string fileName = "";

        /// <summary>
        /// One service client, created with the window and reused for every upload and download.
        /// </summary>
        private FileServiceClient client;
        public MainWindow()
        {
            InitializeComponent();

            client = new FileServiceClient();
        }

        /// <summary>
        /// 选择文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSelFile_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            
            if (ofd.ShowDialog() == true)
            {
                // SafeFileName has no directory part, e.g. "a.txt" for "C:\docs\a.txt".
                fileName = ofd.SafeFileName;
                txtFilePath.Text = ofd.FileName;
            }
        }

        /// <summary>
        /// 文件上传
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(txtFilePath.Text))
            {
                MessageBox.Show("请选择文件！");
                return;
            }

            using (Stream fileStream = new FileStream(txtFilePath.Text, FileMode.Open, FileAccess.Read))
            {
                string msg;
                // The service gets the name, byte length and open stream; on failure its message
                // is shown.
                bool rs = client.UpLoadFile(fileName, fileStream.Length, fileStream, out msg);

                if (rs)
                {
                    MessageBox.Show("上传成功！");
                }
                else
                {
                    MessageBox.Show(msg);
                }
            }
        }

        /// <summary>
        /// 文件下载
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            var fileName = txtDownloadFilePath.Text;//文件名称

            if (!string.IsNullOrEmpty(fileName))
            {
                string filePath = AppDomain.CurrentDomain.BaseDirectory + @"\Download\";//本地获取路径

                bool rs = false;
                string msg = "";
                // The out argument below replaces this instance.
                Stream receiveFileStream = new MemoryStream();

                //调用下载文件方法,并返回实际的文件流大小
                long fileLength = client.DownLoadFile(fileName, out rs, out msg, out receiveFileStream);
                
                if (rs)
                {
                    //判断文件路径是否存在
                    if (!Directory.Exists(filePath))
                    {
                        Directory.CreateDirectory(filePath);
                    }

                    // The buffer is sized to the reported length; for a length of 0, Read returns
                    // 0 at once and an empty file is written.
                    byte[] buffer = new byte[fileLength];

                    using (FileStream fs = new FileStream(filePath + fileName, FileMode.Create, FileAccess.Write))
                    {
                        int length = 0;

                        // Reads repeat until 0 because a stream may return fewer bytes than asked.
                        while ((length = receiveFileStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            fs.Write(buffer, 0, length);
                        }

                        fs.Flush();
                        fs.Close();
                    }

                    MessageBox.Show("下载成功！");
                }
                else
                {
                    MessageBox.Show(msg);
                }
            }
            else
            {
                MessageBox.Show("请输入文件名称！");
            }
        }
    }
}
