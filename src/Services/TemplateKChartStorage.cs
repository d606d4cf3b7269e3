/*
 * Stores K-line chart templates as XML files keyed by template Id, giving TemplateStorageBase the
 * path rule and the loader it relies on.
 */
using System.Linq;
using System.Threading.Tasks;
using BriviVik.Common;
using BriviVik.Common.Quote;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Model;

namespace DalnoTia.Modules.Quote.Services
{
    public class TemplateKChartStorage : TemplateStorageBase<KChartTemplateItem>
    {
        public TemplateKChartStorage()
            : base("K线模板持久化：") { }
        
        protected override string CreateFilePathFromTemplate(KChartTemplateItem tmpl)
        {
            // The path depends only on the Id passed through ToPathString, so saving a template
            // overwrites the file of any template sharing that Id.
            return QuotesConfigs.Templates.GetKChartTemplateFilePathById(((DataBase)tmpl).Id.ToPathString());
        }
        protected override Task<System.Collections.Generic.IEnumerable<PathTemplate>> LoadFromStorage()
        {
            // A file that fails to deserialize as KChartTemplateItem becomes null and is filtered
            // out with the disabled ones; ToArray forces all reads before the task is returned.
            return Task.FromResult(QuotesConfigs.Templates.EnumerateAllKChartTemplateFilePaths()
                .Select(x => Serializer.XmlDeserializerFromFile<KChartTemplateItem>(x) is KChartTemplateItem t ? new PathTemplate(x, t) : null)
                .Where(x => x != null && x.Template.Enable)
                .ToArray()
                .AsEnumerable());
        }
    }
}
