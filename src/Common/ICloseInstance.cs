namespace AlleRel.Common
{
    /// <summary>
    /// ICloseInstance 标识，用于关闭通讯通道
    /// </summary>
    public interface ICloseInstance
    {
        /// <summary>
        /// 关闭通讯通道
        /// </summary>
        void Close();
    }
}
