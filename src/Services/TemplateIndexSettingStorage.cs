/*
 * Stores index templates as XML files, one path per template Id, and supplies the path and loading
 * hooks that TemplateStorageBase calls.
 */
using System.Linq;
using System.Threading.Tasks;
using BriviVik.Common;
using BriviVik.Common.Quote;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Model;

namespace DalnoTia.Modules.Quote.Services
{
    public class TemplateIndexSettingStorage : TemplateStorageBase<IndexTemplateItem>
    {
        public TemplateIndexSettingStorage()
            : base("指标模板持久化：") { }
        
        protected override string CreateFilePathFromTemplate(IndexTemplateItem tmpl)
        {
            // The path depends only on the Id converted by ToPathString, so two templates with the
            // same Id map to the same file.
            return QuotesConfigs.Templates.GetIndexTemplateFilePathById(((DataBase)tmpl).Id.ToPathString());
        }
        protected override Task<System.Collections.Generic.IEnumerable<PathTemplate>> LoadFromStorage()
        {
            // Files are deserialized synchronously and the result is wrapped in an already
            // completed task; files that do not yield an IndexTemplateItem and disabled templates
            // are dropped.
            return Task.FromResult(QuotesConfigs.Templates.EnumerateAllIndexTemplateFilePaths()
                .Select(x => Serializer.XmlDeserializerFromFile<IndexTemplateItem>(x) is IndexTemplateItem t ? new PathTemplate(x, t) : null)
                .Where(x => x != null && ((TemplateBase)x.Template).Enable)
                .ToArray()
                .AsEnumerable());
        }
    }
}
