/*
 * Loads the single K-line template relation document from one fixed user path and hands it to
 * TemplateStorageBase as a one-item sequence. If the local file is readable and the bundled
 * default has a higher version, the default's system-owned relations are merged in first. A
 * missing or unreadable file is deleted, CopyDefaultPlateMapFileResourceToUser is called and the
 * path is read again; if that still fails, an in-memory default is used. Creating any other file
 * path throws, so the data is reached through GetTheOnlyOne.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using BriviVik.Common.Quote;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Model;
using Log = TBUtils.Log;
using BriviVik.Common;

namespace DalnoTia.Modules.Quote.Services
{
    /// <summary>
    /// 板块关联持久层，单例构造，始终维持一份数据
    /// </summary>
    public class KChartRelationStorage : TemplateStorageBase<KChartTemplateRelation>
    {
        public KChartRelationStorage() : base("K线模板关联持久化：")
        {

        }

        protected override string CreateFilePathFromTemplate(KChartTemplateRelation tmpl)
        {
            // Throws unconditionally so the storage never tracks a second relation file; every
            // item lives at the fixed path used in LoadFromStorage.
            throw new ApplicationException(logHeader + "只允许默认路径，不允许创建新的关联文件");
        }

        /// <summary>
        /// 固定从默认路径读取模板文件，如果出现异常，则重新拷贝默认数据到用户数据目录
        /// </summary>
        protected override Task<IEnumerable<PathTemplate>> LoadFromStorage()
        {
            var path = QuotesConfigs.Templates.DefaultKChartTemplateRelationFilePath;

            if (IsPathValid(path, out var item_))
            {
                FixLocalRelationSystemDataWithDefaultData(item_);
                return AsResultTask(item_);
            }
            else
            {
                Log.Logger.Warn(logHeader + "读取用户关联文件`" + path + "`失败，即将降级使用默认数据");

                if (File.Exists(path))
                {
                    Log.Logger.Warn(logHeader + "关联文件`" + path + "`存在，删除中");
                    File.Delete(path);
                }
                Log.Logger.Warn(logHeader + "拷贝默认数据文件到用户目录");
                QuotesConfigs.Templates.CopyDefaultPlateMapFileResourceToUser();

                // The path is read again after the copy; if it still gives nothing, FallBack
                // supplies CreateDefault, so AsResultTask does not get null on this branch.
                return AsResultTask(IsPathValid(path, out item_) ?
                    item_ : FallBack());
            }

            Task<IEnumerable<PathTemplate>> AsResultTask(KChartTemplateRelation relation)
            {
                if (relation == null)
                {
                    throw new ArgumentNullException(nameof(relation));
                }

                return Task.FromResult<IEnumerable<PathTemplate>>(new[] { new PathTemplate(path, relation) });
            }

            bool IsPathValid(string filePath, out KChartTemplateRelation relation)
            {
                if (!File.Exists(filePath))
                {
                    relation = null;
                    return false;
                }

                // A file that exists but deserializes to null is treated like a missing one.
                relation = Serializer.XmlDeserializerFromFile<KChartTemplateRelation>(filePath);
                return relation != null;
            }

            void FixLocalRelationSystemDataWithDefaultData(KChartTemplateRelation localData)
            {
                var defaultData = QuotesConfigs.Templates.ReadDefaultKChartRelationFileResource();

                // The first character of Version is skipped before parsing, e.g. "V2.0" gives 2.0.
                // Unparsable versions count as 0.1, so a readable default version above 0.1 beats
                // an unparsable local one.
                if (!double.TryParse(defaultData.Version.Substring(1), out var defaultVersion))
                {
                    defaultVersion = 0.1;
                }

                if (!double.TryParse(localData.Version.Substring(1), out var localVersion))
                {
                    localVersion = 0.1;
                }

                // Only a strictly newer default triggers the merge. Local system-owned entries are
                // dropped and the default's system entries are inserted at the front in order,
                // with user entries kept after them. The result is written back, so the merge runs
                // once per version. E.g. local [sys a, user u] and default [sys b, sys c] give [b,
                // c, u].
                if (defaultVersion > localVersion)
                {
                    localData.Relations.RemoveAll(x => x.Owner == TemplateOwner.System);

                    int insertIndex = 0;
                    defaultData.Relations.ForEach(x =>
                    {
                        if (x.Owner == TemplateOwner.System)
                        {
                            localData.Relations.Insert(insertIndex++, x);
                        }
                    });

                    localData.Version = defaultData.Version;
                    Serializer.XmlSerializerToFile(localData, path);
                }
            }

            KChartTemplateRelation FallBack()
            {
                Log.Logger.Warn(logHeader + "降级策略，直接使用实例化数据");
                return KChartTemplateRelation.CreateDefault();
            }
        }

        /// <summary>
        /// Single throws on zero or several items; every returning path of LoadFromStorage yields
        /// exactly one.
        /// </summary>
        public KChartTemplateRelation GetTheOnlyOne()
        {
            return GetAll().Single();
        }
    }
}
