using System;

namespace DalnoTia.Modules.Quote.Model
{
    /// <summary>
    /// 按品种、交易所或分类关联的K线模板
    /// </summary>
    public class KChartRelationItem
    {
        public Guid KChartTemplateId { get; set; }
    }
}
