/*
 * Builds the fixed catalogue of table columns the quote views can offer. It covers option
 * extension columns bound under ExData., tick columns bound under TickEntity., ten mark columns
 * and thirty-two basic-data columns. Every entry goes through Item, so all share the
 * system-template source, a header name made from the field name, index 0 and a visible start;
 * Hidden then switches the mark and basic-data entries off. Each property is initialised once and
 * its getter always returns that same instance, so editing a returned column changes it for every
 * reader; HeaderItemModel.Clone gives a private copy.
 */
using BriviVik.Modules.Common.Model;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using TBControls.TableControl.Element;

namespace BriviVik.Common
{
    /// <summary>
    /// 报价表的预置列：序号与期权扩展数据列
    /// </summary>
    public static class AllHeaderItemConstant
    {
        /// <summary>
        /// Shared factory for every preset. It fixes Source to ColumnSource.SystemTemplate, Index
        /// to 0, FixedStyle to None and IsVisible to true, and right-aligns (Far) unless told
        /// otherwise. Width, MaxWidth, best fit, filter and sort keep the constructor's defaults
        /// (0, 0, true, false, None).
        /// </summary>
        private static HeaderItemModel Item(string caption, string fieldName, HorzAlignment alignment = HorzAlignment.Far)
        {
            // The header name is "gc" plus the full field name, dots included. Item("最新价",
            // "TickEntity.Last") yields "gcTickEntity.Last", not the property name gcLast; the two
            // agree only for plain fields such as gcSortIndex.
            return new HeaderItemModel(caption, fieldName, ColumnSource.SystemTemplate, "gc" + fieldName, 0, alignment, EFixedStyle.None, true);
        }

        /// <summary>
        /// The row-number column binds to SortIndex directly, with no ExData. or TickEntity. path,
        /// and is centred.
        /// </summary>
        public static HeaderItemModel gcSortIndex { get; } = Item("序号", "SortIndex", HorzAlignment.Center);

        /// <summary>
        /// The option columns from here to gcOptionCallPut read from ExData. The expiry date and
        /// the call/put flag are centred, the underlying's name is left-aligned, and prices and
        /// change are right-aligned.
        /// </summary>
        public static HeaderItemModel gcStrExpiredDate { get; } = Item("到期日", "ExData.StrExpiredDate", HorzAlignment.Center);

        public static HeaderItemModel gcStrikePrice { get; } = Item("行权价", "ExData.StrikePrice");

        public static HeaderItemModel gcTargetName { get; } = Item("标的名称", "ExData.TargetName", HorzAlignment.Near);

        public static HeaderItemModel gcTargetPrice { get; } = Item("标的价格", "ExData.TargetPrice");

        public static HeaderItemModel gcTargetFluctuationCSpread { get; } = Item("标的涨幅", "ExData.TargetFluctuationCSpread");

        public static HeaderItemModel gcOptionCallPut { get; } = Item("看涨看跌", "ExData.OptionCallPut", HorzAlignment.Center);

        // 期货报价（FuturesQuotes）的全部可选列：行情字段、标记、基础数据（后两种默认隐藏），各前缀后为标记号、财务项或指标名
        public const string ExtenedData_Prefix = "ExData.";

        /// <summary>
        /// No preset uses this prefix. IndexTemplateItem.Convert writes the same "IndexData." text
        /// as a literal in front of the composed group and formula key.
        /// </summary>
        public const string IndexData_Prefix = "IndexData.";

        /// <summary>
        /// Joined directly to a financial item name, so gcBaseDataField1 binds to "BasicData.总股本"
        /// and gets the header name "gcBasicData.总股本".
        /// </summary>
        public const string BasicData_Prefix = "BasicData.";

        /// <summary>
        /// Unlike the other prefixes it has no trailing dot: Mark_Prefix + "10" is "Mark10", which
        /// gives the header name "gcMark10".
        /// </summary>
        public const string Mark_Prefix = "Mark";

        /// <summary>
        /// Turns off an already built column and returns the same object, so it can wrap Item
        /// inside a property initialiser. Only IsVisible changes; all other settings stay as Item
        /// set them.
        /// </summary>
        private static HeaderItemModel Hidden(HeaderItemModel item)
        {
            item.IsVisible = false;
            return item;
        }

