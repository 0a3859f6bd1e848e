using System;

namespace AlleRel.HttpClient
{
    // 文件上传进度事件参数
    public class UploadEventArgs : EventArgs
    {
    }
}
