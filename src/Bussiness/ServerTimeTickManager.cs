/*
 * Keeps a single shared manager that runs a repeating timer, raises a tick event on every elapse
 * and, on most ticks, does nothing but count. Init attaches ServerTimeTickEventHandler, creates
 * the timer and starts it with the interval set by ReadConfiguration, so ReadConfiguration should
 * run first; otherwise the interval is 0 and is raised to 500 ms. Once more than ten ticks have
 * passed and the last scan is over a minute old, the handler counts the files in the picture
 * folder. If any remain, it asks the upload process to run on the UI dispatcher when auto-upload
 * is on and the user is logged in; if none remain, it may shut the PC down. ShutDown stops and
 * disposes the timer, and the other helpers delete old files, retry failed database inserts, build
 * MD5 hex strings and log in over HTTP to set session state.
 */
namespace AlleRel.Bussiness
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Diagnostics;
    using System.IO;
    using System.Security.Cryptography;
    using System.Text;
    using System.Threading;
    using System.Timers;
    using System.Windows;
    using Common;
    using Common.Config;
    using Common.Eargs;
    using Common.Log;
    using Database.Beans;
    using Database.Dao;
    using FileUpload;
    using HttpClient;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Transaction.Impl;

    public class ServerTimeTickManager
    {
        /// <summary>
        /// Configuration key ReadConfiguration uses to load the tick interval, which StartTimer
        /// applies as the timer interval in milliseconds.
        /// </summary>
        public const string TIME_TICK_KEY = "TimeTick";
        private Hashtable maptryCount = new Hashtable();
        /// <summary>
        /// Ticks counted since the last folder check; the handler acts only when this exceeds 10
        /// and resets it to 0 after each check.
        /// </summary>
        private int timeTickTimes = 0;
        private int removeCount = 0;

        /// <summary>
        /// Raised on every timer elapse; Init attaches ServerTimeTickEventHandler, and calling Init
        /// twice would attach it twice.
        /// </summary>
        public event EventHandler<EargsTimeTick> OnServerTimeTickEvent;

        /// <summary>
        /// Stays 0 unless ReadConfiguration succeeds, in which case StartTimer raises it to 500.
        /// </summary>
        private int timeTickInterval;
        private static System.Timers.Timer mainTimer = null;

        /// <summary>
        /// Lock that keeps removePic calls from running at the same time.
        /// </summary>
        public object mute = new object();
        private bool hasTaskTodo = true;
        /// <summary>
        /// Set once a path containing "Log" has gone through removePic; after that HandleDeleteImg
        /// skips the log cleanup.
        /// </summary>
        private bool deletedLog = false;
        private bool autoUploadPic = true;
        private static ServerTimeTickManager instance;
        /// <summary>
        /// Created on first access and the same object is returned afterwards.
        /// </summary>
        public static ServerTimeTickManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ServerTimeTickManager();
                }

                return instance;
            }
        }

        /// <summary>
        /// Builds the timer only when none exists, so repeated calls never add a second Elapsed
        /// handler; it starts disabled with a 20 s interval that StartTimer replaces.
        /// </summary>
        private void CreateTimer()
        {
            if (mainTimer == null)
            {
                mainTimer = new System.Timers.Timer();
                mainTimer.Elapsed += new ElapsedEventHandler(TimerElapsedEventHandler);

                mainTimer.Interval = 20000;
                mainTimer.AutoReset = true;
                mainTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Values under 500 become 500, so an unread interval of 0 ticks every 500 ms; a null or
        /// already running timer is left untouched, so the interval only changes on a stopped
        /// timer.
        /// </summary>
        private void StartTimer(int mills)
        {
            if (mills < 500)
            {
                mills = 500;
            }

            if (mainTimer != null && !mainTimer.Enabled)
            {
                mainTimer.Interval = mills;
                mainTimer.Start();
            }
        }

        public void StopTimer()
        {
            if (mainTimer != null)
            {
                mainTimer.Stop();
            }
        }

        /// <summary>
        /// Clearing the field lets a later CreateTimer build a new timer.
        /// </summary>
        public void DisposeTimer()
        {
            if (mainTimer != null)
            {
                mainTimer.Stop();
                mainTimer.Dispose();
                mainTimer = null;
            }
        }

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so the handlers below run
        /// off the UI thread.
        /// </summary>
        private void TimerElapsedEventHandler(object source, ElapsedEventArgs e)
        {
            DoTriggerTimeTickEvent(null);
        }

        private void DoTriggerTimeTickEvent(object dummyObj)
        {
            if (OnServerTimeTickEvent != null)
            {
                EventHandlerTrigger.TriggerEvent(OnServerTimeTickEvent, this, new EargsTimeTick());
            }
        }

        public void Init()
        {
            this.OnServerTimeTickEvent += new EventHandler<EargsTimeTick>(this.ServerTimeTickEventHandler);

            CreateTimer();
            StartTimer(timeTickInterval);
            autoUploadPic = RenbeviaParams.Instance.AutoUploadPic;
        }
        
        public void ReadConfiguration()
        {
            try
            {
                // If reading fails, the error is logged and the interval keeps its previous value.
                this.timeTickInterval = ConfigHelper.GetConfigInt(TIME_TICK_KEY);
            }
            catch (Exception e)
            {
                Logger.LogError("SortInfoManager.ReadConfiguration", "【ServerInfo】：  SortInfoManager read configuration Failed : " + e.Message);
            }
        }

        public void ShutDown()
        {
            this.CloseAllTimer();
        }

        /// <summary>
        /// Deletes at most deleteCount files in strDir whose creation time is more than saveMinutes
        /// ago; subfolders are skipped. With deleteCount 1000, finding a 1001st old file ends the
        /// scan, leaving it for a later pass.
        /// </summary>
        private void removePic(string strDir, int deleteCount, int saveMinutes)
        {
            lock (mute)
            {
                try
                {
                    if (!Directory.Exists(strDir))
                    {
                        // A missing folder resets removeCount and deletes nothing.
                        removeCount = 0;
                        return;
                    }
                    DirectoryInfo info = new DirectoryInfo(strDir);
                    ArrayList tempList = new ArrayList();
                    int fileNum = 0;
                    foreach (FileSystemInfo f in info.GetFileSystemInfos())
                    {

                        if (f is FileInfo)
                        {
                            var createTime = f.CreationTime;
                            var nowTime = DateTime.Now;
                            var ts = nowTime.Subtract(createTime);
                            var differ = ts.TotalMinutes;
                            if (differ > saveMinutes)
                            {
                                fileNum++;
                                if (fileNum <= deleteCount)
                                {
                                    tempList.Add(f.FullName);
                                }
                                else
                                {
                                    break;
                                }
                            }

                        }
                    }
                    // For non-log folders hasTaskTodo records whether any old file was found; for
                    // a path containing "Log" only deletedLog is set.
                    if (!strDir.Contains("Log"))
                    {
                        if (tempList.Count == 0)
                        {
                            hasTaskTodo = false;
                        }
                        else
                        {
                            hasTaskTodo = true;
                        }
                    }
                    else
                    {
                        deletedLog = true;
                    }

                    // Files are deleted after the scan; an exception partway through stops the
                    // remaining deletes and is logged.
                    foreach (string item in tempList)
                    {
                        File.Delete(item);
                    }


                }
                catch (Exception ex)
                {
                    Common.Log.Logger.LogError("removePic ex", ex.ToString());
                }
            }
        }

        /// <summary>
        /// Stops the timer while work runs so ticks cannot overlap, and restarts it on both the
        /// normal and the exception path. With a 500 ms interval the folder is checked about every
        /// eleventh tick, roughly every 5.5 s plus the work time.
        /// </summary>
        private void ServerTimeTickEventHandler(object sender, EargsTimeTick args)
        {
            try
            {
                this.timeTickTimes += 1;
                mainTimer.Stop();
                var nowTime = DateTime.Now;
                // Minutes since the last scan time stored in the shared parameters; the check only
                // runs once this exceeds one.
                TimeSpan ts = nowTime.Subtract(RenbeviaParams.Instance.dtLastScanTime);
                var differ = ts.TotalMinutes;
                if (differ > 1 && this.timeTickTimes > 10)
                {
                    this.timeTickTimes += 1;
                    string dirPath = RenbeviaParams.Instance.strPicDir;
                    DirectoryInfo folder = new DirectoryInfo(dirPath);
                    // GetFiles throws if the folder is missing; the catch below logs it and
                    // restarts the timer.
                    FileInfo[] arrFiles = folder.GetFiles();
                    if (arrFiles.Length > 0)
                    {
                        hasTaskTodo = true;
                        // Publishes the current file count to MainWindow, or 0 when the folder is
                        // empty.
                        MainWindow.pictureTotal = arrFiles.Length;
                    }
                    else
                    {
                        hasTaskTodo = false;
                        MainWindow.pictureTotal = 0;
                    }

                    // hasTaskTodo is cleared at once, and the tick counter is reset whether or not
                    // an upload was started.
                    if (hasTaskTodo)
                    {
                        hasTaskTodo = false;
                        if (autoUploadPic && RenbeviaParams.Instance.IsLogined)
                        {
                            HandleUploadImgThread();
                        }
                        this.timeTickTimes = 0;
                    }
                    else
                    {
                        // An empty picture folder is the case that can lead to a shutdown.
                        ShutdownThisPC();
                        this.timeTickTimes = 0;
                    }
                }
                mainTimer.Start();
            }
            catch (Exception ex)
            {
                // Restarts before logging so the timer keeps running even if logging fails.
                mainTimer.Start();
                Logger.LogError("ServerTimeTickHandler", "【Bussiness】： " + ex.Message);
            }
        }

        private void HandleUploadImgThread()
        {
#pragma warning disable CS0618 // 类型或成员已过时
            // Invoke runs FileUpload on the UI thread and blocks this timer thread until it
            // returns; if the dispatcher is null, no upload is attempted.
            Application.Current.Dispatcher?.Invoke(new Action(() =>
           {
               FtpUploadProcess.Instance.FileUpload();
           }));
#pragma warning restore CS0618 // 类型或成员已过时
        }

        private void ShutdownThisPC()
        {
            // Only when the upload process's SHUTDOWN_PC flag is set: a hidden cmd.exe runs
            // "shutdown -s -t 3", which schedules a Windows shutdown in 3 seconds, and "exit" lets
            // WaitForExit return.
            if (FtpUploadProcess.Instance.SHUTDOWN_PC)
            {
                Process p = new Process();
                p.StartInfo.FileName = "cmd.exe";
                p.StartInfo.UseShellExecute = false;
                p.StartInfo.RedirectStandardInput = true;
                p.StartInfo.RedirectStandardOutput = true;
                p.StartInfo.RedirectStandardError = true;
                p.StartInfo.CreateNoWindow = true;
                p.Start();
                p.StandardInput.WriteLine("shutdown -s -t 3");
                p.StandardInput.WriteLine("exit");
                p.WaitForExit();
                p.Close();
            }
        }

        /// <summary>
        /// Runs HandleDeleteImg on a new thread and resets the tick counter without waiting for it
        /// to finish.
        /// </summary>
        private void HandleDeleteImgThread(string dirName)
        {
            Thread thread = new Thread(new ParameterizedThreadStart(HandleDeleteImg));
            thread.Start(dirName);
            this.timeTickTimes = 0;
        }

        private void HandleDeleteImg(Object dirName)
        {
            try
            {
                Common.Log.Logger.LogDebug("HandleDeleteImg begin", "HandleDeleteImg begin");
                // Limits per pass: pictures older than 120 minutes, up to 1000; matting results
                // older than 10 minutes, up to 1000; logs older than 7200 minutes (5 days), up to
                // 50.
                removePic(RenbeviaParams.Instance.strPicDir, 1000, 120);
                // string.Replace changes every "pic" in the path, so "D:\pic" becomes
                // "D:\MattingResult".
                string resultPicDir = RenbeviaParams.Instance.strPicDir.Replace("pic", "MattingResult");
                removePic(resultPicDir, 1000, 10);
                string logDir = RenbeviaParams.Instance.strPicDir.Replace("pic", "Log");
                if (!deletedLog)
                {
                    removePic(logDir, 50, 7200);
                }
            }
            catch (Exception e)
            {
                Logger.LogError("HandleUploadImg", "Catch an Exception : " + e.Message);
            }
        }


        /// <summary>
        /// Retries each failed packet record; those where RecordPacketInfo returns above 0 are
        /// collected and removed after the loop, because removing inside the foreach would break
        /// the enumeration.
        /// </summary>
        private void insertBarCodeWeight()
        {
            try
            {
                //待删除值
                ArrayList arrayList = new ArrayList();

                foreach (BeanPacketInfo obj in RenbeviaParams.Instance.m_arListInsertFailData)
                {
                    if (TransactionDatabase.Instance.RecordPacketInfo(obj) > 0)
                    {
                        arrayList.Add(obj);
                    }
                }

                foreach (object obj in arrayList)
                {
                    RenbeviaParams.Instance.m_arListInsertFailData.Remove(obj);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Hashes the UTF-8 bytes and writes each byte as two lowercase hex digits, e.g. 0x0A
        /// becomes "0a"; 16 bytes give 32 characters, so the final PadLeft adds nothing.
        /// </summary>
        public string md5(string strVal)
        {
            MD5 oMD5 = new MD5CryptoServiceProvider();

            byte[] bs = Encoding.UTF8.GetBytes(strVal);

            bs = oMD5.ComputeHash(bs);
            oMD5.Clear();

            string strBack = "";
            for (int i = 0; i < bs.Length; i++)
            {
                strBack += Convert.ToString(bs[i], 16).PadLeft(2, '0');
            }
            return strBack.PadLeft(32, '0');
        }

        //拼接参数串, 登陆
        private void login()
        {
            // Posts the MD5 of the stored password with the configured organisation fields to
            // "plogin.action". Only a response carrying a sessionId marks the client as logged in;
            // any exception is logged and leaves the login state unchanged.
            try
            {
                Common.Log.Logger.LogDebug("login", "【login】：need login again");
                string empCode = RenbeviaParams.Instance.LoginEmpCode;
                string pwd = RenbeviaParams.Instance.LoginPwd;
                pwd = md5(pwd);
                ConfigSectionOpOrg config = (ConfigSectionOpOrg)ConfigurationManager.GetSection("OpOrgs");
                String url = config.OpOrg.SerVerIP + "plogin.action";
                string opOrgId = config.OpOrg.OpOrgId;
                string opOrgCode = config.OpOrg.OpOrgCode;
                // Local time in the current culture's default date format.
                string verifyDate = System.DateTime.Now.ToLocalTime().ToString();
                string postStr = "000367{\"tid\":\"" + opOrgId + "\",\"trace\":\"\",\"mty\":\"0851\",\"opOrgCode\":\"" + opOrgCode + "\",\"deviceType\":\"PDA\",\"opTerminal\":\"" + opOrgId + "\",\"empCode\":\"" + empCode + "\",\"pdaPassword\":\"" + pwd + "\",\"verifyDate\":\"" + verifyDate + "\",\"connectionType\":\"2\",\"os\":\"01\",\"osVersion\":\"0.0.0.0\",\"softVersion\":\"0.0.0.0\",\"pdaType\":\"70W\"}";

                HttpClient.HttpUtil httpUtil = new HttpClient.HttpUtil();
                string result = httpUtil.SendPost(url, postStr);
                // The first six characters of the response are dropped before JSON parsing; a
                // shorter response throws and is logged below.
                string loginResult = result.Substring(6);
                JObject objLogin = (JObject)JsonConvert.DeserializeObject(loginResult);
                if (objLogin == null)
                    return;

                JToken respCode = objLogin["respCode"];
                if (respCode != null)
                {
                    string respCodeStr = respCode.ToString();
                    // Response codes starting with 001, 002, 003 or 009 end the login without
                    // setting a session or role.
                    if (respCodeStr.StartsWith("001"))
                    {
                        //failed
                        return;
                    }

                    if (respCodeStr.StartsWith("002"))
                    {
                        //failed
                        return;
                    }

                    if (respCodeStr.StartsWith("003"))
                    {
                        //login by others
                        return;
                    }
                    if (respCodeStr.StartsWith("009"))
                    {
                        //alter pwd
                        return;
                    }
                }

                JToken sessionId = objLogin["sessionId"];
                if (sessionId != null)
                {
                    RenbeviaParams.Instance.SessionID = sessionId.ToString();
                    RenbeviaParams.Instance.IsLogined = true;
                }

                JToken orgType = objLogin["orgType"];
                JToken orgAirType = objLogin["orgAirType"];
                // A missing orgType or orgAirType throws and is logged. orgType 0 gives role 0,
                // orgType 1 with orgAirType 0 gives role 1, and 1 with 1 gives role 2; any other
                // pair keeps the previous role.
                if (orgType.ToString() == "0")
                {
                    RenbeviaParams.Instance.ClientProgramRole = 0;
                }

                if (orgType.ToString() == "1" && orgAirType.ToString() == "0")
                {
                    RenbeviaParams.Instance.ClientProgramRole = 1;
                }

                if (orgType.ToString() == "1" && orgAirType.ToString() == "1")
                {
                    RenbeviaParams.Instance.ClientProgramRole = 2;
                }
            }
            catch (Exception ex)
            {
                Common.Log.Logger.LogError("login", "【login】：Catch an exception : " + ex.Message);
            }
        }

        /// <summary>
        /// DisposeTimer also stops the timer, so the StopTimer call before it only repeats that
        /// step.
        /// </summary>
        private void CloseAllTimer()
        {
            this.StopTimer();
            this.DisposeTimer();
        }
    }
}
