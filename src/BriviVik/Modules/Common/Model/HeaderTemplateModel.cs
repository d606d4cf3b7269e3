/*
 * Models a header template as an ordered list of column descriptions. HeaderItemModel holds one
 * column's binding, caption, layout and sort state. HeaderTemplateModel owns the list, renumbers
 * Index from list position, and copies itself together with its columns so that an edited copy
 * leaves the original untouched.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DalnoTia.Modules.Quote.Enums;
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
        /// <summary>
        /// Main constructor. The optional arguments default to no width limit, width 0, best fit
        /// allowed, filtering off and no sort.
        /// </summary>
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

        public HeaderItemModel()
        {
        }

        /// <summary>
        /// 期货报价（FuturesQuotes）的列：标题、字段、列名、位置、对齐、固定、可见与最大宽度
        /// </summary>
        public HeaderItemModel(string headerCaption, string fieldName, string headerName, int index, EHeaderHorzAlignment headerHAlign, EFixedStyle fixedStyle, bool isVisible, int maxWidth)
        {
            // Unlike the main constructor, this one leaves Source, Width and SortOrder at their
            // type defaults, and AllowBestFit and AllowFilter false.
            HeaderCaption = headerCaption;
            FieldName = fieldName;
            HeaderName = headerName;
            Index = index;
            // The cast goes through int, so each EHeaderHorzAlignment member maps to the
            // HorzAlignment member with the same number (Default 0, Near 1, Center 2, Far 3).
            HeaderHAlign = (HorzAlignment)(int)headerHAlign;
            FixedStyle = fixedStyle;
            IsVisible = isVisible;
            MaxWidth = maxWidth;
        }

        public string HeaderCaption { get; set; }

        public string FieldName { get; set; }

        public ColumnSource Source { get; set; }

        public string HeaderName { get; set; }

        public int Index { get; set; }

        public HorzAlignment HeaderHAlign { get; set; }

        public EFixedStyle FixedStyle { get; set; }

        public bool IsVisible { get; set; }

        public int MaxWidth { get; set; }

        public int Width { get; set; }

        public bool AllowBestFit { get; set; }

        public bool AllowFilter { get; set; }

        public SortOrder SortOrder { get; set; }

        /// <summary>
        /// Every member is a string, enum, int or bool, so the memberwise copy shares nothing that
        /// can be changed through the original.
        /// </summary>
        public HeaderItemModel Clone() => (HeaderItemModel)MemberwiseClone();
    }

    /// <summary>
    /// 表头模板：一组列
    /// </summary>
    public class HeaderTemplateModel
    {
        public string TemplateName { get; set; }

        public bool IsSystem { get; set; }

        public List<HeaderItemModel> HeaderItems { get; set; } = new List<HeaderItemModel>();

        /// <summary>显示的标题（空时为模板名）</summary>
        public string TemplateTitle
        {
            // A null or empty stored title falls back to TemplateName, so setting "" makes the
            // name the title again.
            get => string.IsNullOrEmpty(templateTitle) ? TemplateName : templateTitle;
            set => templateTitle = value;
        }

        private string templateTitle;

        public bool IsDefault { get; set; }

        /// <summary>按列顺序重编 Index</summary>
        public void ResetIndex()
        {
            // Makes Index equal to list position (0, 1, 2, …). Call it after inserting, removing
            // or reordering HeaderItems.
            for (var i = 0; i < HeaderItems.Count; i++)
            {
                HeaderItems[i].Index = i;
            }
        }

        /// <summary>深复制（各列也复制）</summary>
        public object Clone()
        {
            var copy = (HeaderTemplateModel)MemberwiseClone();
            // Replaces the shared list with copies of each column. Without this line, the copy and
            // the original would edit the same HeaderItemModel objects.
            copy.HeaderItems = HeaderItems.Select(x => x.Clone()).ToList();
            return copy;
        }
    }
}
