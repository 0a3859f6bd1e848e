/*
 * Keeps the latest barcode and picture path from the camera client and the latest weight from the
 * scale serial port in one shared object, and sends length-prefixed JSON requests to the server.
 * Init attaches OnScaleMessage and OnCameraMessage to the two message sources and ShutDown
 * detaches them, so Barcode, PicPath and Weight change whenever those sources raise events.
 * sendBarCode and sendUserPwd build a JSON body, escape each field with JsonEscape, put a 4-byte
 * length from ToBytes in front and hand the bytes to MessageProClient. The barcode checks read
 * UserType from RenbeviaParams and prefixes from ArListBarRule, and the drift check reads its
 * reference weight and limit from RenbeviaParams.
 */
using System;
using System.Timers;
using System.Windows;
using AlleRel.Bussiness;
using AlleRel.Common.Log;
using AlleRel.Common.Queue;
using AlleRel.MessageClient;
using AlleRel.MessageEargs;
using AlleRel.Transaction.Impl;
using System.Text.RegularExpressions;
using System.Net.Sockets;
using System.Windows.Threading;

namespace AlleRel.Bussiness
{
    public class PacketInfo
    {
        /// <summary>
        /// Created on the first read of Instance; the constructor is private, so Instance is the
        /// only way to obtain the object.
        /// </summary>
        private static PacketInfo instance;
        /// <summary>
        /// Set from the first part of a camera message, or to "none" when that message has no '-';
        /// OnScaleMessage validates it when it is not empty.
        /// </summary>
        public string Barcode { get; set; }
        /// <summary>
        /// Holds the cleaned scale reading as text, and keeps it even when OnScaleMessage throws on
        /// a later step.
        /// </summary>
        public string Weight { get; set; }
        public string PicPath { get; set; }

