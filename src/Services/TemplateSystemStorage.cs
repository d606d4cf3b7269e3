/*
 * Stores system quote templates as XML files, one per template Id, providing the file naming and
 * bulk loading that TemplateStorageBase uses.
 */
using System.Linq;
using System.Threading.Tasks;
using BriviVik.Common;
using BriviVik.Common.Quote;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Model;

namespace DalnoTia.Modules.Quote.Services
{
    public class TemplateSystemStorage : TemplateStorageBase<SystemTemplateItem>
    {
        public TemplateSystemStorage()
            : base("报价模板持久化：") { }
        
        protected override string CreateFilePathFromTemplate(SystemTemplateItem tmpl)
        {
            // The file location is derived only from the template Id converted by ToPathString.
            return QuotesConfigs.Templates.GetSystemTemplateFilePathById(((DataBase)tmpl).Id.ToPathString());
        }
        protected override Task<System.Collections.Generic.IEnumerable<PathTemplate>> LoadFromStorage()
        {
            // Every enumerated file is read here, before the completed task is returned; only
            // results that deserialize to SystemTemplateItem and have Enable set are kept.
            return Task.FromResult(QuotesConfigs.Templates.EnumerateAllSystemTemplateFilePaths()
                .Select(x => Serializer.XmlDeserializerFromFile<SystemTemplateItem>(x) is SystemTemplateItem t ? new PathTemplate(x, t) : null)
                .Where(x => x != null && ((TemplateBase)x.Template).Enable)
                .ToArray()
                .AsEnumerable());
        }
    }
}
