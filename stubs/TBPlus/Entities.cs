// Stand-in for the terminal's TBPlus entities: the pattern (mode) items of the strategy creator, the insert-goods search
// types and results.
using System;
using System.Collections.Generic;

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
    public class StockFormularModel
    {
        public StockFormularModel(CTacticSetting tacticSetting)
        {
            TacticSetting = tacticSetting;
        }

        public CTacticSetting TacticSetting { get; }

        public string Code => TacticSetting.Master.Code;

        public string Author => TacticSetting.Master.Author;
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

        public DataRange DataRange { get; set; } = new DataRange();

        /// <summary>把样本设置写入数据范围</summary>
        public void SampleSettingToDataRange(bool force)
        {
            DataRange.BarCount = SampleBars;
        }
    }

    /// <summary>数据范围：合约与日线根数</summary>
    public class DataRange
    {
        public GoodsKey GoodsKey { get; set; } = new GoodsKey();

        public int BarCount { get; set; } = 100;

        public string TermDescEx => "日线 " + BarCount + " 根";

        public tbnative.NativeDataRange ConverToNative(KChartGoodsDataSetting setting) => new tbnative.NativeDataRange { CodeID = GoodsKey.ConvertToCodeID(), BarCount = BarCount };
    }

    /// <summary>K线数据设置</summary>
    public class KChartGoodsDataSetting
    {
    }

    /// <summary>交易设置</summary>
    public class TradeSetting
    {
        public tbnative.NativeInstrumentTradeSetting ConvertToNativeInstrumentTradeSetting() => new tbnative.NativeInstrumentTradeSetting();
    }

    /// <summary>合约的设置：数据范围、K线数据与交易设置</summary>
    public class GoodsSettingModel
    {
        public GoodsSettingModel(GoodsKey key)
        {
            DataRangeSetting = new DataRangeSetting { DataRange = new DataRange { GoodsKey = key } };
        }

        public string GoodsCode => DataRangeSetting.DataRange.GoodsKey.Goods;

        public string GoodsName { get; set; }

        public DataRangeSetting DataRangeSetting { get; }

        public KChartGoodsDataSetting KChartGoodsDataSetting { get; } = new KChartGoodsDataSetting();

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
    }
}

namespace TBPlus.Modules.Interfaces.Insert
{
    public class InsertedEventArgs : EventArgs
    {
        public List<BriviVik.Modules.Common.InsertGoodsItem> InsertGoodsItems { get; set; }
    }
}