        public static PacketInfo Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new PacketInfo();
                }
                return instance;
            }
        }

        /// <summary>
        /// 保存站点加号单号
        /// </summary>
        public System.Collections.ArrayList ArListAdded = new System.Collections.ArrayList();
        /// <summary>
        /// 单号前三位核对规则
        /// </summary>
        public System.Collections.ArrayList ArListBarRule = new System.Collections.ArrayList();

        private PacketInfo()
        {
            
        }
        /// <summary>
        /// Each call adds one more subscription per handler, so calling Init twice makes every
        /// message run its handler twice until ShutDown has been called as often.
        /// </summary>
        public void Init()
        {

            MessageProSerialPort.Instance.OnMessageEvent += OnScaleMessage;   
            MessageProClient.Instance.OnMessageEvent += OnCameraMessage;
        }

        /// <summary>
        /// 根据省，市，区/县名 匹配有效格口号
        /// </summary>
        /// <param name="strProvince"></param>
        /// <param name="strCity"></param>
        /// <param name="strArea"></param>
        /// <returns></returns>
        private int getFactSlot(string strProvince, string strCity, string strArea)
        {
            try
            {
                // Any exception, including a null argument or a PlatID that is not an integer once
                // a slot has been found, makes the method return 0, the same value as no match.
                int factSlot = 0;
                // 没有该省，市，县，返回0
                if (!strProvince.Trim().Equals("") && !strProvince.Trim().Equals("null") && !strCity.Trim().Equals("") && !strCity.Trim().Equals("null") && !strArea.Trim().Equals("") && !strArea.Trim().Equals("null"))
                {
                    factSlot = TransactionDatabase.Instance.getFactSlotAddr(strProvince, strCity, strArea);
                }

                string strPlatIdFirst="1";
                // PlatID 7 to 12 gives "2", 13 to 18 gives "3", 19 to 24 gives "4", and anything
                // else keeps "1"; for example PlatID "14" gives "3".
                if (factSlot != 0)
                {
                    if (Convert.ToInt32(RenbeviaParams.Instance.PlatID) > 6 && Convert.ToInt32(RenbeviaParams.Instance.PlatID) <= 12)
                    {
                        strPlatIdFirst = "2";
                    }

                    if (Convert.ToInt32(RenbeviaParams.Instance.PlatID) > 12 && Convert.ToInt32(RenbeviaParams.Instance.PlatID) <= 18)
                    {
                        strPlatIdFirst = "3";
                    }

                    if (Convert.ToInt32(RenbeviaParams.Instance.PlatID) > 18 && Convert.ToInt32(RenbeviaParams.Instance.PlatID) <= 24)
                    {
                        strPlatIdFirst = "4";
                    }
                }

                return factSlot;
            }
            catch (Exception ex)
            {return 0; }
        }


        private void OnCameraMessage(object sender, EargsMessageReceives e)
        {
           

            try
            {
                string msg = e.Message;

                // Only the first two parts are kept, so "A-B-C" gives Barcode "A" and PicPath "B";
                // a message with no '-' sets both to "none".
                string[] arr = msg.Split('-');

                if (arr.Length > 1)
                {
                    Barcode = arr[0];
                    PicPath = arr[1];

                }
                else
                {
                    Barcode = "none";
                    PicPath = "none";
                }
                

            }
            catch (Exception ex)
            {
                Logger.LogError(@"OnCameraMessage", "【PacketInfo】：Catch an exception : " + ex.Message);
            }
        }


        public void sendBarCode(string barcode,string weight)
        {
            try
            {
                string platId = RenbeviaParams.Instance.PlatID;

                string strLoginEmpCode = RenbeviaParams.Instance.LoginEmpCode;

                // JsonEscape keeps quotes, backslashes and control characters in the fields from
                // breaking the hand-built JSON.
                string strBarCodeAndWeight = "{\"ServiceName\":\"PlatScanned\",\"platId\":\"" + JsonEscape(platId) + "\",\"barcode\":\"" + JsonEscape(barcode) + "\",\"weight\":\"" + JsonEscape(weight) + "\",\"workerNumber\":\"" + JsonEscape(strLoginEmpCode) + "\"}";


                // The header is a 4-byte big-endian count of the UTF-8 body's bytes, followed by
                // the UTF-8 body.
                int jsonBodyLength = System.Text.Encoding.UTF8.GetByteCount(strBarCodeAndWeight);
                byte[] bytesLengthOfJson = ToBytes((uint)jsonBodyLength, 4);

                byte[] bytesContent = System.Text.Encoding.UTF8.GetBytes(strBarCodeAndWeight);

                byte[] bytesBarCodeAndWeight = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(bytesLengthOfJson, bytesContent));

                Logger.LogDebug("sendBarCode", strBarCodeAndWeight);

                MessageProClient.Instance.SendContent(bytesBarCodeAndWeight);
                // Only reached when SendContent returns without throwing, so a failed send leaves
                // the previous scan time in place.
                RenbeviaParams.Instance.dtLastScanTime = DateTime.Now;
                // Runs after the send, so the reference parcel is still reported to the server. A
                // zero or negative weight skips the drift check. Any failure in this method,
                // including a non-numeric weight, is caught and logged.
                if (barcode == RenbeviaParams.Instance.stoStandWayBill)
                {
                    double itemWeight = Convert.ToDouble(weight);
                    if (itemWeight > 0)
                      if (isDiffWeightOver((float)itemWeight))
                      {
                         // MessageBox.Show blocks the calling thread until the operator closes the
                         // box.
                         MessageBox.Show("设备误差较大，请重新标定!");
                      }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError(@"sendBarCode", "【PacketInfo】：Catch an exception : " + ex.Message);
            }
        }


        public void sendUserPwd(string userName,string password)
        {
            // Uses the same length-prefixed JSON framing as sendBarCode, but with no try/catch, so
            // a failure in encoding or SendContent reaches the caller; the body is not logged.
            string platId = RenbeviaParams.Instance.PlatID;
            string strUserPwd = "{\"ServiceName\":\"Login\",\"UserName\":\"" + JsonEscape(userName) + "\",\"PassWord\":\"" + JsonEscape(password) + "\",\"platID\":\"" + JsonEscape(platId) + "\"}";

      
            int jsonBodyLength = System.Text.Encoding.UTF8.GetByteCount(strUserPwd);
            byte[] bytesLengthOfJson = ToBytes((uint)jsonBodyLength, 4);

            byte[] bytesContent = System.Text.Encoding.UTF8.GetBytes(strUserPwd);

            byte[] bytesUserPwd = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Concat(bytesLengthOfJson,bytesContent));

            MessageProClient.Instance.SendContent(bytesUserPwd);
        }

        private void OnScaleMessage(object sender, EargsMessageReceives e)
        {
            try
            {
                string msg = e.Message;
                // Example: "0012.50\r\n" becomes "12.50" after GetCleanStr and "12.5" once the
                // next line drops the final character, whatever it is. An empty cleaned string
                // makes Substring throw, which is caught and logged.
                string strWeight = GetCleanStr(msg);
                strWeight = strWeight.Substring(0, strWeight.Length - 1);
                this.Weight = strWeight;
                if (RenbeviaParams.Instance.UserType == "sto")
                {
                    // For user type "sto" a reading under 0.2 is raised to "0.20"; a non-numeric
                    // reading throws here after Weight has already been set to it.
                    if (Convert.ToDouble(this.Weight) < 0.2)
                    {
                        this.Weight = "0.20";
                    }
                }

                // A null or empty Barcode skips IsRightBarCode; it is consulted only when a
                // barcode is present.
                if (this.Barcode == null || this.Barcode.Equals(""))
                { }
                else
                {
                        if (!IsRightBarCode(this.Barcode))
                        {
                            return;
                        }
                }


            }
            catch (Exception ex)
            {
                Logger.LogError(@"OnScaleMessage", "【PacketInfo】：Catch an exception : " + ex.Message);
            }
        }

        private static string JsonEscape(string value)
        {
            if (value == null)
            {
                return "";
            }
            System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    default:
                        if (c < 0x20)
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            return sb.ToString();
        }

        public byte[] ToBytes(uint num, int size)
        {

            // BitConverter uses the machine's byte order; on a little-endian machine Take keeps
            // the low-order size bytes and Reverse puts the most significant first, so 300
            // (0x012C) with size 4 gives 00 00 01 2C. A size below 4 drops high bytes, and a size
            // above 4 still yields only 4 bytes.
            System.Diagnostics.Contracts.Contract.Assume(size <= 4);
            return System.Linq.Enumerable.ToArray(
                System.Linq.Enumerable.Reverse(
                    System.Linq.Enumerable.Take(
                        BitConverter.GetBytes(num), size)));
        }


        /// <summary>
        /// Writes whichever Barcode and Weight were last received, which may come from different
        /// events.
        /// </summary>
        private void updateWeightData()
        {
            // 保存重量到数据库
            TransactionDatabase.Instance.updatePackWeight(this.Barcode, this.Weight);
        }

        private string GetCleanStr(string strWeight)
        {
            string cleanStr = strWeight;
            try
            {
                // When a '\r' sits before the last two characters, everything up to and including
                // the first '\r' is dropped; "a\r0012.50\r\n" leaves "0012.50\r\n".
                if (System.Linq.Enumerable.Contains(cleanStr, '\r'))
                {
                    if (cleanStr.IndexOf('\r') < cleanStr.Length - 2)
                    {
                        cleanStr = cleanStr.Substring(cleanStr.IndexOf('\r') + 1);
                    }
                }

                // Line breaks become '\0' so they can be trimmed from the ends and then removed
                // from the middle.
                cleanStr = cleanStr.Replace('\r', '\0');
                cleanStr = cleanStr.Replace('\n', '\0');

                if (cleanStr.Contains("."))
                {
                    // Parsing the integer part with Convert.ToInt32 removes leading zeros, so
                    // "0012.50" becomes "12.50"; a non-numeric integer part throws, and the raw
                    // input is returned unchanged.
                    string strOne = cleanStr.Substring(0,cleanStr.IndexOf('.'));
                    string strTwo = Convert.ToInt32(strOne).ToString();
                    cleanStr = strTwo + cleanStr.Substring(cleanStr.IndexOf('.'));
                }

                cleanStr = cleanStr.Trim('\0');
                cleanStr = cleanStr.Replace("\0", "");

                return cleanStr;
            }
            catch (Exception ex)
            {
                Logger.LogError(@"GetCleanStr", "【GetCleanStr】：Catch an exception : " + ex.Message);
                return strWeight;
            }
        }


        private bool IsRightBarCode(string barCode)
        {
            bool isRight = true;

            try
            {
                //过滤包含noread的单号
                if (barCode.Contains("noread"))
                {
                    // The match is case-sensitive, so "NOREAD" is not filtered here.
                    return false;
                }

                // Any user type other than sto or qualavia accepts every barcode that gets past the
                // "noread" filter. Any exception rejects the barcode.
                if (RenbeviaParams.Instance.UserType=="sto")
                {
                    isRight = CheckBarCodeSTO(barCode);
                }

                if (RenbeviaParams.Instance.UserType == "qualavia")
                {
                    isRight = CheckBarCodeQualaVia(barCode);
                }

                return isRight;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        //按单号长度和前三位核对
        private bool CheckBarCodeQualaVia(string barCode)
        {
            try
            {
                // A barcode passes only when it is exactly 12 characters and its first three
                // characters equal a string in ArListBarRule; "ABC123456789" needs "ABC", and an
                // empty rule list rejects every barcode.
                if (barCode.Length != 12)
                {
                    return false;
                }

                string codeChe = barCode.Substring(0,3);
                if (!ArListBarRule.Contains(codeChe))
                {
                    return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        private bool CheckBarCodeSTO(string barCode)
        {
            // Every barcode that reaches this check is accepted.
            return true;
        }


        private bool CheckNumberSTO(string strPreTen, string flagBit)
        {
            // Weights the first nine digits by 7, 9, 5, 3, 2, 4, 6, 8, 9 and takes the sum mod 11;
            // remainder 0 gives 5, 1 gives 0, otherwise 11 minus the remainder, compared as text
            // with flagBit. For "123456789" the sum is 273, 273 mod 11 is 9, so the expected digit
            // is "2". Fewer than nine characters or a non-digit returns false.
            int temp = 0;
            try
            {
                char[] cc = strPreTen.ToCharArray();
                int sum = Convert.ToInt32(cc[0].ToString()) * 7 + Convert.ToInt32(cc[1].ToString()) * 9 +
                          Convert.ToInt32(cc[2].ToString()) * 5 + Convert.ToInt32(cc[3].ToString()) * 3 +
                          Convert.ToInt32(cc[4].ToString()) * 2 + Convert.ToInt32(cc[5].ToString()) * 4 +
                          Convert.ToInt32(cc[6].ToString()) * 6 + Convert.ToInt32(cc[7].ToString()) * 8 +
                          Convert.ToInt32(cc[8].ToString()) * 9;

                int yv = sum%11;
                temp = yv;

                if (yv == 0)
                {
                    temp = 5;
                }
                else if (yv == 1)
                {
                    temp = 0;
                }
                else
                {
                    temp = 11 - yv;
                }

                if (temp.ToString() == flagBit)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }


        //是否是数字
        protected bool isNumeric(string message)
        {
            // \d also accepts non-ASCII Unicode digits and $ allows one trailing "\n"; an empty
            // string fails and null throws.
            Regex rex = new Regex(@"^\d+$");
            if (rex.IsMatch(message))
            {
                return true;
            }
            return false;
        }

        public void ShutDown()
        {
            // Removes one subscription per handler, matching one Init call.
            MessageProSerialPort.Instance.OnMessageEvent -= OnScaleMessage;
            MessageProClient.Instance.OnMessageEvent -= OnCameraMessage;
        }


        /// <summary>
        /// 称重误差是否过大
        /// </summary>
        /// <param name="curWeight"></param>
        /// <returns></returns>
        public bool isDiffWeightOver(float curWeight)
        {
            bool res = false;
            try
            {
                // Returns true only when the gap to stoStandWeight is strictly larger than
                // stoStandDiff: with a standard of 1.00 and a limit of 0.05, a reading of 1.06
                // gives 0.06 and returns true, while 1.04 does not. Any exception yields false.
                float stdWei= RenbeviaParams.Instance.stoStandWeight;

                float diff= stdWei - curWeight;

                if (Math.Abs(diff) > RenbeviaParams.Instance.stoStandDiff)
                {
                    res = true;
                }


            }
            catch (Exception ex)
            {
            }

            return res;


        }
    }
}
