/*
 * Holds a list of KChart relation items as a template record. Each new instance gets a random Id,
 * but CreateDefault always uses the same fixed Id, so the default relation set keeps one identity
 * across saves.
 */
using System;
using System.Collections.Generic;
using BriviVik.Modules.Model.Templates;

namespace DalnoTia.Modules.Quote.Model
{
    public class KChartTemplateRelation : TemplateBase
    {
        private static readonly Guid DefaultId = Guid.Parse("{2B34914E-05D4-40AD-B9B9-AD45CB2884BF}");

        public override string Type { get; set; } = "KChartTemplateRelation";

        public List<KChartRelationItem> Relations { get; set; } = new List<KChartRelationItem>();


        public KChartTemplateRelation()
        {
            Id = Guid.NewGuid();
        }

        public static KChartTemplateRelation CreateDefault()
        {
            return new KChartTemplateRelation
            {
                Id = DefaultId
            };
        }
    }
}
