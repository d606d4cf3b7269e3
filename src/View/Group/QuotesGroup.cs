/*
 * Base page holding one quote table set by subclasses; saving workspace settings forwards to it
 * and does nothing while it is null.
 */
using BriviVik.Modules.Common.Forms;

namespace DalnoTia.Modules.Quote.View.Group
{
    /// <summary>
    /// 含一个行情报价的组合页
    /// </summary>
    public class QuotesGroup : BaseUserControl
    {
        public Quotes Quotes { get; protected set; }

        /// <summary>
        /// 保存内含报价的工作区设置
        /// </summary>
        public void SaveWorkspaceSetting(string workspaceName)
        {
            Quotes?.SaveWorkspaceSetting(workspaceName);
        }
    }
}
