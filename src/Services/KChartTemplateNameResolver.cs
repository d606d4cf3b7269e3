/*
 * Shared NameResolverBase that uses the base title "K线模板" to name K-line templates.
 */
using BriviVik.Base;

namespace DalnoTia.Modules.Quote.Services
{
    public class KChartTemplateNameResolver : NameResolverBase
    {
        private KChartTemplateNameResolver() : base("K线模板")
        {

        }

        public static readonly KChartTemplateNameResolver Instance = new KChartTemplateNameResolver();
    }
}
