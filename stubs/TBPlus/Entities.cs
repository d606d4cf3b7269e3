// Stand-in for the terminal's TBPlus entities: the pattern (mode) items of the strategy creator, the insert-goods search
// types and results; the pattern service (the formula table's formulas with a text signal).
using System;
using System.Collections.Generic;
using System.Linq;

namespace TBPlus.Modules.Entities.StrategyCreator
{
    public class CPatternItem
    {
        public string StrategyName { get; set; }

        public string StrategyDesc { get; set; }
    }
}

namespace TBPlus.Modules.Entities.StockUnit
{
    using TBPlus.Modules.Entities.Tactic;

    /// <summary>选股单元中的公式：公式设置及其作者与代码</summary>
    /// <summary>K线按交易时间切分的方式</summary>
    public enum EKCutTradeTimeFlag
    {
        [System.ComponentModel.Description("不切分")] None,
        [System.ComponentModel.Description("按交易时段切分")] Session,
        [System.ComponentModel.Description("按交易日切分")] Day,
    }

    public class StockFormularModel
    {
        public StockFormularModel(CTacticSetting tacticSetting)
        {
            TacticSetting = tacticSetting;
        }

        public CTacticSetting TacticSetting { get; }

        public string Code => TacticSetting.Master.Code;

        public string Author => TacticSetting.Master.Author;

        /// <summary>参数（名=值，逗号分隔）</summary>
        public string ParamDesc => string.Join(",", TacticSetting.Parameters.Select(p => p.Name + "=" + p.Value));
    }
}

namespace TBPlus.Modules.Entities.TradeUnit
{
    using TBPlus.Services.Model.GoodsProperty;

    /// <summary>有数据范围与K线数据设置的设置</summary>
    public interface IKChartDataRangeSetting
    {
        DataRangeSetting DataRangeSetting { get; set; }

        KChartGoodsDataSetting KChartGoodsDataSetting { get; set; }
    }

    /// <summary>数据范围设置：样本K线根数</summary>
    public class DataRangeSetting
    {
        public int SampleBars { get; set; } = 100;

        /// <summary>样本K线根数（界面的数值框）</summary>
        public decimal SampleValue { get => SampleBars; set => SampleBars = (int)value; }

        /// <summary>按日期取样本</summary>
        public bool IsRangeDate { get; set; }

        public DateTime SampleStartDate { get; set; } = DateTime.Today.AddYears(-1);

        public bool EnableSampleEndDate { get; set; }

        public DateTime SampleEndDate { get; set; } = DateTime.Today;

        public bool IsEndDate => IsRangeDate && EnableSampleEndDate;

        public DataRange DataRange { get; set; } = new DataRange();

        /// <summary>把样本设置写入数据范围</summary>
        public void SampleSettingToDataRange(bool force)
        {
            DataRange.BarCount = SampleBars;
        }
    }

    /// <summary>交易单元：分组、名称与其中的合约</summary>
    public class TradeUnitModel
    {
        public string GroupName { get; set; }

        public string UnitName { get; set; }

        public List<TradeGoodsModel> Goods { get; } = new List<TradeGoodsModel>();
    }

    /// <summary>交易单元中的合约</summary>
    public class TradeGoodsModel
    {
        public TradeGoodsModel(GoodsSettingModel setting)
        {
            GoodsSetting = setting;
        }

        public GoodsSettingModel GoodsSetting { get; }

        public bool Selected { get; set; }
    }

    /// <summary>数据范围：合约与日线根数</summary>
    public class DataRange
    {
        public GoodsKey GoodsKey { get; set; } = new GoodsKey();

        public int BarCount { get; set; } = 100;

        public tbnative.NativeDataRange ConverToNative(KChartGoodsDataSetting setting) => new tbnative.NativeDataRange { CodeID = GoodsKey.ConvertToCodeID(), BarCount = BarCount };
    }

    /// <summary>K线数据设置</summary>
    public class KChartGoodsDataSetting
    {
        public eTradeQuoteType TradeQuoteType { get; set; }

        /// <summary>前复权</summary>
        public bool FormerRights { get; set; }

