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

        public DateTime Time => tick.time;
    }

    /// <summary>表格的一行：行情与用户附加的标记、序号、自定义字段</summary>
    public class TickDeepLevelModel
    {
        public TickDeepLevelEntity TickEntity { get; set; }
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
