// Stand-in for the terminal's BriviVik.Modules.Entities: contract properties and the tick entities built from the quote source's snapshots.
using System;
using System.Collections.Generic;
using System.Linq;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities.Option;
using BriviVik.Modules.Services.Futures;
using tbnative;

namespace BriviVik.Modules.Entities
{
    public class ContractPropertyEntity
    {
        public ContractPropertyEntity(NativeCodeProperty property)
        {
            NativeCodeProperty = property ?? throw new ArgumentNullException(nameof(property));
        }

        public ContractPropertyEntity(NativeCodeID codeId)
            : this(NativeQuoteSource.GetProperty(codeId.id))
        {
        }

        public NativeCodeProperty NativeCodeProperty { get; }

        public NativeCodeID CodeID => NativeCodeProperty.codeId;

        public string Code => CodeID.code;

        public string StrSymbolName => NativeCodeProperty.symbolName;

        public double PriceTick => NativeCodeProperty.priceTick;

        /// <summary>每手股数（股票 100，其余 1）</summary>
        public long HandShares => CodeID.category == NativeCategory.Stock ? 100 : 1;

        /// <summary>指数类的 000 合约</summary>
        public bool IsTB000 => CodeID.code.EndsWith("000");

        /// <summary>期权标的代码</summary>
        public string StrRelativeCode => NativeCodeProperty.underlying;

        public string StrExpiredDate => NativeCodeProperty.expireDate == default(DateTime) ? string.Empty : NativeCodeProperty.expireDate.ToString("yyyy-MM-dd");

        /// <summary>合约乘数</summary>
        public double NContractUnit => NativeCodeProperty.multiplier;

        /// <summary>每点价值（乘数已含在 NContractUnit 中）</summary>
        public double FBigPointValue => 1;

        /// <summary>期权到期日</summary>
        public DateTime ExpiredDate => NativeCodeProperty.expireDate;

        /// <summary>期权的标的合约</summary>
        public NativeCodeID GetTargetCodeID() => NativeQuoteSource.FindProperty(NativeCodeProperty.underlying)?.codeId ?? CodeID;
    }

    /// <summary>一个合约的深度行情：快照与其派生值</summary>
    public class TickDeepLevelEntity
    {
        private readonly ContractPropertyEntity property;
        private NativeTickDeepLevel tick;

        public TickDeepLevelEntity(NativeTickDeepLevel tick, ContractPropertyEntity property)
        {
            this.property = property ?? throw new ArgumentNullException(nameof(property));
            this.tick = tick ?? throw new ArgumentNullException(nameof(tick));
        }

        /// <summary>新快照：最新价变了就记下涨跌（闪烁），由界面定时复位</summary>
        public void SetTick(NativeTickDeepLevel newTick)
        {
            var changed = newTick.last > tick.last ? PriceChangeStatus.Increase
                : newTick.last < tick.last ? PriceChangeStatus.Decrease : PriceChangeStatus.None;
            if (changed != PriceChangeStatus.None)
            {
                LastPriceIsChanged = changed;
                NoChangeTimes = 0;
            }
            tick = newTick;
        }

        public void ResetLastPriceIsChanged()
        {
            LastPriceIsChanged = PriceChangeStatus.None;
            NoChangeTimes = 0;
        }

        public ContractPropertyEntity GetContractProperty() => property;

        public NativeCodeID CodeID => property.CodeID;

        public string Code => CodeID.code;

        public NativeExchange Exch => CodeID.exch;

        public string StrSymbolName => property.StrSymbolName;

        public bool IsOption => CodeID.category == NativeCategory.OPTIONS;

        public PriceChangeStatus LastPriceIsChanged { get; private set; }

        /// <summary>闪烁后未再变动的刷新次数</summary>
        public int NoChangeTimes { get; set; }

        /// <summary>清盘（无成交的）合约</summary>
        public bool Cleared => tick.totalVol == 0;

        /// <summary>0 值也显示</summary>
        public bool IsDisplayZero => false;

        /// <summary>今结算：收盘前为最新价</summary>
        public double SettlePrice => tick.last;

        public string StrExpiredDate => IsOption ? property.ExpiredDate.ToString("yyyy-MM-dd") : string.Empty;

        /// <summary>期权标的的名称</summary>
        public string GetTargetName() => IsOption ? NativeQuoteSource.GetProperty(property.GetTargetCodeID().id)?.symbolName : string.Empty;

        public TickDeepLevelEntity GetOptionTargetTick() => OptionHelper.GetOptionTargetTick(this);

        public double Last => tick.last;

        public double Open => tick.open;

        public double High => tick.high;

        public double Low => tick.low;

        public double Ask0 => tick.ask0;

        public double Bid0 => tick.bid0;

        public int AskVol0 => tick.askVol0;

        public int BidVol0 => tick.bidVol0;

        public double PreClose => tick.preClose;

        public double PreClosePrice => tick.preClose;

        /// <summary>昨结算（此行情源以昨收为结算价）</summary>
        public double PreSettlePrice => tick.preClose;

