using System.Collections.Generic;
using System.Windows.Forms;
using BriviVik.Modules.Common.Model;
using DalnoTia.Modules.Quote.View.SubItems;

namespace DalnoTia.Modules.Quote.View.Setting
{
    /// <summary>
    /// 表头模板设置
    /// </summary>
    public class HeaderTemplateSettings : UserControl
    {
        public HeaderTemplateSettings(List<HeaderTemplateModel> templates, List<HeaderItemModel> allItems)
        {
        }

        public void InitGUI(string templateName, EHeaderTemplateType type)
        {
        }
    }
}
