/*
 * Tests the TCP link to the sorting server, with a loopback TcpListener acting as the server.
 * StartLink begins an accept, starts MessageProClient.Instance, and hands back the accepted
 * socket. Frames are a four-byte big-endian length followed by a UTF-8 body. One test pushes
 * frames to the client and checks the barcode and picture fields on PacketInfo. The other reads
 * the login frame the client sends and decodes it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using AlleRel.Bussiness;
using AlleRel.MessageClient;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlleRel.Tests
{
    /// <summary>
    /// A TcpListener at the test App.config's FrameClient plays the sorting server.
    /// </summary>
    public class ServerLinkTests
    {
        /// <summary>
        /// This port must match the FrameClient address in the test App.config.
        /// </summary>
        private const int ServerPort = 9110;

        [Fact]
        public void CameraFramesSetBarcodeAndPicPath()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, ServerPort);
            try
            {
                using (TcpClient server = StartLink(listener))
                {
                    PacketInfo.Instance.Init();
                    // The test expects the text before the hyphen as the barcode and the rest as
                    // the path. The length counts UTF-8 bytes: 8 + 6 for the two CJK characters +
                    // 6 = 20, so the header is 0,0,0,20.
                    SendFrame(server.GetStream(), @"A123-C:\图片\1.jpg");
                    Wait.Until(() => PacketInfo.Instance.PicPath == @"C:\图片\1.jpg");
                    Assert.Equal("A123", PacketInfo.Instance.Barcode);
                    Assert.Equal(@"C:\图片\1.jpg", PacketInfo.Instance.PicPath);

                    // A frame with no hyphen is expected to reset both fields to "none".
                    SendFrame(server.GetStream(), "A124");
                    Wait.Until(() => PacketInfo.Instance.Barcode == "none");
                    Assert.Equal("none", PacketInfo.Instance.Barcode);
                    Assert.Equal("none", PacketInfo.Instance.PicPath);
                }
            }
            finally
            {
                PacketInfo.Instance.ShutDown();
                MessageProClient.Instance.Close();
                listener.Stop();
            }
        }

        [Fact]
        public void LoginSendsOneJsonFrame()
        {
            RenbeviaParams.Instance.ReadConfiguration();
            TcpListener listener = new TcpListener(IPAddress.Loopback, ServerPort);
            try
            {
                using (TcpClient server = StartLink(listener))
                {
                    // The quote in the password checks that the JSON escaping survives the round
                    // trip.
                    PacketInfo.Instance.sendUserPwd("张三", "p\"w");
                    // Closing the client ends the stream, so CopyTo below returns. ReceiveTimeout
                    // bounds the wait if the stream never ends.
                    MessageProClient.Instance.Close();

                    server.ReceiveTimeout = 5000;
                    MemoryStream received = new MemoryStream();
                    server.GetStream().CopyTo(received);
                    byte[] frame = received.ToArray();
                    // The first four bytes are big-endian: 0,0,1,44 gives 256 + 44 = 300.
                    int length = (frame[0] << 24) | (frame[1] << 16) | (frame[2] << 8) | frame[3];
                    string json = Encoding.UTF8.GetString(frame, 4, frame.Length - 4);

                    // The header must equal the whole remainder, which shows that exactly one
                    // frame was sent.
                    Assert.Equal(frame.Length - 4, length);
                    JObject login = JObject.Parse(json);
                    Assert.Equal("Login", (string)login["ServiceName"]);
                    Assert.Equal("张三", (string)login["UserName"]);
                    Assert.Equal("p\"w", (string)login["PassWord"]);
                    Assert.Equal("7", (string)login["platID"]);
                }
                // The login button relies on this to leave the login flag unset.
                Assert.Throws<InvalidOperationException>(() => PacketInfo.Instance.sendUserPwd("u1", "pw"));
            }
            finally
            {
                MessageProClient.Instance.Close();
                listener.Stop();
            }
        }

        private static TcpClient StartLink(TcpListener listener)
        {
            listener.Start();
            Task<TcpClient> accept = listener.AcceptTcpClientAsync();
            MessageProClient.Instance.Start();
            // The accept must complete within five seconds, or the client never connected.
            Assert.True(accept.Wait(5000));
            return accept.Result;
        }

        private static void SendFrame(Stream stream, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            // Only the low two bytes are set, so bodies stay under 65536 bytes. A length of 300
            // becomes 0,0,1,44.
            byte[] header = { 0, 0, (byte)(bytes.Length >> 8), (byte)bytes.Length };
            stream.Write(header, 0, 4);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
