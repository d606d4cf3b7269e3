namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// Whether an operation runs as a batch or overlays onto existing data.
    /// </summary>
    public enum ExecMode
    {
        /// <summary>
        /// 批量执行
        /// </summary>
        Batch,
        /// <summary>
        /// 叠加执行
        /// </summary>
        Overlay,
    }
}
