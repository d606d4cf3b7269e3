/*
 * Calculates indicators per workspace. Results and worker collections live in static maps keyed by
 * workspace name, so every service built for the same workspace shares them, while each instance
 * owns its own auto-refresh worker. Showing a board starts one run when its layout has tactic
 * index columns. Stopping removes the board's group workers from the shared collection and then
 * stops the refresh worker. Dispose ends only the refresh worker, leaving the shared results and
 * workers for other tables.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BriviVik.Modules.Model.Quote;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services.Layouts;
using TBPlus.Services;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 行情表格的指标计算：按板块手动开始、停止，按设置定时刷新。同一工作区的表格共用计算结果与计算任务。
    /// </summary>
    public sealed class IndexCalcService : IDisposable
    {
        /// <summary>
        /// A null workspace name is stored under the empty string, so null and empty share one
        /// entry; nothing in this class removes entries.
        /// </summary>
        private static readonly ConcurrentDictionary<string, QuotesTypeIndexCalcResultDictionary> resultDics = new ConcurrentDictionary<string, QuotesTypeIndexCalcResultDictionary>();
        private static readonly ConcurrentDictionary<string, WorkerCollection> workerCollections = new ConcurrentDictionary<string, WorkerCollection>();

        private readonly IndexAutoRefreshWorker refreshWorker;
        private readonly WorkerCollection workers;

        public IndexCalcService(string workspaceName, QuoteStrategyDataService dataService)
        {
            IndexCalcResultDic = ResultsOf(workspaceName);
            workers = WorkersOf(workspaceName);
            refreshWorker = new IndexAutoRefreshWorker(workspaceName);
        }

        /// <summary>
        /// 工作区的指标计算结果
        /// </summary>
        public QuotesTypeIndexCalcResultDictionary IndexCalcResultDic { get; }

        /// <summary>
        /// 工作区共用的计算结果
        /// </summary>
        public static QuotesTypeIndexCalcResultDictionary ResultsOf(string workspaceName) => resultDics.GetOrAdd(workspaceName ?? string.Empty, x => new QuotesTypeIndexCalcResultDictionary());

        /// <summary>
        /// 工作区共用的计算任务
        /// </summary>
        public static WorkerCollection WorkersOf(string workspaceName) => workerCollections.GetOrAdd(workspaceName ?? string.Empty, x => new WorkerCollection());

        /// <summary>
        /// 板块的指标分组：系统模板的与用户添加的
        /// </summary>
        internal static IEnumerable<QuotesIndexSettingGroup> GroupsOf(QuotesType quotesType) =>
            LayoutService.Instance.GetTemplate(quotesType).Groups.Concat(LayoutService.Instance.Get(quotesType).IndexGroups).ToList();

        /// <summary>
        /// 板块显示时：有指标列就计算一次
        /// </summary>
        public void Active(QuotesType quotesType)
        {
            if (quotesType != null && LayoutService.Instance.HaveTacticIndex(quotesType))
            {
                ManualStart(quotesType);
            }
        }

        public void ManualStart(QuotesType quotesType)
        {
            refreshWorker.Begin(quotesType);
        }

        /// <summary>
        /// 停止板块正在进行的计算，并取消其尚未开始的分组
        /// </summary>
        public void ManualStop(QuotesType quotesType)
        {
            foreach (var group in GroupsOf(quotesType))
            {
                // One worker identity per group of this board, built from the board and the group,
                // is removed from the shared collection.
                workers.Remove(IndexWorkerIdentityExtensions.Convert(quotesType, group));
            }
            refreshWorker.Stop(quotesType);
        }

        public bool TestRunning(QuotesType quotesType)
        {
            return refreshWorker.TestRunning(quotesType);
        }

        /// <summary>
        /// Looks at the shared workers, so it can report a board started by another table of the
        /// same workspace; TestRunning looks only at this instance's refresh worker.
        /// </summary>
        public bool CheckRunning(out QuotesType quotesType)
        {
            return workers.CheckRunning(out quotesType);
        }

        public void Dispose()
        {
            refreshWorker.Dispose();
        }
    }
}