        public double TodayClose => 0;

        /// <summary>涨停、跌停：昨结算上下 10%，按最小变动价位取整</summary>
        public double UpperLimit => Math.Round(PreSettlePrice * 1.1 / property.PriceTick) * property.PriceTick;

        public double LowerLimit => Math.Round(PreSettlePrice * 0.9 / property.PriceTick) * property.PriceTick;

        /// <summary>涨跌（对昨结算）</summary>
        public double Fluctuation => tick.last - PreSettlePrice;

        /// <summary>涨跌幅（对昨结算，小数）</summary>
        public double FluctuationSpread => PreSettlePrice == 0 ? 0 : Fluctuation / PreSettlePrice;

        /// <summary>均价：成交额 / (成交量 × 合约乘数)</summary>
        public double AvgPrice => tick.totalVol == 0 ? 0 : tick.turnover / (tick.totalVol * property.NativeCodeProperty.multiplier);

        /// <summary>振幅（小数）</summary>
        public double StockAmplitude => tick.preClose == 0 ? 0 : (tick.high - tick.low) / tick.preClose;

        /// <summary>委比（小数）</summary>
        public double CommitteeThan => tick.bidVol0 + tick.askVol0 == 0 ? 0 : (double)(tick.bidVol0 - tick.askVol0) / (tick.bidVol0 + tick.askVol0);

        /// <summary>涨跌</summary>
        public double FluctuationC => tick.last - tick.preClose;

        /// <summary>涨跌幅（比值，0.0123 即 1.23%）</summary>
        public double FluctuationCSpread => tick.preClose == 0 ? 0 : (tick.last - tick.preClose) / tick.preClose;

        public long TotalVol => tick.totalVol;

        public int TickVol => tick.tickVol;

        /// <summary>量比：今日每分钟成交量（按行情源开市以来的分钟数）比过去 5 日的每分钟平均成交量（每日 240 分钟）</summary>
        public double QuantityRange => TotalVolRadio * 240 / Math.Min(240, Math.Max(1, (DateTime.Now - NativeQuoteSource.OpenTime).TotalMinutes));

        /// <summary>总量比：今日成交量比过去 5 日的日均成交量（无历史成交量时为 0）</summary>
        public double TotalVolRadio
        {
            get
            {
                var past = NativeQuoteSource.GetHistoryBars(CodeID.id, 6).Take(5).Select(b => b.volume).DefaultIfEmpty().Average();
                return past == 0 ? 0 : tick.totalVol / past;
            }
        }

        public double TurnOver => tick.turnover;

        public double OpenInt => tick.openInt;

        /// <summary>日增仓</summary>
        public double OpenIntChg => tick.openInt - tick.preOpenInt;

        /// <summary>增仓比（%）</summary>
        public double OpenIntChgRange => tick.preOpenInt == 0 ? 0 : OpenIntChg / tick.preOpenInt * 100;


        /// <summary>沉淀资金</summary>
        public double OpenCapital => tick.openInt * tick.last * property.NativeCodeProperty.multiplier;

        /// <summary>交易中心已受理的本合约委托：（买 +1、卖 -1 乘数量，成交价）</summary>
        private IEnumerable<Tuple<int, double>> Trades => DataManager.Instance.TradeCenterClr.PlacedOrders.Where(o => o.detail.codeId.id == CodeID.id)
            .Select(o => Tuple.Create((o.detail.direct == tbnative.FutureBiz.Direct.Buy ? 1 : -1) * o.quantity, o.detail.price));

        /// <summary>净持仓：已受理委托的买量减卖量</summary>
        public double NetPosition => Trades.Sum(t => t.Item1);

        /// <summary>净杠杆：净市值比登录账户的权益之和</summary>
        public double NetLever
        {
            get
            {
                var equity = DataManager.Instance.DataCenter.TradeAccountData.GetTradeAccountList().Sum(a => a.Equity);
                return equity == 0 ? 0 : NetMarketValue / equity;
            }
        }

        public double NetLeverSort => NetLever;

        /// <summary>净市值：净持仓 × 最新价 × 合约乘数</summary>
        public double NetMarketValue => NetPosition * tick.last * property.NContractUnit;

        /// <summary>今日盈亏：各笔委托按最新价对成交价的盈亏（数量 × 合约乘数）</summary>
        public double TodayProfit => Trades.Sum(t => t.Item1 * (tick.last - t.Item2)) * property.NContractUnit;

        /// <summary>期权：内在价值、时间价值、隐含波动率（%）、理论价与希腊值（OptionHelper 按标的行情算；非期权为 0）</summary>
        private OptionCalcEntity OptionData => IsOption ? OptionHelper.CalcOptionData(this) ?? new OptionCalcEntity() : new OptionCalcEntity();

        public double InnerValue => OptionData.InnerValue;

        public double TimeValue => OptionData.TimeValue;

        public double InnerVol => OptionData.InnerVol;

        public double AbstractPrice => OptionData.AbstractPrice;

        public double Delta => OptionData.Delta;

        public double Gamma => OptionData.Gamma;

