/*
 * Keeps one TCP connection to the first FrameClient in configuration. Start connects and starts a
 * background read thread, SendContent writes bytes the caller has already framed, and Close drops
 * the connection. The read thread decodes each frame body as UTF-8 and raises OnMessageEvent on
 * that thread, so subscribers must move work to the UI themselves. The tcpClient field marks the
 * current connection, and the read loop compares against it to tell a deliberate Close from a lost
 * link.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using AlleRel.Common;
using AlleRel.Common.Config;
using AlleRel.Common.Log;
using AlleRel.MessageEargs;

namespace AlleRel.MessageClient
{
    /// <summary>
    /// 分拣服务器 TCP 通道。帧格式与 PacketInfo 相同：4 字节大端的 UTF-8 正文字节数，后跟正文
    /// </summary>
    public class MessageProClient : ICloseInstance
    {
        private static MessageProClient instance;
        public static MessageProClient Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new MessageProClient();
                }
                return instance;
            }
        }

        public event EventHandler<EargsMessageReceives> OnMessageEvent;

        private TcpClient tcpClient;

        private MessageProClient()
        {
        }

        public void Start()
        {
            ConfigSectionFrameClient config = (ConfigSectionFrameClient)ConfigurationManager.GetSection("FrameClients");
            // First throws when the section lists no element, and Connect throws when nothing
            // listens; App.StartChannel catches both.
            ConfigElementFrameClient frameClient = config.FrameClients.Cast<ConfigElementFrameClient>().First();

            TcpClient client = new TcpClient();
            client.Connect(frameClient.IP, int.Parse(frameClient.Port));
            tcpClient = client;

            Thread readThread = new Thread(() => ReadLoop(client));
            readThread.IsBackground = true;
            readThread.Start();
        }

        public void SendContent(byte[] content)
        {
            // Read once into a local so a concurrent Close cannot null the field between the check
            // and the write.
            TcpClient client = tcpClient;
            if (client == null)
            {
                throw new InvalidOperationException("MessageProClient is not connected");
            }
            NetworkStream current = client.GetStream();
            // The lock keeps frames from two callers from interleaving on the stream.
            lock (current)
            {
                current.Write(content, 0, content.Length);
            }
        }

        private void ReadLoop(TcpClient client)
        {
            try
            {
                BinaryReader reader = new BinaryReader(client.GetStream(), Encoding.UTF8);
                while (true)
                {
                    // The prefix is big-endian, but BinaryReader reads little-endian. Bytes 00 00
                    // 00 05 read as 0x05000000, which NetworkToHostOrder turns into 5 on a
                    // little-endian host.
                    int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
                    byte[] body = reader.ReadBytes(length);
                    // ReadBytes returns fewer bytes only when the stream ended, so a short body
                    // means the peer closed mid-frame.
                    if (body.Length < length)
                    {
                        throw new EndOfStreamException("server closed the connection");
                    }
                    EventHandlerTrigger.TriggerEvent(OnMessageEvent, this, new EargsMessageReceives(Encoding.UTF8.GetString(body)));
                }
            }
            catch (Exception ex)
            {
                // After Close, the field no longer holds this client, so the exception from the
                // closed socket is not logged. Either way the thread ends, with no reconnect.
                if (client == tcpClient)
                {
                    Logger.LogError("MessageProClient.ReadLoop", "【MessageProClient】：connection lost : " + ex.Message);
                }
            }
        }

        public void Close()
        {
            TcpClient client = tcpClient;
            // Cleared before closing, so the read loop's check already sees the change when its
            // read fails.
            tcpClient = null;
            if (client != null)
            {
                client.Close();
            }
        }
    }
}
