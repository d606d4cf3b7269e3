using System;
using System.Xml.Serialization;
using DalnoTia.Modules.Quote.Services;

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
        /// 复制一列
        /// </summary>
        public TemplateColumnItem(TemplateColumnItem source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));

            Caption = source.Caption;
            FieldName = source.FieldName;
            Source = source.Source;
            visibleIndex = source.visibleIndex;
            IsVisible = source.IsVisible;
            Width = source.Width;
        }

        /// <summary>
        /// 列以字段名区分
        /// </summary>
        [XmlIgnore]
        public string Id => FieldName;

        public string Caption { get; set; }

        public string FieldName { get; set; }

        public ColumnSource Source { get; set; }

        [XmlAttribute]
        public int visibleIndex;

        [XmlIgnore]
        public int VisibleIndex
        {
            get => visibleIndex;
            set => visibleIndex = value;
        }

        public bool IsVisible { get; set; } = true;

        public int Width { get; set; }

        /// <summary>
        /// 指标列
        /// </summary>
        [XmlIgnore]
        public bool IsIndex => Source == ColumnSource.IndexQuote;
    }
}
