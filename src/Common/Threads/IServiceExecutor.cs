namespace AlleRel.Common.Threads
{
    /// <summary>
    /// 服务执行器
    /// </summary>
    public interface IServiceExecutor
    {
        /// <summary>
        /// 执行服务
        /// </summary>
        /// <param name="task"></param>
        /// <returns> 0 成功加入任务队列 </returns>
        ///<returns> 1 开始服务任务 </returns>
        ///<returns> 2 已取消服务任务</returns>
        ///<returns> 3 异常引起的失败！</returns>
        int Execute(IServiceTask task);

        /// <summary>
        /// 按名称查找执行中的任务，没有时返回 null
        /// </summary>
        IServiceTask GetTaskByName(string taskName);
    }
}
