/*
 * Checks that text typed on a fake serial scale ends up as PacketInfo.Instance.Weight. A socat
 * process links two pseudo-terminals: the test writes to the "-scale" end, and
 * MessageProSerialPort opens the configured station path. The settings, the serial port and
 * PacketInfo are started only after both links exist. The finally block stops them and then kills
 * socat.
 */
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Text;
using AlleRel.Bussiness;
using AlleRel.MessageClient;
using Xunit;

namespace AlleRel.Tests
{
    /// <summary>
    /// The scale is one end of a socat pty pair; the station opens the other (needs stubs/fakeioctl.so in LD_PRELOAD).
    /// </summary>
    public class ScaleTests
    {
        [Fact]
        public void ScaleTextEndsAsWeight()
        {
            string station = ConfigurationManager.AppSettings["SerialPortName"];
            string scale = station + "-scale";
            // Stale links are removed first, so the wait below succeeds only once this socat has
            // created fresh ones.
            File.Delete(station);
            File.Delete(scale);
            Process socat = Process.Start("socat", "pty,raw,echo=0,link=" + scale + " pty,raw,echo=0,link=" + station);
            try
            {
                Assert.True(Wait.Until(() => File.Exists(station) && File.Exists(scale)));
                RenbeviaParams.Instance.ReadConfiguration();
                MessageProSerialPort.Instance.Start();
                PacketInfo.Instance.Init();
                using (FileStream scaleEnd = new FileStream(scale, FileMode.Open, FileAccess.Write))
                {
                    // Two readings arrive: one ends in a bare CR, the other has a trailing X and
                    // CRLF. The test expects the later one, with its leading zeros dropped.
                    Write(scaleEnd, "005.10\r007.25X\r\n");
                    // The result of the wait is ignored; the Assert that follows reports the
                    // actual value if it times out.
                    Wait.Until(() => PacketInfo.Instance.Weight == "7.25");
                    Assert.Equal("7.25", PacketInfo.Instance.Weight);

                    // UserType sto raises light parcels to 0.20
                    Write(scaleEnd, "000.10X\r\n");
                    Wait.Until(() => PacketInfo.Instance.Weight == "0.20");
                    Assert.Equal("0.20", PacketInfo.Instance.Weight);
                }
            }
            finally
            {
                PacketInfo.Instance.ShutDown();
                MessageProSerialPort.Instance.Close();
                socat.Kill();
            }
        }

        private static void Write(FileStream port, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            port.Write(bytes, 0, bytes.Length);
            // Flush pushes the bytes into the pty at once, so the station can read them while the
            // test waits.
            port.Flush();
        }
    }
}
