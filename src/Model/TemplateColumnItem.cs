/*
 * Describes one grid column of a template: its field, caption, source, position, width, alignment,
 * fixing and sort order. It can be filled from a live grid column's state or copied from another
 * item. It is serialized with XmlSerializer, and the XmlIgnore and XmlAttribute marks decide what
 * gets written.
 */
using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using TBControls.TableControl.Element;

namespace DalnoTia.Modules.Quote.Model
{
    /// <summary>
    /// 模板中的一列：字段、标题、来源、位置、宽度与排序
    /// </summary>
    public class TemplateColumnItem
    {
        public TemplateColumnItem()
        {
        }

        /// <summary>
        /// 表格的一列当前的样子
        /// </summary>
        public TemplateColumnItem(string caption, string fieldName, EColumnSource source, int visibleIndex, HorzAlignment headerHAlign, EFixedStyle fixedStyle,
            bool isVisible, int maxWidth, int width, bool allowBestFit, bool lockWidth, SortOrder sortOrder)
        {
            Caption = caption;
            FieldName = fieldName;
            // Casts by numeric value, so EColumnSource and ColumnSource members must keep matching
            // values.
            Source = (ColumnSource)source;
            this.visibleIndex = visibleIndex;
            HeaderHAlign = headerHAlign;
            FixedStyle = fixedStyle;
            IsVisible = isVisible;
            MaxWidth = maxWidth;
            Width = width;
            AllowBestFit = allowBestFit;
            SortOrder = sortOrder;
        }

        /// <summary>
        /// 复制一列
        /// </summary>
        public TemplateColumnItem(TemplateColumnItem source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            // Copies member by member, including the raw visibleIndex field.
            Caption = source.Caption;
            FieldName = source.FieldName;
            Source = source.Source;
            visibleIndex = source.visibleIndex;
            IsVisible = source.IsVisible;
            Width = source.Width;
            HeaderHAlign = source.HeaderHAlign;
            FixedStyle = source.FixedStyle;
            MaxWidth = source.MaxWidth;
            AllowBestFit = source.AllowBestFit;
            AllowFilter = source.AllowFilter;
            SortOrder = source.SortOrder;
        }

        /// <summary>
        /// 列以字段名区分
        /// </summary>
        [XmlIgnore]
        public string Id => FieldName;

        public string Caption { get; set; }

        public string FieldName { get; set; }

        public ColumnSource Source { get; set; }

        /// <summary>
        /// XmlSerializer writes this public field as an attribute. The VisibleIndex property is
        /// ignored by the serializer and only wraps the field, so the value is stored once.
        /// </summary>
        [XmlAttribute]
        public int visibleIndex;

        [XmlIgnore]
        public int VisibleIndex
        {
            get => visibleIndex;
            set => visibleIndex = value;
        }

        /// <summary>
        /// New columns are visible and allow best fit unless set otherwise.
        /// </summary>
        public bool IsVisible { get; set; } = true;

        public int Width { get; set; }

        public HorzAlignment HeaderHAlign { get; set; }

        public EFixedStyle FixedStyle { get; set; }

        public int MaxWidth { get; set; }

        public bool AllowBestFit { get; set; } = true;

        public bool AllowFilter { get; set; }

        public SortOrder SortOrder { get; set; }

        /// <summary>
        /// 指标列
        /// </summary>
        [XmlIgnore]
        public bool IsIndex => Source == ColumnSource.IndexQuote;
    }
}
