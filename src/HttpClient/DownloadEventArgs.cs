using System;

namespace AlleRel.HttpClient
{
    // 文件下载进度事件参数
    public class DownloadEventArgs : EventArgs
    {
    }
}
