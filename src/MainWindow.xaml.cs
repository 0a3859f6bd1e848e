/*
 * Connects the window to the shared services. Log lines from Logger are appended to a list, and a
 * 500 ms timer redraws the status line from PacketInfo and pictureTotal. The login button passes
 * the typed credentials to PacketInfo, and Enter in the barcode box sends the code with the
 * current weight.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using AlleRel.Bussiness;
using AlleRel.Common.Log;
using AlleRel.Common.Log.Eargs;

namespace AlleRel
{
    /// <summary>
    /// 登录、扫描输入、状态和日志
    /// </summary>
    public partial class MainWindow : Window
    {
        // 待上传图片数，由 ServerTimeTickManager 写入
        public static int pictureTotal = 0;

        private readonly DispatcherTimer statusTimer = new DispatcherTimer();

        public MainWindow()
        {
            InitializeComponent();
            Logger.Instance.OnLogMessageEvent += OnLogMessage;
            // Unsubscribing on close stops the Logger singleton from calling into a closed window
            // and from keeping it reachable.
            Closed += (sender, e) => Logger.Instance.OnLogMessageEvent -= OnLogMessage;

            statusTimer.Interval = TimeSpan.FromMilliseconds(500);
            // The timer ticks on the UI thread and polls the values, so a change shows up to 500
            // ms late.
            statusTimer.Tick += (sender, e) => txtStatus.Text = "单号：" + PacketInfo.Instance.Barcode + "    重量：" + PacketInfo.Instance.Weight + "    待上传图片：" + pictureTotal;
            statusTimer.Start();
        }

        // 日志来自日志线程，转到界面线程显示
        private void OnLogMessage(object sender, EargsLogMessage e)
        {
            // BeginInvoke queues the update and returns at once, so the logging thread does not
            // wait for the UI.
            Dispatcher.BeginInvoke(new Action(() => lstLog.Items.Add(e.Message)));
        }

        private void BtnLogin_Click(object sender, RoutedEventArgs e)
        {
            RenbeviaParams.Instance.LoginEmpCode = txtEmpCode.Text;
            RenbeviaParams.Instance.LoginPwd = txtPwd.Password;
            // IsLogined becomes true only when sendUserPwd returns without throwing; on failure it
            // keeps its earlier value, while the typed code and password stay stored.
            try
            {
                PacketInfo.Instance.sendUserPwd(txtEmpCode.Text, txtPwd.Password);
                RenbeviaParams.Instance.IsLogined = true;
            }
            catch (Exception ex)
            {
                Logger.LogError("BtnLogin_Click", "【MainWindow】：login failed : " + ex.Message);
            }
        }

        private void TxtBarcode_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // The text is sent as typed, even when empty; the box is cleared only if
                // sendBarCode does not throw.
                PacketInfo.Instance.sendBarCode(txtBarcode.Text, PacketInfo.Instance.Weight);
                txtBarcode.Clear();
            }
        }
    }
}
