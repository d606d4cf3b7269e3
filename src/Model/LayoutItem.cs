/*
 * Describes a board layout: the board, its grid settings and a link to its system template.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using BriviVik.Modules.Common.Model;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Templates;

namespace DalnoTia.Modules.Quote.Model
{
    public class LayoutItem : LayoutBase
    {
        public LayoutItem()
        {
            Board = new QuotesType();
            Link = new SystemTemplateLink();
            Grid = new GridSetting();
        }
        public QuotesType Board { get; set; }

        public GridSetting Grid { get; set; }
        /// <summary>
        /// Reads and writes the grid's TemplateLayout columns directly, so it throws if Grid is
        /// null. Neither this property nor GridSetting.TemplateLayout is serialized, so column
        /// order set here is not written to XML.
        /// </summary>
        [XmlIgnore]
        public List<TemplateColumnItem> Columns
        {            //只操作字段排序 不用保存
            get
            {
                return Grid.TemplateLayout.Columns;
            }
            set
            {
                Grid.TemplateLayout.Columns = value;
            }
        }
        /// <summary>
        /// The resolved template is not serialized; only Link is.
        /// </summary>
        [XmlIgnore]
        public SystemTemplateItem SysTemplate { get; set; }

        public SystemTemplateLink Link { get; set; }

        public override string Type { get; set; } = "LayoutItem";
    }
}
