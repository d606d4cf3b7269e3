/*
 * Hands out one HistoryQuoteSubscriber per QuotesType, creating it on first request. Subscribe,
 * unsubscribe and date-range queries go to the subscriber for whatever type the injected
 * IThirdQuotesType reports at that moment. CurrentSubscriber is resolved on each access, so
 * changing that type sends later calls to a different subscriber. Subscribers created earlier stay
 * cached until Dispose.
 */
using System;
using System.Collections.Generic;
using BriviVik.Modules.Entities.Settings;
using BriviVik.Modules.Model;
using tbnative;
namespace DalnoTia.Modules.Quote.HistoryQuote
{
  public  class HistoryQuoteDataManager : IDisposable
    {
        public HistoryQuoteSubscriber CurrentSubscriber
        {
            get
            {
               return  GetHistoryQuoteSubscriber(quotes.ThirdQuotesType);
            }
        }
        DalnoTia.Modules.Quote.Interface.IThirdQuotesType quotes;
        Dictionary<QuotesType, HistoryQuoteSubscriber> historyQuoteSubscriberDic = new Dictionary<QuotesType, HistoryQuoteSubscriber>();
        public HistoryQuoteDataManager( DalnoTia.Modules.Quote.Interface.IThirdQuotesType quotes)
        {
            this.quotes = quotes;
        }
        private HistoryQuoteSubscriber GetHistoryQuoteSubscriber(QuotesType thirdQuotesType)
        {
            if (thirdQuotesType == null)
                return null;

            HistoryQuoteSubscriber historyQuoteSubscriber = null;
            // Lookup and creation happen under one lock, so concurrent first requests for the same
            // type share a single subscriber.
            lock (historyQuoteSubscriberDic)
            {
                if (!historyQuoteSubscriberDic.TryGetValue(thirdQuotesType,out historyQuoteSubscriber))
                {
                    historyQuoteSubscriberDic.Add(thirdQuotesType, historyQuoteSubscriber = new HistoryQuoteSubscriber());
                }
            }
            return historyQuoteSubscriber;
        }

        public  void Subscribe(List<NativeCodeID> codeIDs)
        {
            CurrentSubscriber.SubscribeSnapshot(codeIDs);
        }
        public void Unsubscribe(List<NativeCodeID> codeIDs)
        {
            CurrentSubscriber.UnsubscribeSnapshot(codeIDs);
        }

        /// <summary>
        /// 查询历史行情日存储时间选择范围
        /// </summary>
        public QuoteDatePeriodSetting GetQuoteDatePeriodSetting()
        {
            // Yields null when there is no current subscriber or it has no data center.
            return CurrentSubscriber?.DataCenter?.DatePeriodSetting;
        }

        public void Dispose()
        {
            // Each cached subscriber is disposed, unregistering its service from the market data
            // center, before the map is emptied.
            historyQuoteSubscriberDic.Values.ForEach(x => x.Dispose());
            lock (historyQuoteSubscriberDic)
            {
                historyQuoteSubscriberDic.Clear();
            }
        }
    }
}
