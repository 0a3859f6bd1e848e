/*
 * Runs the station's SQL against packet_info and fact_slot_addr through ADO.NET's provider
 * factory, so the Provider name in configuration chooses the driver. Every public call opens its
 * own connection, runs one command and disposes both. Errors from configuration, connecting or SQL
 * all propagate to the caller.
 */
using System;
using System.Configuration;
using System.Data.Common;
using AlleRel.Common.Config;
using AlleRel.Database.Beans;

namespace AlleRel.Database.Dao
{
    /// <summary>
    /// 包裹与格口表的 SQL，连接取自 Database 配置节的 Mysql 节点，值全部作为参数 @p0, @p1 ...
    /// </summary>
    public class PacketInfoDao
    {
        private DbConnection OpenConnection()
        {
            // The Database section is read on each call, so each new connection uses the
            // connection string currently in configuration.
            ConfigSectionDatabase config = (ConfigSectionDatabase)ConfigurationManager.GetSection("Database");
            DbConnection conn = DbProviderFactories.GetFactory(config.Mysql.Provider).CreateConnection();
            conn.ConnectionString = config.Mysql.ConnectionStrCamera;
            conn.Open();
            return conn;
        }

        private static DbCommand CreateCommand(DbConnection conn, string sql, params object[] values)
        {
            DbCommand cmd = conn.CreateCommand();
            cmd.CommandText = sql;
            for (int i = 0; i < values.Length; i++)
            {
                DbParameter param = cmd.CreateParameter();
                // Values bind by position: the i-th value becomes @pi, so the SQL must use @p0,
                // @p1 and so on to match the argument order. UpdateWeight writes @p1 before @p0 in
                // its SQL but passes barcode first, so barcode is @p0.
                param.ParameterName = "@p" + i;
                // A null value is stored as DBNull.Value, because ADO.NET sends DBNull, not null,
                // as SQL NULL.
                param.Value = values[i] ?? DBNull.Value;
                cmd.Parameters.Add(param);
            }
            return cmd;
        }

        private int ExecuteNonQuery(string sql, params object[] values)
        {
            using (DbConnection conn = OpenConnection())
            using (DbCommand cmd = CreateCommand(conn, sql, values))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        // 没有该地址时返回 0
        public int GetFactSlot(string province, string city, string area)
        {
            using (DbConnection conn = OpenConnection())
            using (DbCommand cmd = CreateCommand(conn, "SELECT slot FROM fact_slot_addr WHERE province = @p0 AND city = @p1 AND area = @p2", province, city, area))
            {
                object slot = cmd.ExecuteScalar();
                // ExecuteScalar returns null when no row matches and DBNull when the slot column
                // is NULL; both map to 0. With several matching rows, the first returned row's
                // slot is used.
                return slot == null || slot == DBNull.Value ? 0 : Convert.ToInt32(slot);
            }
        }

        public int UpdateWeight(string barcode, string weight)
        {
            return ExecuteNonQuery("UPDATE packet_info SET weight = @p1 WHERE barcode = @p0", barcode, weight);
        }

        public int Insert(BeanPacketInfo info)
        {
            return ExecuteNonQuery("INSERT INTO packet_info (barcode, weight, pic_path, plat_id, scan_time) VALUES (@p0, @p1, @p2, @p3, @p4)",
                info.Barcode, info.Weight, info.PicPath, info.PlatID, info.ScanTime);
        }
    }
}