        public EKChartDataRange eKChartDataRange { get; set; }

        public bool EnableCC { get; set; }

        public bool EnableKCutTradeTime { get; set; }

        public StockUnit.EKCutTradeTimeFlag KCutTradeTimeFlag { get; set; }

        public bool EnableKCutShowEndTime { get; set; }
    }

    /// <summary>交易单元在 K 线页的显示方式</summary>
    public enum eTradeQuoteType
    {
        KLine,
        KLineAndSummary,
        PrimaryIndex,
    }

    public enum EKChartDataRange
    {
        [System.ComponentModel.Description("全部数据")] All,
        [System.ComponentModel.Description("样本数据")] Sample,
    }

    /// <summary>交易设置</summary>
    public class TradeSetting
    {
        public tbnative.NativeInstrumentTradeSetting ConvertToNativeInstrumentTradeSetting() => new tbnative.NativeInstrumentTradeSetting();
    }

    /// <summary>合约的设置：数据范围、K线数据与交易设置</summary>
    public class GoodsSettingModel
    {
        public GoodsSettingModel()
            : this(new GoodsKey())
        {
        }

        public GoodsSettingModel(GoodsKey key)
        {
            DataRangeSetting = new DataRangeSetting { DataRange = new DataRange { GoodsKey = key } };
        }

        /// <summary>复制另一份设置的合约与名称</summary>
        public GoodsSettingModel(GoodsSettingModel other)
            : this(other.DataRangeSetting.DataRange.GoodsKey)
        {
            GoodsName = other.GoodsName;
        }

        public string GoodsName { get; set; }

        public DataRangeSetting DataRangeSetting { get; set; }

        public KChartGoodsDataSetting KChartGoodsDataSetting { get; set; } = new KChartGoodsDataSetting();

        public TradeSetting TradeSetting { get; } = new TradeSetting();
    }
}

namespace TBPlus.Modules.Entities.Insert
{
    [Flags]
    public enum ESearchType
    {
        StkContract = 1,
        PlexContract = 2,
        SpecialShow = 4,
        Futures = 8,
        Stock = 16,
        Foreign = 32,
        Bonds = 64,
        CustomIndexGoods = 128,
        Tactics = 256,
    }
}

namespace TBPlus.Modules.Interfaces.Insert
{
    public class InsertedEventArgs : EventArgs
    {
        public List<BriviVik.Modules.Common.GoodsItem> InsertGoodsItems { get; set; }

        /// <summary>选中的公式</summary>
        public List<BriviVik.Modules.Model.Quote.CFuncModel> InsertTacticItems { get; set; }

        /// <summary>选中时按着 Shift</summary>
        public bool UseShift { get; set; }
    }
}

namespace TBPlus.Modules.Interfaces.StrategyCreator
{
    public enum NativeRuleStyleType
    {
        NB_RULE_ALL_TYPE,
    }
}

namespace TBPlus.Modules.Interfaces.StrategyCreator
{
    using System.ComponentModel.Composition;
    using System.Linq;
    using tbnative;
    using TBPlus.Modules.Entities.StrategyCreator;

    /// <summary>模式：公式表中输出文字信号的公式</summary>
    [Export(typeof(IPatternCreatorService))]
    public class PatternCreatorService : IPatternCreatorService
    {
        public List<CPatternItem> GetPatternItems(bool x1, bool x2, NativeRuleVisualType visualType, bool x4, bool x5, bool x6, bool x7) => GetPatternItems(x1, x2, visualType, NativeRuleStyleType.NB_RULE_ALL_TYPE, x5, x6);

        public List<CPatternItem> GetPatternItems(bool x1, bool x2, NativeRuleVisualType visualType, NativeRuleStyleType styleType, bool x5, bool x6)
        {
            return CNativeStrategy.All().Where(x => x.GetPlotInfo().Any(p => p.ePlotType == NativePlotType.NativePlotType_String))
                .Select(x => new CPatternItem { StrategyName = x.Name, StrategyDesc = x.Code }).ToList();
        }
    }
}
