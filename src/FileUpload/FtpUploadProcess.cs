/*
 * Sends every file in the configured picture directory to the Http section's Url as an HTTP POST
 * through HttpUtil. A file is deleted only after its upload returned without error, so failed
 * files stay for the next run. A failing file is logged and skipped, and the rest of the batch
 * continues. The ShutdownPC setting is read once, when the shared instance is first created.
 */
using System;
using System.Configuration;
using System.IO;
using AlleRel.Bussiness;
using AlleRel.Common;
using AlleRel.Common.Config;
using AlleRel.Common.Log;
using AlleRel.HttpClient;

namespace AlleRel.FileUpload
{
    /// <summary>
    /// 上传图片目录中的文件到 Http 配置节的 Url，服务器接收后删除本地文件
    /// </summary>
    public class FtpUploadProcess
    {
        public const string SHUTDOWN_PC_KEY = "ShutdownPC";

        private static FtpUploadProcess instance;
        public static FtpUploadProcess Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new FtpUploadProcess();
                }
                return instance;
            }
        }

        // 没有待上传图片时是否关机
        public readonly bool SHUTDOWN_PC = false;

        private FtpUploadProcess()
        {
            try
            {
                // Stays false when the key is missing or is not true or false, because the
                // exception from ConfigHelper is caught below.
                SHUTDOWN_PC = ConfigHelper.GetConfigBool(SHUTDOWN_PC_KEY);
            }
            catch (Exception e)
            {
                Logger.LogError("FtpUploadProcess", "【FtpUploadProcess】：read configuration Failed : " + e.Message);
            }
        }

        public void FileUpload()
        {
            ConfigSectionHttp config = (ConfigSectionHttp)ConfigurationManager.GetSection("Http");
            string url = config.Url.Value;
            HttpUtil httpUtil = new HttpUtil();

            // Directory.GetFiles sits outside the per-file try, so a missing directory or an unset
            // PicDir throws out of FileUpload to its caller.
            foreach (string file in Directory.GetFiles(RenbeviaParams.Instance.strPicDir))
            {
                try
                {
                    httpUtil.UploadFile(url, file);
                    // Delete follows the upload so a picture is never removed before the server
                    // accepted it; if the delete fails, the file is uploaded again on the next
                    // call.
                    File.Delete(file);
                }
                catch (Exception ex)
                {
                    Logger.LogError("FileUpload", "【FtpUploadProcess】：upload " + file + " failed : " + ex.Message);
                }
            }
        }
    }
}
