/*
 * Base for template storages that keep each template together with the file it lives in, indexed
 * by template Id. A subclass supplies the path/template pairs through LoadFromStorage, and the
 * file path for a new template through CreateFilePathFromTemplate. LoadAllData must run first;
 * until it has built the index, GetAll, AddOrEdit and TryDelete throw. Each write updates the
 * in-memory index and then the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Log = TBUtils.Log;
using TBUtils.Common;
using BriviVik.Common;
using BriviVik.Modules.Model.Templates;
using BriviVik.Common.Quote;

namespace DalnoTia.Modules.Quote.Services
{
    /// <summary>
    /// 模板存储项
    /// 主要用于定位与存储
    /// </summary>
    public abstract class TemplateStorageBase<T> where T : TemplateBase
    {
        protected readonly string logHeader;

        /// <summary>
        /// Null until the first load completes, and stays null if LoadFromStorage throws, so every
        /// later call fails in EnsureMapsInited.
        /// </summary>
        private volatile Dictionary<Guid, PathTemplate> maps = null;

        /// <summary>
        /// 加载全部模板位置信息
        /// </summary>
        /// <returns></returns>
        protected abstract Task<IEnumerable<PathTemplate>> LoadFromStorage();

        /// <summary>
        /// 根据模板信息创建定位信息
        /// </summary>
        /// <param name="tmpl"></param>
        /// <returns></returns>
        protected abstract string CreateFilePathFromTemplate(T tmpl);

        public TemplateStorageBase(string logHeader)
        {
            // Blank or whitespace headers are rejected; the header prefixes every log line this
            // storage writes.
            if (string.IsNullOrWhiteSpace(logHeader))
            {
                throw new ArgumentException("logHeader must not be empty", "logHeader");
            }

            this.logHeader = logHeader;
        }

        private async Task InitMaps()
        {
            // Loads only once: after a successful load, further LoadAllData calls do nothing and
            // reread no files.
            if (this.maps == null)
            {
                var dict = new Dictionary<Guid, PathTemplate>();

                foreach (var item in await LoadFromStorage())
                {
                    var path = item.FilePath;
                    var guid = item.Template.Id;

                    // When two files carry the same Id, the first one read is kept and the later
                    // file goes to BackupTemplateFile; if the backup fails, that is logged and the
                    // entry is still skipped.
                    if (dict.ContainsKey(guid))
                    {
                        Log.Logger.Warn(string.Format("{0}文件`{1}`中出现重复模板Id`{2}`，备份并删除", logHeader, path, guid));

                        try
                        {
                            QuotesConfigs.Templates.BackupTemplateFile(path);
                        }
                        catch (Exception ex)
                        {
                            Log.Logger.Error(logHeader + "备份并删除失败，" + ex.ToString());
                        }

                        continue;
                    }

                    dict.Add(guid, item);
                }

                // Assigned only after the loop, so readers of the volatile field see either null
                // or the full loaded dictionary.
                this.maps = dict;
            }
        }

        /// <summary>
        /// 加载全部数据
        /// </summary>
        /// <returns></returns>
        public Task LoadAllData()
        {
            return InitMaps();
        }

        /// <summary>
        /// 获取所有模板项
        /// </summary>
        /// <returns></returns>
        public IEnumerable<T> GetAll()
        {
            EnsureMapsInited();
            // Returns a new array, so callers can enumerate it while templates are added or
            // removed.
            return maps.Values.Select(x => x.Template).ToArray();
        }

        /// <summary>
        /// 确保已初始化信息
        /// </summary>
        private void EnsureMapsInited()
        {
            if (maps == null)
            {
                throw new ApplicationException(string.Format("未初始化{0}", maps));
            }
        }

        /// <summary>
        /// 尝试获取模板信息位置
        /// </summary>
        /// <param name="template"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private bool TryLocatePath(T template, out string path)
        {
            var pt = default(PathTemplate);
            if (!maps.TryGetValue(template.Id, out pt))
            {
                // An unknown Id gives an empty path together with false.
                path = string.Empty;
                return false;
            }

            path = pt.FilePath;
            return true;
        }

        private bool TryLocate(T template, out PathTemplate pt)
        {
            var result = maps.TryGetValue(template.Id, out pt);
            return result;
        }

        /// <summary>
        /// 储存模板
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public bool AddOrEdit(T template)
        {
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }

            EnsureMapsInited();

            PathTemplate pt;

            // Lookup is by Id only; a different object with a known Id replaces the stored one.
            if (!TryLocate(template, out pt))
            {
                // New Ids get their path from the subclass; for SystemBoardMapStorage this call
                // throws, so nothing is added.
                var path = CreateFilePathFromTemplate(template);
                pt = new PathTemplate(path, template);
                maps.Add(template.Id, pt);

                Log.Logger.Info(logHeader + "新建模板文件`" + path + "`中");
            }
            else
            {
                Log.Logger.Info(logHeader + "修改模板文件`" + pt.FilePath + "`中");
                pt.Template = template;
            }

            // Both branches write the whole template to its file, overwriting earlier content; the
            // method returns true whenever it gets past this write.
            Serializer.XmlSerializerToFile(template, pt.FilePath);

            return true;
        }

        /// <summary>
        /// 尝试删除模板
        /// </summary>
        /// <param name="template"></param>
        /// <returns></returns>
        public bool TryDelete(T template)
        {
            if (template == null)
            {
                throw new ArgumentNullException("template");
            }

            EnsureMapsInited();

            string path;
            // An unknown Id returns false and changes nothing.
            if (!TryLocatePath(template, out path))
            {
                return false;
            }

            Log.Logger.Info(logHeader + "删除模板文件`" + path + "`中");

            // The map entry is removed first, then the file through DeleteTemplateFile.
            maps.Remove(template.Id);
            QuotesConfigs.Templates.DeleteTemplateFile(path);

            return true;
        }

        /// <summary>
        /// 路径与模板对
        /// </summary>
        public class PathTemplate
        {
            /// <summary>
            /// Both arguments are required: a blank path throws ArgumentException and a null
            /// template throws ArgumentNullException.
            /// </summary>
            public PathTemplate(string filePath, T template)
            {
                if (string.IsNullOrWhiteSpace(filePath))
                {
                    throw new ArgumentException("filePath must not be empty", "filePath");
                }

                this.FilePath = filePath;
                this.Template = template ?? throw new ArgumentNullException("template");
            }

            /// <summary>
            /// Public setters let AddOrEdit swap in a new template while keeping the original path.
            /// </summary>
            public string FilePath { get; set; }
            public T Template { get; set; }
        }
    }
}
