/*
 * Holds the station's appSettings values and the current session state in one lazily created
 * shared instance. ReadConfiguration fills the settings part at startup, called from App. The
 * session properties are written elsewhere; for example, the login handler in MainWindow stores
 * the typed employee code and password.
 */
using System;
using System.Collections;
using AlleRel.Common;
using AlleRel.Common.Log;

namespace AlleRel.Bussiness
{
    /// <summary>
    /// 站点参数（appSettings）和运行状态
    /// </summary>
    public class RenbeviaParams
    {
        private static RenbeviaParams instance;
        public static RenbeviaParams Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new RenbeviaParams();
                }
                return instance;
            }
        }

        private RenbeviaParams()
        {
        }

        // 站点配置
        public string PlatID { get; set; }
        public string UserType { get; set; }
        public string stoStandWayBill { get; set; }
        public float stoStandWeight { get; set; }
        public float stoStandDiff { get; set; }
        public bool AutoUploadPic { get; set; }
        public string strPicDir { get; set; }

        // 运行状态
        public string LoginEmpCode { get; set; }
        public string LoginPwd { get; set; }
        public string SessionID { get; set; }
        public int ClientProgramRole { get; set; }
        public bool IsLogined { get; set; }
        public DateTime dtLastScanTime { get; set; }

        /// <summary>
        /// 写库失败的 BeanPacketInfo，等待重试
        /// </summary>
        public ArrayList m_arListInsertFailData = new ArrayList();

        public void ReadConfiguration()
        {
            // One try covers every key, so the first missing or malformed value stops the read. If
            // StoStandWeight is "abc", Convert.ToSingle throws; stoStandDiff, AutoUploadPic and
            // strPicDir then keep their defaults (0, false, null), while the three keys before it
            // are already set.
            try
            {
                PlatID = ConfigHelper.GetConfigString("PlatID");
                UserType = ConfigHelper.GetConfigString("UserType");
                stoStandWayBill = ConfigHelper.GetConfigString("StoStandWayBill");
                // Convert.ToSingle parses with the current culture, so the decimal separator in
                // the config must match it, e.g. "1.5" versus "1,5".
                stoStandWeight = Convert.ToSingle(ConfigHelper.GetConfigString("StoStandWeight"));
                stoStandDiff = Convert.ToSingle(ConfigHelper.GetConfigString("StoStandDiff"));
                AutoUploadPic = ConfigHelper.GetConfigBool("AutoUploadPic");
                strPicDir = ConfigHelper.GetConfigString("PicDir");
            }
            catch (Exception e)
            {
                Logger.LogError("RenbeviaParams.ReadConfiguration", "【RenbeviaParams】：read configuration Failed : " + e.Message);
            }
        }
    }
}
