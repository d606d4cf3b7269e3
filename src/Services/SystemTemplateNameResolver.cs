/*
 * Shared NameResolverBase that uses the base title "报价模板" to name quote templates.
 */
using BriviVik.Base;

namespace DalnoTia.Modules.Quote.Services
{
    public class SystemTemplateNameResolver : NameResolverBase
    {
        private SystemTemplateNameResolver() : base("报价模板")
        {

        }

        public static readonly SystemTemplateNameResolver Instance = new SystemTemplateNameResolver();
    }
}