        public double Theta => OptionData.Theta;

        public double Vega => OptionData.Vega;

        public double Rho => OptionData.Rho;

        public int ValidDays => IsOption ? Math.Max(0, (property.NativeCodeProperty.expireDate.Date - DateTime.Today).Days) : 0;

        public string CustomField1 { get; set; }

        public string CustomField2 { get; set; }

        public string CustomField3 { get; set; }

        /// <summary>快照时间（yyyyMMddHHmmssfff 形式的长整数，无快照时为 0）</summary>
        public long Time => tick.time == default(DateTime) ? 0 : long.Parse(tick.time.ToString("yyyyMMddHHmmssfff"));

        public string StatusDesc => GetMarketStatus();

        public string GetMarketStatus() => tick.totalVol > 0 ? "交易" : "未开盘";
    }

    /// <summary>表格的一行：行情与用户附加的标记、序号、自定义字段</summary>
    public class TickDeepLevelModel
    {
        public TickDeepLevelEntity TickEntity { get; set; }

        /// <summary>显示序号（置顶、移动时调整）</summary>
        public int Index { get; set; }

        /// <summary>保存的排序序号</summary>
        public int SortIndex { get; set; }

        public string Mark { get; set; }

        public string Remark { get; set; }

        public string CustomField { get; set; }

        public int CustomFieldFlag1 { get; set; }

        public int CustomFieldFlag2 { get; set; }

        public int CustomFieldFlag3 { get; set; }

        public override string ToString() => TickEntity?.CodeID.ToString();
    }
}

namespace BriviVik.Modules.Entities.Quote
{
    public class ConstituentWeightItem
    {
        public NativeCodeID CodeID { get; set; }

        public string StrSymbolName { get; set; }

        public double Weight { get; set; }
    }

    /// <summary>指数成分的一个时间分组</summary>
    public class ConstituentGroup
    {
        public string TimeString { get; set; }

        public string FormattedContracts { get; set; }

        public List<ConstituentWeightItem> ConstituentWeightItems { get; } = new List<ConstituentWeightItem>();
    }
}



namespace BriviVik.Modules.Entities.Settings
{
    public enum EQuoteSubscribeType
    {
        Unknown,
        Realtime,
        Real = Realtime,
        Date,
        Session,
        Period,
        HistoricalDate = Date,
        HistoricalDay = Period,
    }

    /// <summary>报价的时段：实时、某日（切片）或起止日期</summary>
    public class QuoteDatePeriodSetting
    {
        public EQuoteSubscribeType QuoteSubscribeType { get; set; }

        public DateTime SectionDate { get; set; }

        public DateTime BeginDate { get; set; }

        public DateTime EndDate { get; set; }

        public string QuoteSubscribeTypeDesc
        {
            get
            {
                switch (QuoteSubscribeType)
                {
                    case EQuoteSubscribeType.Date:
                    case EQuoteSubscribeType.Session:
                        return "历史切片";
                    case EQuoteSubscribeType.Period:
                        return "阶段统计";
                    default:
                        return "实时行情";
                }
            }
        }

        /// <summary>工具条上显示的时段</summary>
        public string GetQuoteDateInfo()
        {
            switch (QuoteSubscribeType)
            {
                case EQuoteSubscribeType.Date:
                case EQuoteSubscribeType.Session:
                    return SectionDate.ToString("yyyy-MM-dd");
                case EQuoteSubscribeType.Period:
                    return BeginDate.ToString("yyyy-MM-dd") + "~" + EndDate.ToString("yyyy-MM-dd");
                default:
                    return "阶段统计";
            }
        }

        /// <summary>用于文件名的时段</summary>
        public string GetQuoteDateInfoEx()
        {
            switch (QuoteSubscribeType)
            {
                case EQuoteSubscribeType.Date:
                case EQuoteSubscribeType.Session:
                    return SectionDate.ToString("yyyyMMdd");
                case EQuoteSubscribeType.Period:
                    return BeginDate.ToString("yyyyMMdd") + "-" + EndDate.ToString("yyyyMMdd");
                default:
                    return DateTime.Now.ToString("yyyyMMddHHmmss");
            }
        }
    }

    /// <summary>深度行情数据中心（历史回放用）</summary>
    public interface IDepthQuoteDataCenter
    {
        QuoteDatePeriodSetting DatePeriodSetting { get; }

        BriviVik.Modules.Services.Futures.IDepthQuoteDataStore DepthQuoteDataStore { get; }
    }

    /// <summary>行情客户端：按 SPI 订阅快照，设置历史时段</summary>
    public interface IQuoteAgentClr
    {
        int registerSpi(BriviVik.Modules.Services.DepthQuoteService spi);

        void unregisterSpi(int spiId);

        void subscribeSnapshot(int spiId, List<NativeCodeID> codeIDs);

        void unsubscribeSnapshot(int spiId, List<NativeCodeID> codeIDs);

        void setHistoryPeriod(int spiId, bool isHistory, int offsetDay, NativeDatePeriod period);
    }
}
