/*
 * Connects the application's lifetime to the shared services. On startup it loads logging and
 * station settings, starts the TCP and serial channels, then brings up PacketInfo and
 * ServerTimeTickManager. On exit it stops them in roughly reverse order. A failure in either
 * channel start is logged and swallowed, so the other channel and the later steps still run.
 * Exceptions from the other calls are not caught here.
 */
using System;
using System.Windows;
using AlleRel.Bussiness;
using AlleRel.Common.Log;
using AlleRel.MessageClient;

namespace AlleRel
{
    /// <summary>
    /// 启动时读取配置并启动各服务，退出时关闭
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Logger is configured and started first because later steps, including StartChannel,
            // report failures through Logger.LogError.
            Logger.Instance.ReadConfiguration();
            Logger.Instance.Init();
            RenbeviaParams.Instance.ReadConfiguration();
            StartChannel("MessageProClient", MessageProClient.Instance.Start);
            StartChannel("MessageProSerialPort", MessageProSerialPort.Instance.Start);
            PacketInfo.Instance.Init();
            ServerTimeTickManager.Instance.ReadConfiguration();
            ServerTimeTickManager.Instance.Init();
        }

        // 通道启动失败（没有服务器、没有串口）只记录日志，程序继续运行
        private static void StartChannel(string name, Action start)
        {
            try
            {
                start();
            }
            catch (Exception ex)
            {
                Logger.LogError("App.StartChannel", "【App】：" + name + " start failed : " + ex.Message);
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            PacketInfo.Instance.ShutDown();
            ServerTimeTickManager.Instance.ShutDown();
            MessageProClient.Instance.Close();
            MessageProSerialPort.Instance.Close();
            // Logger is shut down after the other services, since they report errors through it
            // while stopping.
            Logger.Instance.ShutDown();
        }
    }
}
