namespace DalnoTia.Modules.Quote.Common
{
    /// <summary>
    /// 字号：x0 最大，x4 最小
    /// </summary>
    public enum TBFontSize
    {
        x0,
        x1,
        x2,
        x3,
        x4,
    }
}
