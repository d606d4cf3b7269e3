// Stand-in for the terminal's BriviVik.Modules.Entities: contract properties and the tick entities built from the quote source's snapshots.
using System;
using System.Collections.Generic;
using BriviVik.Modules.Common.Forms;
using tbnative;

namespace BriviVik.Modules.Entities
{
    public class ContractPropertyEntity
    {
        public ContractPropertyEntity(NativeCodeProperty property)
        {
            NativeCodeProperty = property ?? throw new ArgumentNullException(nameof(property));
        }

        public NativeCodeProperty NativeCodeProperty { get; }

        public NativeCodeID CodeID => NativeCodeProperty.codeId;

        public string Code => CodeID.code;

        public string StrSymbolName => NativeCodeProperty.symbolName;

        public double PriceTick => NativeCodeProperty.priceTick;

        /// <summary>合约乘数</summary>
        public double NContractUnit => NativeCodeProperty.multiplier;

        /// <summary>每点价值（乘数已含在 NContractUnit 中）</summary>
        public double FBigPointValue => 1;

        /// <summary>期权到期日</summary>
        public DateTime ExpiredDate => NativeCodeProperty.expireDate;

        public string StrExpiredDate => NativeCodeProperty.codeId.category == NativeCategory.OPTIONS ? ExpiredDate.ToString("yyyy-MM-dd") : string.Empty;

        /// <summary>TB 指数合约（代码以 000 结尾）</summary>
        public bool IsTB000 => Code.EndsWith("000");

        /// <summary>关联（标的）合约代码</summary>
        public string StrRelativeCode => NativeCodeProperty.underlying;

        /// <summary>每手股数</summary>
        public int HandShares => CodeID.category == NativeCategory.Stock ? 100 : 1;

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

        public void SetTick(NativeTickDeepLevel newTick)
        {
            LastPriceIsChanged = newTick.last > tick.last ? PriceChangeStatus.Increase
                : newTick.last < tick.last ? PriceChangeStatus.Decrease : LastPriceIsChanged;
            tick = newTick;
        }

        public ContractPropertyEntity GetContractProperty() => property;

        public NativeCodeID CodeID => property.CodeID;

        public string Code => CodeID.code;

        public NativeExchange Exch => CodeID.exch;

        public string StrSymbolName => property.StrSymbolName;

        public bool IsOption => CodeID.category == NativeCategory.OPTIONS;

        /// <summary>最新价的变动（闪烁用，复位后为 None）</summary>
        public PriceChangeStatus LastPriceIsChanged { get; private set; }

        public void ResetLastPriceIsChanged() => LastPriceIsChanged = PriceChangeStatus.None;

        /// <summary>今结算：收盘前为最新价</summary>
        public double SettlePrice => tick.last;

        public string StrExpiredDate => IsOption ? property.ExpiredDate.ToString("yyyy-MM-dd") : string.Empty;

        /// <summary>期权标的的名称</summary>
        public string GetTargetName() => IsOption ? NativeQuoteSource.GetProperty(property.GetTargetCodeID().id)?.symbolName : string.Empty;

        public TickDeepLevelEntity GetOptionTargetTick() => OptionHelper.GetOptionTargetTick(this);

        public double Last => tick.last;

        public double Ask0 => tick.ask0;

        public double Bid0 => tick.bid0;

        public int AskVol0 => tick.askVol0;

        public int BidVol0 => tick.bidVol0;

        public double PreClose => tick.preClose;

        /// <summary>涨跌</summary>
        public double FluctuationC => tick.last - tick.preClose;

        /// <summary>涨跌幅（比值，0.0123 即 1.23%）</summary>
        public double FluctuationCSpread => tick.preClose == 0 ? 0 : (tick.last - tick.preClose) / tick.preClose;

        public long TotalVol => tick.totalVol;

        public int TickVol => tick.tickVol;

        public double TurnOver => tick.turnover;

        public double OpenInt => tick.openInt;

