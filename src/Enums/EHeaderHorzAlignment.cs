/*
 * Members run from 0 to 3, and HeaderItemModel converts them to HorzAlignment by number.
 */
namespace DalnoTia.Modules.Quote.Enums
{
    /// <summary>
    /// 表头列的水平对齐
    /// </summary>
    public enum EHeaderHorzAlignment
    {
        Default,
        Near,
        Center,
        Far,
    }
}
