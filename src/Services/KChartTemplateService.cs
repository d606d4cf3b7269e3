/*
 * Keeps the K-line chart templates loaded from a TemplateKChartStorage and offers read, save and
 * batch-edit access to them through one shared instance. Creating the instance starts a background
 * task that loads every template file and caches each template name in KChartTemplateNameResolver.
 * Reads, single saves and creating a provider first check that this task has finished, and throw
 * if it has not. Batch edits go through a TemplateManageProvider, which writes adds and edits,
 * deletes removals, then raises KChartTemplateSaved and sends the same message over the DevExpress
 * messenger.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using BriviVik.Common.Quote;
using DalnoTia.Modules.Quote.Model;

using DevExpress.Mvvm;

using DalnoTia.Modules.Quote.Messages;
using BriviVik.Modules.Model.Templates;
using Log = TBUtils.Log;

namespace DalnoTia.Modules.Quote.Services
{
    /// <summary>
    /// K线模板管理服务
    /// </summary>
    public class KChartTemplateService : IDisposable
    {
        //
        // 单例模式
        //
        public static readonly KChartTemplateService Instance = new KChartTemplateService(new TemplateKChartStorage());

        private const string LogHeader = "K线模板管理服务：";

        private readonly TemplateKChartStorage storage;

        public Task LoadTask { get; }

        /// <summary>
        /// Turns true once the load task has ended, whether it succeeded or its exception was
        /// caught and logged; after a failed load, later storage calls can still throw from the
        /// storage's own initialisation check.
        /// </summary>
        public bool LoadTaskCompleted { get { return LoadTask != null && LoadTask.IsCompleted; } }

        private KChartTemplateService(TemplateKChartStorage storage)
        {
            this.storage = storage ?? throw new ArgumentNullException("storage");

            // Task.Run moves file reading off the caller's thread, and the try/catch keeps the
            // task from faulting, so load errors show up only in the log.
            LoadTask = Task.Run(async () =>
            {
                try
                {
                    Log.Logger.Info(LogHeader + "初始化任务开始执行");

                    await storage.LoadAllData();

                    // Names are cached only after LoadAllData has filled the storage, because
                    // GetAll throws before that.
                    storage.GetAll().ForEach(x =>
                    {
                        KChartTemplateNameResolver.Instance.Cache(x.Name);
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
            if (!LoadTaskCompleted)
            {
                throw new ApplicationException("LoadTask is not completed yet");
            }
        }

        public IEnumerable<KChartTemplateItem> GetAllTemplates()
        {
            EnsureLoadTask();

            return storage.GetAll();
        }

        /// <summary>
        /// Writes one template at once; unlike the provider's Save, it raises no saved event.
        /// </summary>
        public void Save(KChartTemplateItem item)
        {
            EnsureLoadTask();

            storage.AddOrEdit(item);
        }

        public KChartTemplateItem GetTemplate(Guid id)
        {
            KChartTemplateItem item;

            // An unknown Id only logs a warning, and the caller gets null.
            if (!TryGetTemplate(id, out item))
            {
                Log.Logger.Warn(string.Format("{0}无法定位K线模板`{1}`", LogHeader, id));
            }

            return item;
        }

        public bool TryGetTemplate(Guid id, out KChartTemplateItem item)
        {
            // Linear scan of the array GetAllTemplates returns; throws if loading has not
            // finished.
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
        public event EventHandler<KChartTemplateSaveMessage> KChartTemplateSaved;

        /// <summary>
        /// 触发保存事件
        /// </summary>
        /// <param name="msg"></param>
        private void RaiseKChartTemplateSaved(KChartTemplateSaveMessage msg)
        {
            Log.Logger.Info(LogHeader + "触发保存事件");

            // Event subscribers run first, then the same message object goes to Messenger.Default
            // receivers.
            KChartTemplateSaved?.Invoke(this, msg);

            DevExpress.Mvvm.Messenger.Default.Send(msg);
        }

        public void Dispose()
        {

        }

        public TemplateManageProvider CreateTemplateManageProvider()
        {
            // Same check as EnsureLoadTask, with a message that names this service.
            if (!LoadTaskCompleted)
            {
                throw new ApplicationException(LogHeader + "配置尚未加载完成，无法创建模板管理提供程序");
            }

            return new TemplateManageProvider(this);
        }

        /// <summary>
        /// K线模板管理提供程序
        /// </summary>
        public class TemplateManageProvider
        {
            private readonly KChartTemplateService host;
            private TemplateKChartStorage storage { get { return host.storage; } }

            public IEnumerable<KChartTemplateItem> TemplatesBackup { get; }

            public TemplateManageProvider(KChartTemplateService host)
            {
                this.host = host;

                // GetAll returns a new array, so this backup keeps the template list as it was
                // when the provider was made; later adds or deletes don't change it.
                TemplatesBackup = this.storage.GetAll();
            }

            /// <summary>
            /// K线模板保存
            /// </summary>
            /// <param name="changeData"></param>
            public void Save(ChangeData<KChartTemplateItem> changeData)
            {
                // Adds and edits both go through AddOrEdit, which picks between a new file and an
                // overwrite by template Id; removals come last, and TryDelete skips Ids the
                // storage doesn't hold.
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

                // Raised once, after all writes, carrying the three lists as given.
                host.RaiseKChartTemplateSaved(new KChartTemplateSaveMessage(changeData.Existing, changeData.Add, changeData.Remove));
            }
        }
    }
}
