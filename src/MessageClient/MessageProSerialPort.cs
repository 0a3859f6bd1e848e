/*
 * Opens the scale's serial port from appSettings and reads it on a background thread. Each Read
 * returns whatever bytes have arrived, up to 256, which are raised as ASCII text through
 * OnMessageEvent on that thread. One scale reading may therefore arrive split across events, or
 * several readings may arrive in one. Close ends the loop by closing the port.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using AlleRel.Common;
using AlleRel.Common.Log;
using AlleRel.MessageEargs;

namespace AlleRel.MessageClient
{
    /// <summary>
    /// 电子秤串口。读线程把每次读到的文本通过 OnMessageEvent 交出（Mono 不触发 DataReceived）
    /// </summary>
    public class MessageProSerialPort : ICloseInstance
    {
        public const string PORT_NAME_KEY = "SerialPortName";
        public const string BAUD_RATE_KEY = "SerialBaudRate";
        private const int READ_TIMEOUT_MILLS = 500;

        private static MessageProSerialPort instance;
        public static MessageProSerialPort Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MessageProSerialPort();
                }
                return instance;
            }
        }

        public event EventHandler<EargsMessageReceives> OnMessageEvent;

        private SerialPort serialPort;

        private MessageProSerialPort()
        {
        }

        public void Start()
        {
            // A missing key, a bad baud rate or an unavailable port throws here or at Open;
            // App.StartChannel logs it.
            SerialPort port = new SerialPort(ConfigHelper.GetConfigString(PORT_NAME_KEY), ConfigHelper.GetConfigInt(BAUD_RATE_KEY));
            // The timeout makes Read return every 500 ms when idle, so the loop rechecks IsOpen
            // and ends soon after Close.
            port.ReadTimeout = READ_TIMEOUT_MILLS;
            port.Open();
            serialPort = port;

            Thread readThread = new Thread(() => ReadLoop(port));
            readThread.IsBackground = true;
            readThread.Start();
        }

        private void ReadLoop(SerialPort port)
        {
            byte[] buffer = new byte[256];
            while (port.IsOpen)
            {
                try
                {
                    int count = port.Read(buffer, 0, buffer.Length);
                    // ASCII decoding turns every byte above 127 into '?'.
                    EventHandlerTrigger.TriggerEvent(OnMessageEvent, this, new EargsMessageReceives(Encoding.ASCII.GetString(buffer, 0, count)));
                }
                catch (TimeoutException)
                {
                }
                catch (Exception ex)
                {
                    // A failure after Close is expected and not logged, while other failures are
                    // logged. Either way the thread ends and is not restarted.
                    if (port.IsOpen)
                    {
                        Logger.LogError("MessageProSerialPort.ReadLoop", "【SerialPort】：Catch an exception : " + ex.Message);
                    }
                    return;
                }
            }
        }

        public void Close()
        {
            if (serialPort != null)
            {
                serialPort.Close();
                serialPort = null;
            }
        }
    }
}
