/*
 * Sits between callers and PacketInfoDao. Each method forwards to the DAO and turns any exception,
 * whether from configuration, connecting or SQL, into a log line and a return of 0. Callers never
 * see exceptions from these calls, but they cannot tell a failure from a genuine zero.
 */
using System;
using AlleRel.Common.Log;
using AlleRel.Database.Beans;
using AlleRel.Database.Dao;

namespace AlleRel.Transaction.Impl
{
    /// <summary>
    /// 数据库事务：出错时记录日志并返回 0
    /// </summary>
    public class TransactionDatabase
    {
        private static TransactionDatabase instance;
        public static TransactionDatabase Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TransactionDatabase();
                }
                return instance;
            }
        }

        /// <summary>
        /// One DAO serves the shared instance; it holds no connection between calls.
        /// </summary>
        private readonly PacketInfoDao packetInfoDao = new PacketInfoDao();

        private TransactionDatabase()
        {
        }

        // 按省、市、区/县查格口号，没有时返回 0
        public int getFactSlotAddr(string strProvince, string strCity, string strArea)
        {
            try
            {
                return packetInfoDao.GetFactSlot(strProvince, strCity, strArea);
            }
            catch (Exception ex)
            {
                Logger.LogError("getFactSlotAddr", "【TransactionDatabase】：Catch an exception : " + ex.Message);
                // 0 is also the answer for an unknown address, so a lookup error and a missing row
                // give the same slot.
                return 0;
            }
        }

        // 返回更新的行数
        public int updatePackWeight(string barcode, string weight)
        {
            try
            {
                return packetInfoDao.UpdateWeight(barcode, weight);
            }
            catch (Exception ex)
            {
                Logger.LogError("updatePackWeight", "【TransactionDatabase】：Catch an exception : " + ex.Message);
                // 0 here means either that no packet_info row had that barcode or that the update
                // failed.
                return 0;
            }
        }

        // 返回写入的行数，失败时 0（调用者留待重试）
        public int RecordPacketInfo(BeanPacketInfo packetInfo)
        {
            try
            {
                return packetInfoDao.Insert(packetInfo);
            }
            catch (Exception ex)
            {
                Logger.LogError("RecordPacketInfo", "【TransactionDatabase】：Catch an exception : " + ex.Message);
                return 0;
            }
        }
    }
}
