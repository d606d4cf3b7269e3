using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using TBControls.TableControl.Element;

namespace BriviVik.Modules.Common.Model
{
    /// <summary>
    /// 表头模板的一列
    /// </summary>
    public class HeaderItemModel
    {
        public HeaderItemModel(string headerCaption, string fieldName, ColumnSource source, string headerName, int index, HorzAlignment headerHAlign,
            EFixedStyle fixedStyle, bool isVisible, int maxWidth = 0, int width = 0, bool allowBestFit = true, bool allowFilter = false, SortOrder sortOrder = SortOrder.None)
        {
            HeaderCaption = headerCaption;
            FieldName = fieldName;
            Source = source;
            HeaderName = headerName;
            Index = index;
            HeaderHAlign = headerHAlign;
            FixedStyle = fixedStyle;
            IsVisible = isVisible;
            MaxWidth = maxWidth;
            Width = width;
            AllowBestFit = allowBestFit;
            AllowFilter = allowFilter;
            SortOrder = sortOrder;
        }

        public string HeaderCaption { get; }

        public string FieldName { get; }

        public ColumnSource Source { get; }

        public string HeaderName { get; }

        public int Index { get; set; }

        public HorzAlignment HeaderHAlign { get; set; }

        public EFixedStyle FixedStyle { get; }

        public bool IsVisible { get; }

        public int MaxWidth { get; }

        public int Width { get; }

        public bool AllowBestFit { get; }

        public bool AllowFilter { get; }

        public SortOrder SortOrder { get; }
    }

    /// <summary>
    /// 表头模板：一组列
    /// </summary>
    public class HeaderTemplateModel
    {
        public string TemplateName { get; set; }

        public bool IsSystem { get; set; }

        public List<HeaderItemModel> HeaderItems { get; set; } = new List<HeaderItemModel>();
    }
}
