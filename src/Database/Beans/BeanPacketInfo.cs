/*
 * Data holder for one packet row; PacketInfoDao.Insert maps its five properties in order to the
 * columns, with Weight kept as text.
 */
using System;

namespace AlleRel.Database.Beans
{
    /// <summary>
    /// 一条包裹记录（表 packet_info）
    /// </summary>
    public class BeanPacketInfo
    {
        public string Barcode { get; set; }
        public string Weight { get; set; }
        public string PicPath { get; set; }
        public string PlatID { get; set; }
        public DateTime ScanTime { get; set; }
    }
}
