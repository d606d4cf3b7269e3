/*
 * Column layout for a template, with an edition number stored as an XML attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using BriviVik.Modules.Common.Model;

namespace DalnoTia.Modules.Quote.Model
{
    public class TemplateLayout
    {
        public TemplateLayout()
        {
            Columns = new List<TemplateColumnItem>();
        }

        public TemplateLayout(long edition, List<TemplateColumnItem> columns)
        {
            Edition = edition;
            Columns = columns;
        }

        [XmlAttribute]
        public long Edition { get; set; }

        /// <summary>
        /// TemplateColumnItem 是 ColumnItemBase 的子类
        /// </summary>
        public List<TemplateColumnItem> Columns { get; set; }

        /// <summary>
        /// Replaces Columns with a new sorted list and throws if Columns is null.
        /// </summary>
        public void SelfTidyColumns()
        {
            Columns = TidyColumns(Columns);
        }

        // 考虑安全 明确 入参
        public static List<TemplateColumnItem> TidyColumns(IEnumerable<TemplateColumnItem> columns)
        {
            if (columns == null)
                throw new ArgumentNullException(nameof(columns));

            // Visible columns sort ahead of hidden ones, and their relative order is kept because
            // LINQ ordering is stable. VisibleIndex is then renumbered from zero on the same
            // column objects. For example, [A hidden, B visible, C visible] becomes [B, C, A] with
            // indexes 0, 1, 2.
            var result = columns.OrderByDescending(x => x.IsVisible).ToList();
            for (int i = 0; i < result.Count; i++)
            {
                result[i].VisibleIndex = i;
            }
            return result;  //返回
        }
    }
}
