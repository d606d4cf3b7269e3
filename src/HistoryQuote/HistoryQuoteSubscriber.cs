/*
 * Wraps one DepthQuoteService registered with the shared market data center, which feeds this
 * object's own HistoryDepthQuoteDataCenter. The constructor registers the service and keeps the
 * returned SpiID, and every subscribe, unsubscribe, history-period and unregister call passes it
 * back. SetHistoryPeriod and SetHistoryDate switch that registration to historical snapshots for a
 * date range and record the subscription type, and ClearHistoryPeriod turns this off again.
 * Dispose unregisters and stops the service and detaches the data-change handler.
 */
using System;
using System.Collections.Generic;
using BriviVik.Modules.Entities.Settings;
using BriviVik.Modules.Services;
using BriviVik.Modules.Services.Futures;
using TBUtils.Common;
using tbnative;

namespace DalnoTia.Modules.Quote.HistoryQuote
{
	public class HistoryQuoteSubscriber:IDisposable
	{
        private DepthQuoteService depthQuoteService = null;
        private IQuoteAgentClr MarketDataCenter
        {
            get
            {
                return DataManager.Instance.MarketDataCenter;
            }
        }
        public HistoryDepthQuoteDataCenter DataCenter { get; } = new HistoryDepthQuoteDataCenter();

        /// <summary>
        /// This is separate from DataCenter.DatePeriodSetting, which is the setting that
        /// SetHistoryPeriod and ClearHistoryPeriod update.
        /// </summary>
        public QuoteDatePeriodSetting DatePeriodSetting { get; } = new QuoteDatePeriodSetting();

        public HistoryQuoteSubscriber()
        {
            depthQuoteService = new DepthQuoteService(DataCenter);
            // Registration has to happen here first, because every later call to the market data
            // center depends on SpiID.
            depthQuoteService.SpiID = MarketDataCenter.registerSpi(depthQuoteService);
        }

        public  void SubscribeSnapshot(List<NativeCodeID> codeIDs)
        {
            MarketDataCenter.subscribeSnapshot(depthQuoteService.SpiID, codeIDs);
        }
        public void UnsubscribeSnapshot(List<NativeCodeID> codeIDs)
        {
            MarketDataCenter.unsubscribeSnapshot(depthQuoteService.SpiID, codeIDs);
        }
        private void UnSubscriber()
        {
            if (depthQuoteService != null)
            {
                MarketDataCenter.unregisterSpi(depthQuoteService.SpiID);
                depthQuoteService.Stop();
            }
        }

        /// <summary>
        /// 设置日志历史快照行情时间段
        /// </summary>
        public void SetHistoryPeriod(DateTime dtBegin, DateTime dtEnd,int offsetDay = 0, EQuoteSubscribeType subscribeType= EQuoteSubscribeType.Date)
        {
            NativeDatePeriod GetDatePeriod()
            {
                // Begin and end both equal to DateTime.MinValue are sent as int.MaxValue for both
                // bounds instead of being converted.
                if (dtBegin == dtEnd && dtBegin == DateTime.MinValue)
                {
                    return new NativeDatePeriod() { begin = int.MaxValue, end = int.MaxValue };
                }
                return new NativeDatePeriod() { begin = NormalCommon.GetNDateFromDateTime(dtBegin), end = NormalCommon.GetNDateFromDateTime(dtEnd) };

            }

            NativeDatePeriod period = GetDatePeriod();
            // The true flag turns history mode on for this registration; ClearHistoryPeriod passes
            // false with an empty period.
            MarketDataCenter.setHistoryPeriod(depthQuoteService.SpiID, true, offsetDay, period);
            DataCenter.DatePeriodSetting.QuoteSubscribeType = subscribeType;
        }

        /// <summary>
        /// 时间维度行情时间
        /// </summary>
        public void SetHistoryDate(DateTime dtEnd, int offsetDay = 0)
        {
            // Covers a single day, with begin and end both dtEnd, and records Session instead of
            // the default Date type.
            SetHistoryPeriod(dtEnd, dtEnd, offsetDay,EQuoteSubscribeType.Session);
        }


        /// <summary>
        /// 取消切片切换
        /// </summary>
        public void ClearHistoryPeriod()
        {
            MarketDataCenter.setHistoryPeriod(depthQuoteService.SpiID, false, 0, new NativeDatePeriod());
            DataCenter.DatePeriodSetting.QuoteSubscribeType = EQuoteSubscribeType.Unknown;
            // SectionDate is reset here, although SetHistoryPeriod never sets it.
            DataCenter.DatePeriodSetting.SectionDate = DateTime.MinValue;
        }

        public Action<double> OnHistorySnapshotProgress
        {
            set
            {
                // Ignored when no service exists; Dispose assigns null to drop the callback.
                if (depthQuoteService != null)
                {
                    depthQuoteService.OnHistorySnapshotProgress = value;
                }
            }
        }

        EventHandler<DataDeepLevelDataArgs> dataChangedEventHandler;
        public void AddDataChangedEventHandler( EventHandler<DataDeepLevelDataArgs> eventHandler)
        {
            // Only the latest handler is remembered for Dispose. Removing before adding keeps the
            // same handler from being attached twice.
            dataChangedEventHandler = eventHandler;
            DataCenter.DepthQuoteDataStore.DataDeepLevelDataChanged -= eventHandler;
            DataCenter.DepthQuoteDataStore.DataDeepLevelDataChanged += eventHandler;
        }

        public  void RemoveDataChangedEventHandler(EventHandler<DataDeepLevelDataArgs> eventHandler)
        {
            if (eventHandler != null)
            {
                DataCenter.DepthQuoteDataStore.DataDeepLevelDataChanged -= eventHandler;
            }
        }

        public void Dispose()
        {
            UnSubscriber();
            RemoveDataChangedEventHandler(dataChangedEventHandler);
            OnHistorySnapshotProgress = null;
        }
    }
}
