/*
 * Checks that FtpUploadProcess.Instance.FileUpload sends each picture in strPicDir over HTTP and
 * deletes a file only when the server accepts it. Two small files go into a fresh temp folder.
 * Serve answers both uploads with 500, and the files must remain. Serve then answers with 200, and
 * the bytes must arrive intact and the folder must end up empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using AlleRel.Bussiness;
using AlleRel.FileUpload;
using Xunit;

namespace AlleRel.Tests
{
    /// <summary>
    /// An HttpListener at the test App.config's Http Url plays the picture server.
    /// </summary>
    public class UploadTests
    {
        /// <summary>
        /// This must match the Http Url in the test App.config. HttpListener prefixes must end with
        /// a slash.
        /// </summary>
        private const string Url = "http://127.0.0.1:9111/upload/";

        [Fact]
        public void UploadDeletesOnlyAcceptedPictures()
        {
            // The "N" Guid format adds 32 hex digits with no hyphens, so each run gets its own
            // folder.
            string dir = Path.Combine(Path.GetTempPath(), "allerel-pic-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            File.WriteAllBytes(Path.Combine(dir, "1.jpg"), new byte[] { 1, 2, 3 });
            File.WriteAllBytes(Path.Combine(dir, "2.jpg"), new byte[] { 4, 5 });
            RenbeviaParams.Instance.strPicDir = dir;
            try
            {
                Serve(500);
                Assert.Equal(2, Directory.GetFiles(dir).Length);

                Dictionary<string, byte[]> received = Serve(200);
                Assert.Equal(new byte[] { 1, 2, 3 }, received["1.jpg"]);
                Assert.Equal(new byte[] { 4, 5 }, received["2.jpg"]);
                Assert.Empty(Directory.GetFiles(dir));
            }
            finally
            {
                // The recursive delete clears the folder even when an assert failed with files
                // still in it.
                Directory.Delete(dir, true);
            }
        }

        // Answers the two uploads of one FileUpload with the given status.
        private static Dictionary<string, byte[]> Serve(int status)
        {
            Dictionary<string, byte[]> received = new Dictionary<string, byte[]>();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            try
            {
                Task server = Task.Run(() =>
                {
                    // The loop handles exactly two requests, one per file. A third upload would go
                    // unanswered.
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext context = listener.GetContext();
                        MemoryStream body = new MemoryStream();
                        context.Request.InputStream.CopyTo(body);
                        // The FileName header arrives percent-escaped and is keyed by its
                        // unescaped form. A repeated name would overwrite the earlier entry.
                        received[Uri.UnescapeDataString(context.Request.Headers["FileName"])] = body.ToArray();
                        context.Response.StatusCode = status;
                        context.Response.Close();
                    }
                });
                // Running FileUpload on a task turns a hang into a failed assert after ten
                // seconds.
                Assert.True(Task.Run(() => FtpUploadProcess.Instance.FileUpload()).Wait(10000));
                Assert.True(server.Wait(5000));
            }
            finally
            {
                // Closing frees the prefix so the next Serve can register the same URL.
                listener.Close();
            }
            return received;
        }
    }
}
