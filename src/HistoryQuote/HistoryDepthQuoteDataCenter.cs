/*
 * Backs the history-quote data center with one lazily created HistoryQuoteData, which serves both
 * as the tick store and as the depth-quote data store. Tick seeding and listing are forwarded to
 * it.
 */
using System.Collections.Generic;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Entities.Settings;
using BriviVik.Modules.Services;
using BriviVik.Modules.Services.Futures;

namespace DalnoTia.Modules.Quote.HistoryQuote
{
	public class HistoryDepthQuoteDataCenter : IDepthQuoteDataCenter
	{
        private HistoryQuoteData historyQuoteData;
        private IDepthQuoteDataStore marketDataDeepLevelData;

        public QuoteDatePeriodSetting DatePeriodSetting { get; } = new QuoteDatePeriodSetting();

        public int WindowIdleTime
        {
            get => DataManager.Instance.DataCenter.WindowIdleTime;
            // Assignments are discarded, and the getter reads the value from the shared data
            // center.
            set { }
        }

        public tbnative.NativeSnapshotProgress SnapshotProgress { get; } = new tbnative.NativeSnapshotProgress() { progress=1 };

        /// <summary>
        /// 历史切片突发数据保存处理类
        /// </summary>
        public HistoryQuoteData HistoryQuoteData => historyQuoteData ?? (historyQuoteData = new HistoryQuoteData());

        /// <summary>
        /// Resolves to the same HistoryQuoteData instance, so handlers attached through this store
        /// receive the events that instance raises.
        /// </summary>
        public IDepthQuoteDataStore DepthQuoteDataStore => marketDataDeepLevelData ?? (marketDataDeepLevelData = HistoryQuoteData);

        public void InitTickDeepLevelEntity(IEnumerable<long> codeIds)
        {
            HistoryQuoteData.InitTickDeepLevelEntity(codeIds);
        }

        public List<TickDeepLevelEntity> GetTickDeepLevelEntityList()
        {
            return HistoryQuoteData.GetTickDeepLevelEntityList();
        }
    }
}
