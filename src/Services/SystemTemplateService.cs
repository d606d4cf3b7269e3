/*
 * Keeps quote templates loaded from a TemplateSystemStorage behind one shared instance. Building
 * the instance starts a background task that loads every template file, caches each name in
 * SystemTemplateNameResolver and migrates each group's index settings. Reads, single lookups and
 * creating a TemplateManageProvider all throw until that task has finished. The provider writes a
 * batch of adds, edits and removals, then announces it through SystemTemplateSaved and the
 * DevExpress messenger.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.Model.Templates;
using BriviVik.Common.Quote;

using DevExpress.Mvvm;

using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Messages;
using Log = TBUtils.Log;

namespace DalnoTia.Modules.Quote.Services
{
    /// <summary>
    /// 报价模板管理服务
    /// </summary>
    public class SystemTemplateService : IDisposable
    {
        //
        // 单例模式
        //
        public static readonly SystemTemplateService Instance = new SystemTemplateService(new TemplateSystemStorage());

        private const string LogHeader = "报价模板管理服务：";

        private readonly TemplateSystemStorage storage;

        /// <summary>
        /// Both switches are constants: this one always returns true and the next one always false.
        /// </summary>
        public static bool ApplyIndexColumnsWhenLinkingIndexTemplate { get { return true; } }

        public static bool ApplyIndexColumnWhenAddToLinkedIndexTemplate { get { return false; } }

        public Task LoadTask { get; }

        public bool LoadTaskCompleted { get { return LoadTask != null && LoadTask.IsCompleted; } }

        /// <summary>
        /// Has no body; calling it through Instance makes sure the static instance, and with it the
        /// load task, exists.
        /// </summary>
        public void Init()
        {
        }

        private SystemTemplateService(TemplateSystemStorage storage)
        {
            this.storage = storage ?? throw new ArgumentNullException("storage");

            // Exceptions are caught and logged, so LoadTask completes rather than faults, and
            // LoadTaskCompleted turns true even after a failed load.
            LoadTask = Task.Run(async () =>
            {
                try
                {
                    Log.Logger.Info(LogHeader + "初始化任务开始执行");

                    await storage.LoadAllData();

                    // Name caching and index-setting migration run for each template before the
                    // task completes, so callers that waited for LoadTaskCompleted see migrated
                    // settings.
                    storage.GetAll().ForEach(x =>
                    {
                        SystemTemplateNameResolver.Instance.Cache(x.Name);
                        // 旧版（v1.0）的指标设置读入时迁移
                        x.Groups.ForEach(g => g.IndexSetting.EnsureMigrate());
                    });

                    Log.Logger.Info(LogHeader + "初始化任务执行结束");
                }
                catch (Exception ex)
                {
                    Log.Logger.FatalError(LogHeader + ex.ToString());
                }
            });
        }

        private void EnsureLoadTask()
        {
            // Guards every storage read, but cannot tell a finished load from a failed one.
            if (!LoadTaskCompleted)
            {
                throw new ApplicationException("LoadTask is not completed yet");
            }
        }

        public IEnumerable<SystemTemplateItem> GetAllTemplates()
        {
            EnsureLoadTask();

            return storage.GetAll();
        }

        public SystemTemplateItem GetTemplate(Guid id)
        {
            SystemTemplateItem item;

            // Returns null with a warning when the Id is unknown.
            if (!TryGetTemplate(id, out item))
            {
                Log.Logger.Warn(string.Format("{0}无法定位报价模板`{1}`", LogHeader, id));
            }

            return item;
        }

        public bool TryGetTemplate(Guid id, out SystemTemplateItem item)
        {
            // Linear scan, so the cost grows with the number of templates; throws if loading has
            // not finished.
            foreach (var x in GetAllTemplates())
            {
                if (x.Id == id)
                {
                    item = x;
                    return true;
                }
            }

            item = null;
            return false;
        }

        /// <summary>
        /// 保存事件
        /// </summary>
        public event EventHandler<SystemTemplateSaveMessage> SystemTemplateSaved;

        /// <summary>
        /// 触发保存事件
        /// </summary>
        /// <param name="msg"></param>
        private void RaiseSystemTemplateSaved(SystemTemplateSaveMessage msg)
        {
            Log.Logger.Info(LogHeader + "触发保存事件");

            // Event subscribers run before the messenger delivers the same message object.
            SystemTemplateSaved?.Invoke(this, msg);

            DevExpress.Mvvm.Messenger.Default.Send(msg);
        }

        public void Dispose()
        {

        }

        public TemplateManageProvider CreateTemplateManageProvider()
        {
            if (!LoadTaskCompleted)
            {
                // Checked here so the provider's snapshot is never taken from storage that has not
                // been loaded.
                throw new ApplicationException(LogHeader + "配置尚未加载完成，无法创建模板管理提供程序");
            }

            return new TemplateManageProvider(this);
        }

        /// <summary>
        /// 报价模板管理提供程序
        /// </summary>
        public class TemplateManageProvider
        {
            private readonly SystemTemplateService host;
            private TemplateSystemStorage storage { get { return host.storage; } }

            public IEnumerable<SystemTemplateItem> TemplatesBackup { get; }

            public TemplateManageProvider(SystemTemplateService host)
            {
                this.host = host;

                // Array of the templates at creation time; the provider's Save does not refresh
                // it.
                TemplatesBackup = this.storage.GetAll();
            }

            /// <summary>
            /// 报价模板保存
            /// </summary>
            /// <param name="changeData"></param>
            public void Save(ChangeData<SystemTemplateItem> changeData)
            {
                // Order is adds, then edits, then removals; AddOrEdit chooses between creating and
                // overwriting a file by template Id, and TryDelete ignores Ids it doesn't hold.
                foreach (var item in changeData.Add)
                {
                    storage.AddOrEdit(item);
                }

                foreach (var item in changeData.Existing)
                {
                    storage.AddOrEdit(item);
                }

                foreach (var item in changeData.Remove)
                {
                    storage.TryDelete(item);
                }

                // Raised once, after every write has finished, with the three lists as given.
                host.RaiseSystemTemplateSaved(new SystemTemplateSaveMessage(changeData.Existing, changeData.Add, changeData.Remove));
            }
        }
    }
}