        /// <summary>日增仓</summary>
        public double OpenIntChg => tick.openInt - tick.preOpenInt;

        /// <summary>增仓比（%）</summary>
        public double OpenIntChgRange => tick.preOpenInt == 0 ? 0 : OpenIntChg / tick.preOpenInt * 100;

        /// <summary>沉淀资金</summary>
        public double OpenCapital => tick.openInt * tick.last * property.NativeCodeProperty.multiplier;

        /// <summary>时间（毫秒时间戳）</summary>
        public long Time => tick.time == default(DateTime) ? 0 : (long)(tick.time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

        // 期货报价（FuturesQuotes）用到的派生值
        public int NoChangeTimes { get; set; }

        /// <summary>今日无成交</summary>
        public bool Cleared => tick.totalVol == 0;

        public bool IsDisplayZero => false;

        public double Open => tick.open;

        public double High => tick.high;

        public double Low => tick.low;

        public double PreClosePrice => tick.preClose;

        /// <summary>昨结算（此行情源以昨收为昨结）</summary>
        public double PreSettlePrice => tick.preClose;

        public double TodayClose => 0;

        public double UpperLimit => Math.Round(PreSettlePrice * 1.1 / property.PriceTick) * property.PriceTick;

        public double LowerLimit => Math.Round(PreSettlePrice * 0.9 / property.PriceTick) * property.PriceTick;

        /// <summary>结算价涨跌</summary>
        public double Fluctuation => tick.last - PreSettlePrice;

        public double FluctuationSpread => PreSettlePrice == 0 ? 0 : Fluctuation / PreSettlePrice;

        public double AvgPrice => tick.totalVol == 0 ? 0 : tick.turnover / (tick.totalVol * property.NContractUnit);

        /// <summary>振幅</summary>
        public double StockAmplitude => tick.preClose == 0 ? 0 : (tick.high - tick.low) / tick.preClose;

        /// <summary>委比</summary>
        public double CommitteeThan => tick.bidVol0 + tick.askVol0 == 0 ? 0 : (double)(tick.bidVol0 - tick.askVol0) / (tick.bidVol0 + tick.askVol0);

        /// <summary>量比（无历史均量，为 0）</summary>
        public double QuantityRange => 0;

        // 持仓统计（行情源的账户无持仓）
        public double NetPosition => 0;

        public double NetLever => 0;

        public double NetMarketValue => 0;

        public double TodayProfit => 0;

        // 期权值（在 OptionHelper.CalcOptionData 之外为 0）
        public double InnerValue { get; set; }

        public double TimeValue { get; set; }

        public double InnerVol { get; set; }

        public double AbstractPrice { get; set; }

        public double Delta { get; set; }

        public double Gamma { get; set; }

        public double Theta { get; set; }

        public double Vega { get; set; }

        public double Rho { get; set; }

        /// <summary>期权剩余天数</summary>
        public int ValidDays => IsOption ? Math.Max(0, (property.ExpiredDate.Date - DateTime.Today).Days) : 0;

        public string CustomField1 { get; set; }

        public string CustomField2 { get; set; }

        public string CustomField3 { get; set; }
    }

    /// <summary>表格的一行：行情与用户附加的标记、序号、自定义字段</summary>
    public class TickDeepLevelModel : System.ComponentModel.INotifyPropertyChanged
    {
        private TickDeepLevelEntity tickEntity;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>行情（每次赋值都通知，表格重画该行）</summary>
        public TickDeepLevelEntity TickEntity
        {
            get => tickEntity;
            set
            {
                tickEntity = value;
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(TickEntity)));
            }
        }

        /// <summary>显示序号（置顶、移动时调整）</summary>
        public int Index { get; set; }

        /// <summary>保存的排序序号</summary>
        public int SortIndex { get; set; }

        public int CustomFieldFlag1 { get; set; }

        public int CustomFieldFlag2 { get; set; }

        public int CustomFieldFlag3 { get; set; }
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
