namespace AlleRel.HttpClient
{
    /// <summary>
    /// 文件下载事件处理，注册进度条显示控制
    /// </summary>
    /// <param name="e"></param>
    public delegate void DownloadProgressChangedEventHandler(DownloadEventArgs e);
}
