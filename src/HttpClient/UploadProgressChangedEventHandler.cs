namespace AlleRel.HttpClient
{
    /// <summary>
    /// 文件上传事件，注册进度条显示控制
    /// </summary>
    /// <param name="e"></param>
    public delegate void UploadProgressChangedEventHandler(UploadEventArgs e);
}
