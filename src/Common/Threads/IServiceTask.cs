namespace AlleRel.Common.Threads
{
    using System;

    /// <summary>
    /// 针对需要线程异步执行的服务，所有服务需继承该接口
    /// </summary>
    public interface IServiceTask
    {
        /// <summary>
        /// 执行过程中异常，处理接口，在run方法中抛出异常，触发事件通知收听者，收听者进行异常处理
        /// </summary>
        event EventHandler<ServiceTaskEndEventArgs> OnServiceTaskEndHandler;

        /// <summary>
        /// 启动ServiceTask进行异步操作
        /// </summary>
        /// <returns></returns>
        int StartTask();

        /// <summary>
        /// 内核启用线程，开始执行服务实现,
        /// 该方法由IServiceExecutor接口实现类调用
        /// </summary>
        void Run();

        /// <summary>
        /// 异步取消任务
        /// </summary>
        /// <returns></returns>
        int CancelTask();

        /// <summary>
        /// 任务是否正在执行中
        /// </summary>
        bool IsRunning { get; }

        /// <summary>
        /// 任务是否取消
        /// </summary>
        bool IsCanceled { get; }

        /// <summary>
        /// 获得任务名称
        /// </summary>
        string GetTaskName();

        /// <summary>
        /// 设置任务名称
        /// </summary>
        void SetTaskName(string taskName);
    }
}
