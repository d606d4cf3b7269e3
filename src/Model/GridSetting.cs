/*
 * Holds a board grid's index groups and its column layout. TemplateLayout is XmlIgnore, so XML
 * serialization writes only IndexGroups, and a deserialized instance starts with a new empty
 * TemplateLayout.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using BriviVik.Modules.Model.Quote;

namespace DalnoTia.Modules.Quote.Model
{
    public class GridSetting
    {
        public GridSetting()
        {
            IndexGroups = new List<QuotesIndexSettingGroup>();
        }

        /// <summary>
        /// 多个指标集合
        /// </summary>
        public List<QuotesIndexSettingGroup> IndexGroups { get; set; }

        [XmlIgnore]
        public TemplateLayout TemplateLayout { get; set; } = new TemplateLayout();
    }
}
