// Stand-in for the sorting server and the picture server, to try the station without them.
// It reads the station's App.config (first argument, default src/App.config). At the FrameClient's
// IP and Port it prints each frame the station sends (length prefix and JSON) and sends each line
// typed on its input to the station as a frame. At the Http Url it takes picture uploads and saves
// each file in a folder (second argument, default uploads), printing its name and size.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace AlleRel.Stubs
{
    public static class SortServer
    {
        private static NetworkStream station;

        public static void Main(string[] args)
        {
            XDocument config = XDocument.Load(args.Length > 0 ? args[0] : "src/App.config");
            string uploadDir = args.Length > 1 ? args[1] : "uploads";
            XElement frameClient = config.Descendants("FrameClient").First();
            string url = (string)config.Descendants("Http").Elements("Url").First().Attribute("Value");

            TcpListener listener = new TcpListener(IPAddress.Parse((string)frameClient.Attribute("IP")), int.Parse((string)frameClient.Attribute("Port")));
            listener.Start();
            new Thread(() => AcceptStations(listener)) { IsBackground = true }.Start();
            new Thread(() => ServeUploads(url, uploadDir)) { IsBackground = true }.Start();
            Console.WriteLine("frames at " + listener.LocalEndpoint + ", uploads at " + url + "; each line typed is sent as a frame, e.g. A123-C:\\pic\\1.jpg");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                NetworkStream current = station;
                if (current == null)
                {
                    Console.WriteLine("no station connected");
                    continue;
                }
                // Same layout as the station's: 4-byte big-endian count of the body's bytes, UTF-8 body
                byte[] body = Encoding.UTF8.GetBytes(line);
                byte[] header = BitConverter.GetBytes(IPAddress.HostToNetworkOrder(body.Length));
                current.Write(header.Concat(body).ToArray());
            }
        }

        private static void AcceptStations(TcpListener listener)
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Console.WriteLine("station connected: " + client.Client.RemoteEndPoint);
                station = client.GetStream();
                new Thread(() => PrintFrames(client)) { IsBackground = true }.Start();
            }
        }

        private static void PrintFrames(TcpClient client)
        {
            try
            {
                BinaryReader reader = new BinaryReader(client.GetStream(), Encoding.UTF8);
                while (true)
                {
                    int length = IPAddress.NetworkToHostOrder(reader.ReadInt32());
                    Console.WriteLine("[" + length + "] " + Encoding.UTF8.GetString(reader.ReadBytes(length)));
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("station gone: " + ex.Message);
            }
        }

        private static void ServeUploads(string url, string uploadDir)
        {
            Directory.CreateDirectory(uploadDir);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string name = Path.GetFileName(Uri.UnescapeDataString(context.Request.Headers["FileName"] ?? "upload.bin"));
                string path = Path.Combine(uploadDir, name);
                using (FileStream file = File.Create(path))
                {
                    context.Request.InputStream.CopyTo(file);
                }
                Console.WriteLine("picture received: " + name + " (" + new FileInfo(path).Length + " bytes)");
                context.Response.Close();
            }
        }
    }
}