        /// <summary>
        /// The tick columns from here to gcAbstractPrice bind to members of TickEntity and all
        /// start visible. Code, name and the three categories are left-aligned; numbers are
        /// right-aligned.
        /// </summary>
        public static HeaderItemModel gcCode { get; } = Item("代码", "TickEntity.Code", HorzAlignment.Near);

        public static HeaderItemModel gcStrSymbolName { get; } = Item("名称", "TickEntity.StrSymbolName", HorzAlignment.Near);

        /// <summary>
        /// The three category columns match QuoteCustomField 1 to 3 through the CustomField1 to
        /// CustomField3 suffixes.
        /// </summary>
        public static HeaderItemModel gcCustomField1 { get; } = Item("分类1", "TickEntity.CustomField1", HorzAlignment.Near);

        public static HeaderItemModel gcCustomField2 { get; } = Item("分类2", "TickEntity.CustomField2", HorzAlignment.Near);

        public static HeaderItemModel gcCustomField3 { get; } = Item("分类3", "TickEntity.CustomField3", HorzAlignment.Near);

        public static HeaderItemModel gcLast { get; } = Item("最新价", "TickEntity.Last");

        /// <summary>
        /// FluctuationC and FluctuationCSpread carry the plain change and change-percent captions.
        /// Fluctuation and FluctuationSpread below carry the settlement-price versions.
        /// </summary>
        public static HeaderItemModel gcFluctuationC { get; } = Item("涨跌", "TickEntity.FluctuationC");

        public static HeaderItemModel gcFluctuationCSpread { get; } = Item("涨幅%", "TickEntity.FluctuationCSpread");

        public static HeaderItemModel gcFluctuation { get; } = Item("结算价涨跌", "TickEntity.Fluctuation");

        public static HeaderItemModel gcFluctuationSpread { get; } = Item("结算价涨幅%", "TickEntity.FluctuationSpread");

        public static HeaderItemModel gcTickVol { get; } = Item("现手", "TickEntity.TickVol");

        public static HeaderItemModel gcTotalVol { get; } = Item("成交量", "TickEntity.TotalVol");

        public static HeaderItemModel gcQuantityRange { get; } = Item("量比", "TickEntity.QuantityRange");

        public static HeaderItemModel gcTurnOver { get; } = Item("成交额", "TickEntity.TurnOver");

        public static HeaderItemModel gcOpenInt { get; } = Item("持仓量", "TickEntity.OpenInt");

        public static HeaderItemModel gcOpenCapital { get; } = Item("沉淀资金", "TickEntity.OpenCapital");

        public static HeaderItemModel gcOpenIntChg { get; } = Item("日增仓", "TickEntity.OpenIntChg");

        public static HeaderItemModel gcOpenIntChgRange { get; } = Item("增仓比", "TickEntity.OpenIntChgRange");

        /// <summary>
        /// Best bid and ask price and volume, all taken from the 0 slot of the TickEntity fields.
        /// </summary>
        public static HeaderItemModel gcBid0 { get; } = Item("买价", "TickEntity.Bid0");

        public static HeaderItemModel gcBidVol0 { get; } = Item("买量", "TickEntity.BidVol0");

        public static HeaderItemModel gcAsk0 { get; } = Item("卖价", "TickEntity.Ask0");

        public static HeaderItemModel gcAskVol0 { get; } = Item("卖量", "TickEntity.AskVol0");

        public static HeaderItemModel gcAvgPrice { get; } = Item("均价", "TickEntity.AvgPrice");

        public static HeaderItemModel gcHigh { get; } = Item("最高", "TickEntity.High");

        public static HeaderItemModel gcLow { get; } = Item("最低", "TickEntity.Low");

        public static HeaderItemModel gcOpen { get; } = Item("开盘", "TickEntity.Open");

        public static HeaderItemModel gcPreClosePrice { get; } = Item("昨收", "TickEntity.PreClosePrice");

        public static HeaderItemModel gcPreSettlePrice { get; } = Item("昨结", "TickEntity.PreSettlePrice");

        public static HeaderItemModel gcCommitteeThan { get; } = Item("委比", "TickEntity.CommitteeThan");

        public static HeaderItemModel gcStockAmplitude { get; } = Item("振幅", "TickEntity.StockAmplitude");

        public static HeaderItemModel gcUpperLimit { get; } = Item("涨停价", "TickEntity.UpperLimit");

        public static HeaderItemModel gcLowerLimit { get; } = Item("跌停价", "TickEntity.LowerLimit");

