/*
 * Thin WebClient wrappers; each call creates and disposes its own client, so calls share no state.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace AlleRel.HttpClient
{
    /// <summary>
    /// HTTP 请求。服务器返回错误状态时 WebClient 抛出 WebException
    /// </summary>
    public class HttpUtil
    {
        // POST 文本，返回应答文本
        public string SendPost(string url, string postStr)
        {
            using (WebClient client = new WebClient())
            {
                // UTF-8 is used both to encode the request body and to decode the reply.
                client.Encoding = Encoding.UTF8;
                return client.UploadString(url, "POST", postStr);
            }
        }

        // POST 文件内容，文件名放在 FileName 头中
        public void UploadFile(string url, string filePath)
        {
            using (WebClient client = new WebClient())
            {
                // The name is percent-encoded so spaces and non-ASCII characters fit in a header,
                // e.g. "a b.jpg" is sent as "a%20b.jpg".
                client.Headers.Add("FileName", Uri.EscapeDataString(Path.GetFileName(filePath)));
                // The whole file is read into memory before sending.
                client.UploadData(url, "POST", File.ReadAllBytes(filePath));
            }
        }
    }
}
