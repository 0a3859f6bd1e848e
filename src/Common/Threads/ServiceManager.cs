/*
 * Gives shared access to one ServiceExecutor, created with the lazily built instance, so every
 * task started through CurrentExecutor lands in the same registry.
 */
namespace AlleRel.Common.Threads
{
    /// <summary>
    /// 服务管理：持有当前执行器，查询任务状态
    /// </summary>
    public class ServiceManager
    {
        private static ServiceManager instance;
        public static ServiceManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ServiceManager();
                }
                return instance;
            }
        }

        private readonly IServiceExecutor currentExecutor = new ServiceExecutor();

        private ServiceManager()
        {
        }

        public IServiceExecutor CurrentExecutor
        {
            get { return currentExecutor; }
        }

        // 任务已交给执行器且 Run 尚未返回
        public bool IsTaskRunning(string taskName)
        {
            // This checks the executor's registry, so it is true from submission until Run
            // returns. That span is slightly wider than the task's own IsRunning flag, which Run
            // sets itself.
            return currentExecutor.GetTaskByName(taskName) != null;
        }
    }
}