        public static HeaderItemModel gcTodayClose { get; } = Item("收盘", "TickEntity.TodayClose");

        public static HeaderItemModel gcSettlePrice { get; } = Item("结算价", "TickEntity.SettlePrice");

        /// <summary>
        /// Exchange and time are text-like and are left-aligned, like code and name.
        /// </summary>
        public static HeaderItemModel gcExch { get; } = Item("交易所", "TickEntity.Exch", HorzAlignment.Near);

        public static HeaderItemModel gcTime { get; } = Item("时间", "TickEntity.Time", HorzAlignment.Near);

        public static HeaderItemModel gcTodayProfit { get; } = Item("今日盈亏", "TickEntity.TodayProfit");

        public static HeaderItemModel gcNetLeverSort { get; } = Item("净杠杆", "TickEntity.NetLeverSort");

        public static HeaderItemModel gcNetMarketValue { get; } = Item("净市值", "TickEntity.NetMarketValue");

        public static HeaderItemModel gcNetPosition { get; } = Item("净持仓", "TickEntity.NetPosition");

        /// <summary>
        /// Remaining days, the value columns and the Greeks up to gcAbstractPrice are option
        /// figures. They are read from TickEntity, not from ExData.
        /// </summary>
        public static HeaderItemModel gcValidDays { get; } = Item("剩余天数", "TickEntity.ValidDays");

        public static HeaderItemModel gcInnerValue { get; } = Item("内在价值", "TickEntity.InnerValue");

        public static HeaderItemModel gcTimeValue { get; } = Item("时间价值", "TickEntity.TimeValue");

        public static HeaderItemModel gcInnerVol { get; } = Item("隐含波动率", "TickEntity.InnerVol");

        public static HeaderItemModel gcDelta { get; } = Item("Delta", "TickEntity.Delta");

        public static HeaderItemModel gcGamma { get; } = Item("Gamma", "TickEntity.Gamma");

        public static HeaderItemModel gcTheta { get; } = Item("Theta", "TickEntity.Theta");

        public static HeaderItemModel gcVega { get; } = Item("Vega", "TickEntity.Vega");

        public static HeaderItemModel gcRho { get; } = Item("Rho", "TickEntity.Rho");

        public static HeaderItemModel gcAbstractPrice { get; } = Item("理论价", "TickEntity.AbstractPrice");

        /// <summary>
        /// Ten mark columns, Mark1 to Mark10, centred and hidden from the start through Hidden.
        /// </summary>
        public static HeaderItemModel gcMark1 { get; } = Hidden(Item("标记1", Mark_Prefix + "1", HorzAlignment.Center));

        public static HeaderItemModel gcMark2 { get; } = Hidden(Item("标记2", Mark_Prefix + "2", HorzAlignment.Center));

        public static HeaderItemModel gcMark3 { get; } = Hidden(Item("标记3", Mark_Prefix + "3", HorzAlignment.Center));

        public static HeaderItemModel gcMark4 { get; } = Hidden(Item("标记4", Mark_Prefix + "4", HorzAlignment.Center));

        public static HeaderItemModel gcMark5 { get; } = Hidden(Item("标记5", Mark_Prefix + "5", HorzAlignment.Center));

        public static HeaderItemModel gcMark6 { get; } = Hidden(Item("标记6", Mark_Prefix + "6", HorzAlignment.Center));

        public static HeaderItemModel gcMark7 { get; } = Hidden(Item("标记7", Mark_Prefix + "7", HorzAlignment.Center));

        public static HeaderItemModel gcMark8 { get; } = Hidden(Item("标记8", Mark_Prefix + "8", HorzAlignment.Center));

        public static HeaderItemModel gcMark9 { get; } = Hidden(Item("标记9", Mark_Prefix + "9", HorzAlignment.Center));

        public static HeaderItemModel gcMark10 { get; } = Hidden(Item("标记10", Mark_Prefix + "10", HorzAlignment.Center));

        /// <summary>
        /// Thirty-two basic-data columns, hidden from the start. Each caption is the same text as
        /// the item name after BasicData_Prefix. All keep Item's right alignment, including the
        /// listing, report and update time fields.
        /// </summary>
        public static HeaderItemModel gcBaseDataField1 { get; } = Hidden(Item("总股本", BasicData_Prefix + "总股本"));

        public static HeaderItemModel gcBaseDataField2 { get; } = Hidden(Item("流通股本", BasicData_Prefix + "流通股本"));

