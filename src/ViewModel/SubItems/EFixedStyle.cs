/*
 * Column pinning choices: none, left edge or right edge.
 */
namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 列的固定方式
    /// </summary>
    public enum EFixedStyle
    {
        None,
        Left,
        Right,
    }
}
