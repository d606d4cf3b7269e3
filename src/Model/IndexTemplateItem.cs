using System;
using BriviVik.Modules.Model.Templates;

namespace DalnoTia.Modules.Quote.Model
{
    /// <summary>
    /// 指标模板
    /// </summary>
    public class IndexTemplateItem : TemplateBase
    {
        public override string Type { get; set; } = "IndexTemplateItem";

        public IndexTemplateItem()
        {
            Id = Guid.NewGuid();
        }
    }
}