        public static HeaderItemModel gcBaseDataField3 { get; } = Hidden(Item("总市值", BasicData_Prefix + "总市值"));

        public static HeaderItemModel gcBaseDataField4 { get; } = Hidden(Item("流通市值", BasicData_Prefix + "流通市值"));

        public static HeaderItemModel gcBaseDataField5 { get; } = Hidden(Item("换手率", BasicData_Prefix + "换手率"));

        public static HeaderItemModel gcBaseDataField6 { get; } = Hidden(Item("市盈率", BasicData_Prefix + "市盈率"));

        public static HeaderItemModel gcBaseDataField7 { get; } = Hidden(Item("市净率", BasicData_Prefix + "市净率"));

        public static HeaderItemModel gcBaseDataField8 { get; } = Hidden(Item("每股收益", BasicData_Prefix + "每股收益"));

        public static HeaderItemModel gcBaseDataField9 { get; } = Hidden(Item("每股净资产", BasicData_Prefix + "每股净资产"));

        public static HeaderItemModel gcBaseDataField10 { get; } = Hidden(Item("每股公积金", BasicData_Prefix + "每股公积金"));

        public static HeaderItemModel gcBaseDataField11 { get; } = Hidden(Item("销售毛利率", BasicData_Prefix + "销售毛利率"));

        public static HeaderItemModel gcBaseDataField12 { get; } = Hidden(Item("加权净资产收益率", BasicData_Prefix + "加权净资产收益率"));

        public static HeaderItemModel gcBaseDataField13 { get; } = Hidden(Item("资产负债比率", BasicData_Prefix + "资产负债比率"));

        public static HeaderItemModel gcBaseDataField14 { get; } = Hidden(Item("股东权益比", BasicData_Prefix + "股东权益比"));

        public static HeaderItemModel gcBaseDataField15 { get; } = Hidden(Item("营业总收入", BasicData_Prefix + "营业总收入"));

        public static HeaderItemModel gcBaseDataField16 { get; } = Hidden(Item("营业总收入同比", BasicData_Prefix + "营业总收入同比"));

        public static HeaderItemModel gcBaseDataField17 { get; } = Hidden(Item("归母净利润", BasicData_Prefix + "归母净利润"));

        public static HeaderItemModel gcBaseDataField18 { get; } = Hidden(Item("归母净利润同比", BasicData_Prefix + "归母净利润同比"));

        public static HeaderItemModel gcBaseDataField19 { get; } = Hidden(Item("净资产", BasicData_Prefix + "净资产"));

        public static HeaderItemModel gcBaseDataField20 { get; } = Hidden(Item("总资产", BasicData_Prefix + "总资产"));

        public static HeaderItemModel gcBaseDataField21 { get; } = Hidden(Item("总负债", BasicData_Prefix + "总负债"));

        public static HeaderItemModel gcBaseDataField22 { get; } = Hidden(Item("货币资金", BasicData_Prefix + "货币资金"));

        public static HeaderItemModel gcBaseDataField23 { get; } = Hidden(Item("应收账款", BasicData_Prefix + "应收账款"));

        public static HeaderItemModel gcBaseDataField24 { get; } = Hidden(Item("存货", BasicData_Prefix + "存货"));

        public static HeaderItemModel gcBaseDataField25 { get; } = Hidden(Item("固定资产", BasicData_Prefix + "固定资产"));

        public static HeaderItemModel gcBaseDataField26 { get; } = Hidden(Item("经营现金流", BasicData_Prefix + "经营现金流"));

        public static HeaderItemModel gcBaseDataField27 { get; } = Hidden(Item("投资现金流", BasicData_Prefix + "投资现金流"));

        public static HeaderItemModel gcBaseDataField28 { get; } = Hidden(Item("筹资现金流", BasicData_Prefix + "筹资现金流"));

        public static HeaderItemModel gcBaseDataField29 { get; } = Hidden(Item("股东人数", BasicData_Prefix + "股东人数"));

        public static HeaderItemModel gcBaseDataField30 { get; } = Hidden(Item("上市时间", BasicData_Prefix + "上市时间"));

        public static HeaderItemModel gcBaseDataField31 { get; } = Hidden(Item("报告时间", BasicData_Prefix + "报告时间"));

        public static HeaderItemModel gcBaseDataField32 { get; } = Hidden(Item("更新时间", BasicData_Prefix + "更新时间"));
    }
}
