namespace DalnoTia.Modules.Quote.Interface
{
    /// <summary>
    /// Which context a quote view is shown in; Normal is the default value.
    /// </summary>
    public enum QuoteScene 
    {
        /// <summary>
        /// 默认场景
        /// </summary>
        Normal,
        /// <summary>
        /// 指标分组
        /// </summary>
        IndexGroup,
        /// <summary>
        /// 指标成分
        /// </summary>
        IndexMember,
    }
}
