namespace DalnoTia.Modules.Quote.Model
{
    /// <summary>
    /// Lifecycle of a worker; Waiting is the default value.
    /// </summary>
    public enum EWorkerStatus
    {
        /// <summary>
        /// 等待 
        /// </summary>
        Waiting,
        /// <summary>
        /// 执行中
        /// </summary>
        Running,
        /// <summary>
        /// 完成
        /// </summary>
        Complete,
    }
}
