/*
 * A single-field struct; copying it copies only the reference to the event arguments.
 */
using TBControls.TableControl.Element;

namespace DalnoTia.Modules.Quote.Utils
{
    /// <summary>
    /// 单元格样式事件的包装，供着色方法按引用传递
    /// </summary>
    public struct UtilsEvent
    {
        public RowCellStyleEventArgs e;
    }
}
