// Stand-in for the terminal's quote header templates (BriviVik.Modules.Common.Model with the enums it shares with the quote
// module): a template is a named list of columns, kept as one XML file per template under the user-data root.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BriviVik.Modules.Common.Model;
using DalnoTia.Modules.Quote.Enums;
using DalnoTia.Modules.Quote.View.SubItems;
using DalnoTia.Modules.Quote.ViewModel.SubItems;

namespace DalnoTia.Modules.Quote.Enums
{
    public enum EHeaderHorzAlignment
    {
        Default,
        Near,
        Center,
        Far,
    }
}

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    public enum EFixedStyle
    {
        None,
        Left,
        Right,
    }
}

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>表头模板的种类（各存一个目录）</summary>
    public enum EHeaderTemplateType
    {
        Quote,
        Stock,
    }
}

namespace BriviVik.Modules.Common.Model
{
    /// <summary>表头模板的一列</summary>
    public class HeaderItemModel
    {
        public HeaderItemModel()
        {
        }

        public HeaderItemModel(string headerCaption, string fieldName, string headerName, int index, EHeaderHorzAlignment headerHAlign, EFixedStyle fixedStyle, bool isVisible, int maxWidth = 0, int headerWidth = 0, bool allowFilter = false)
        {
            HeaderCaption = headerCaption;
            FieldName = fieldName;
            HeaderName = headerName;
            Index = index;
            HeaderHAlign = headerHAlign;
            FixedStyle = fixedStyle;
            IsVisible = isVisible;
            MaxWidth = maxWidth;
            HeaderWidth = headerWidth;
            AllowFilter = allowFilter;
        }

        public string HeaderCaption { get; set; }

        public string FieldName { get; set; }

        public string HeaderName { get; set; }

        public int Index { get; set; }

        public EHeaderHorzAlignment HeaderHAlign { get; set; }

        public EFixedStyle FixedStyle { get; set; }

        public bool IsVisible { get; set; } = true;

        public int MaxWidth { get; set; }

        public int HeaderWidth { get; set; }

        public bool AllowFilter { get; set; }

        public HeaderItemModel Clone() => (HeaderItemModel)MemberwiseClone();
    }

    /// <summary>表头模板：名称、标题与各列</summary>
    public class HeaderTemplateModel
    {
        /// <summary>模板名（文件名）</summary>
        public string TemplateName { get; set; }

        /// <summary>显示的标题（空时为模板名）</summary>
        public string TemplateTitle
        {
            get => string.IsNullOrEmpty(templateTitle) ? TemplateName : templateTitle;
            set => templateTitle = value;
        }

        private string templateTitle;

        public bool IsDefault { get; set; }

        public bool IsSystem { get; set; }

        public List<HeaderItemModel> HeaderItems { get; set; } = new List<HeaderItemModel>();

        /// <summary>按列顺序重编 Index</summary>
        public void ResetIndex()
        {
            for (var i = 0; i < HeaderItems.Count; i++)
            {
                HeaderItems[i].Index = i;
            }
        }

        /// <summary>深复制（各列也复制）</summary>
        public object Clone()
        {
            var copy = (HeaderTemplateModel)MemberwiseClone();
            copy.HeaderItems = HeaderItems.Select(x => x.Clone()).ToList();
            return copy;
        }
    }
}

namespace BriviVik.Common
{
    /// <summary>行情表的全部可选列</summary>
    public static class AllHeaderItemConstant
    {
        public const string BasicData_Prefix = "BasicData_";
        public const string IndexData_Prefix = "IndexData_";
        public const string ExtenedData_Prefix = "ExtenedData_";
        public const string Mark_Prefix = "Mark";

        private static HeaderItemModel Item(string caption, string fieldName, EHeaderHorzAlignment align = EHeaderHorzAlignment.Far) =>
            new HeaderItemModel(caption, fieldName, "gc" + fieldName.Replace(".", string.Empty), 0, align, EFixedStyle.None, true);

        public static readonly HeaderItemModel gcSortIndex = Item("序号", "SortIndex", EHeaderHorzAlignment.Center);
        public static readonly HeaderItemModel gcCode = Item("代码", "TickEntity.Code", EHeaderHorzAlignment.Near);
        public static readonly HeaderItemModel gcStrSymbolName = Item("名称", "TickEntity.StrSymbolName", EHeaderHorzAlignment.Near);
        public static readonly HeaderItemModel gcCustomField1 = Item("分类1", "TickEntity.CustomField1", EHeaderHorzAlignment.Near);
        public static readonly HeaderItemModel gcCustomField2 = Item("分类2", "TickEntity.CustomField2", EHeaderHorzAlignment.Near);
        public static readonly HeaderItemModel gcCustomField3 = Item("分类3", "TickEntity.CustomField3", EHeaderHorzAlignment.Near);
        public static readonly HeaderItemModel gcLast = Item("最新价", "TickEntity.Last");
        public static readonly HeaderItemModel gcFluctuationC = Item("涨跌", "TickEntity.FluctuationC");
        public static readonly HeaderItemModel gcFluctuationCSpread = Item("涨幅%", "TickEntity.FluctuationCSpread");
        public static readonly HeaderItemModel gcFluctuation = Item("结算价涨跌", "TickEntity.Fluctuation");
        public static readonly HeaderItemModel gcFluctuationSpread = Item("结算价涨幅%", "TickEntity.FluctuationSpread");
        public static readonly HeaderItemModel gcTickVol = Item("现手", "TickEntity.TickVol");
        public static readonly HeaderItemModel gcTotalVol = Item("成交量", "TickEntity.TotalVol");
        public static readonly HeaderItemModel gcQuantityRange = Item("量比", "TickEntity.QuantityRange");
        public static readonly HeaderItemModel gcTurnOver = Item("成交额", "TickEntity.TurnOver");
        public static readonly HeaderItemModel gcOpenInt = Item("持仓量", "TickEntity.OpenInt");
        public static readonly HeaderItemModel gcOpenCapital = Item("沉淀资金", "TickEntity.OpenCapital");
        public static readonly HeaderItemModel gcOpenIntChg = Item("日增仓", "TickEntity.OpenIntChg");
        public static readonly HeaderItemModel gcOpenIntChgRange = Item("增仓比", "TickEntity.OpenIntChgRange");
        public static readonly HeaderItemModel gcBid0 = Item("买价", "TickEntity.Bid0");
        public static readonly HeaderItemModel gcBidVol0 = Item("买量", "TickEntity.BidVol0");
        public static readonly HeaderItemModel gcAsk0 = Item("卖价", "TickEntity.Ask0");
        public static readonly HeaderItemModel gcAskVol0 = Item("卖量", "TickEntity.AskVol0");
        public static readonly HeaderItemModel gcAvgPrice = Item("均价", "TickEntity.AvgPrice");
        public static readonly HeaderItemModel gcHigh = Item("最高", "TickEntity.High");
        public static readonly HeaderItemModel gcLow = Item("最低", "TickEntity.Low");
        public static readonly HeaderItemModel gcOpen = Item("开盘", "TickEntity.Open");
        public static readonly HeaderItemModel gcPreClosePrice = Item("昨收", "TickEntity.PreClosePrice");
        public static readonly HeaderItemModel gcPreSettlePrice = Item("昨结", "TickEntity.PreSettlePrice");
        public static readonly HeaderItemModel gcCommitteeThan = Item("委比", "TickEntity.CommitteeThan");
        public static readonly HeaderItemModel gcStockAmplitude = Item("振幅", "TickEntity.StockAmplitude");
        public static readonly HeaderItemModel gcUpperLimit = Item("涨停价", "TickEntity.UpperLimit");
        public static readonly HeaderItemModel gcLowerLimit = Item("跌停价", "TickEntity.LowerLimit");
        public static readonly HeaderItemModel gcTodayClose = Item("收盘", "TickEntity.TodayClose");
        public static readonly HeaderItemModel gcSettlePrice = Item("结算价", "TickEntity.SettlePrice");
        public static readonly HeaderItemModel gcExch = Item("交易所", "TickEntity.Exch", EHeaderHorzAlignment.Near);
        public static readonly HeaderItemModel gcTime = Item("时间", "TickEntity.Time", EHeaderHorzAlignment.Near);
        public static readonly HeaderItemModel gcTodayProfit = Item("今日盈亏", "TickEntity.TodayProfit");
        public static readonly HeaderItemModel gcNetLeverSort = Item("净杠杆", "TickEntity.NetLeverSort");
        public static readonly HeaderItemModel gcNetMarketValue = Item("净市值", "TickEntity.NetMarketValue");
        public static readonly HeaderItemModel gcNetPosition = Item("净持仓", "TickEntity.NetPosition");
        public static readonly HeaderItemModel gcValidDays = Item("剩余天数", "TickEntity.ValidDays");
        public static readonly HeaderItemModel gcInnerValue = Item("内在价值", "TickEntity.InnerValue");
        public static readonly HeaderItemModel gcTimeValue = Item("时间价值", "TickEntity.TimeValue");
        public static readonly HeaderItemModel gcInnerVol = Item("隐含波动率", "TickEntity.InnerVol");
        public static readonly HeaderItemModel gcDelta = Item("Delta", "TickEntity.Delta");
        public static readonly HeaderItemModel gcGamma = Item("Gamma", "TickEntity.Gamma");
        public static readonly HeaderItemModel gcTheta = Item("Theta", "TickEntity.Theta");
        public static readonly HeaderItemModel gcVega = Item("Vega", "TickEntity.Vega");
        public static readonly HeaderItemModel gcRho = Item("Rho", "TickEntity.Rho");
        public static readonly HeaderItemModel gcAbstractPrice = Item("理论价", "TickEntity.AbstractPrice");
        public static readonly HeaderItemModel gcStrExpiredDate = Item("到期日", ExtenedData_Prefix + "StrExpiredDate", EHeaderHorzAlignment.Center);
        public static readonly HeaderItemModel gcStrikePrice = Item("行权价", ExtenedData_Prefix + "StrikePrice");
        public static readonly HeaderItemModel gcTargetName = Item("标的", ExtenedData_Prefix + "TargetName", EHeaderHorzAlignment.Near);
        public static readonly HeaderItemModel gcTargetPrice = Item("标的价", ExtenedData_Prefix + "TargetPrice");
        public static readonly HeaderItemModel gcTargetFluctuationCSpread = Item("标的涨幅%", ExtenedData_Prefix + "TargetFluctuationCSpread");
        public static readonly HeaderItemModel gcOptionCallPut = Item("看涨看跌", ExtenedData_Prefix + "OptionCallPut", EHeaderHorzAlignment.Center);

        public static readonly HeaderItemModel gcMark1 = Mark(1);
        public static readonly HeaderItemModel gcMark2 = Mark(2);
        public static readonly HeaderItemModel gcMark3 = Mark(3);
        public static readonly HeaderItemModel gcMark4 = Mark(4);
        public static readonly HeaderItemModel gcMark5 = Mark(5);
        public static readonly HeaderItemModel gcMark6 = Mark(6);
        public static readonly HeaderItemModel gcMark7 = Mark(7);
        public static readonly HeaderItemModel gcMark8 = Mark(8);
        public static readonly HeaderItemModel gcMark9 = Mark(9);
        public static readonly HeaderItemModel gcMark10 = Mark(10);

        private static HeaderItemModel Mark(int index)
        {
            var item = Item("标记" + index, Mark_Prefix + index, EHeaderHorzAlignment.Center);
            item.IsVisible = false;
            return item;
        }

        public static readonly HeaderItemModel gcBaseDataField1 = BaseData("总股本");
        public static readonly HeaderItemModel gcBaseDataField2 = BaseData("流通股本");
        public static readonly HeaderItemModel gcBaseDataField3 = BaseData("总市值");
        public static readonly HeaderItemModel gcBaseDataField4 = BaseData("流通市值");
        public static readonly HeaderItemModel gcBaseDataField5 = BaseData("换手率");
        public static readonly HeaderItemModel gcBaseDataField6 = BaseData("市盈率");
        public static readonly HeaderItemModel gcBaseDataField7 = BaseData("市净率");
        public static readonly HeaderItemModel gcBaseDataField8 = BaseData("每股收益");
        public static readonly HeaderItemModel gcBaseDataField9 = BaseData("每股净资产");
        public static readonly HeaderItemModel gcBaseDataField10 = BaseData("每股公积金");
        public static readonly HeaderItemModel gcBaseDataField11 = BaseData("销售毛利率");
        public static readonly HeaderItemModel gcBaseDataField12 = BaseData("加权净资产收益率");
        public static readonly HeaderItemModel gcBaseDataField13 = BaseData("资产负债比率");
        public static readonly HeaderItemModel gcBaseDataField14 = BaseData("股东权益比");
        public static readonly HeaderItemModel gcBaseDataField15 = BaseData("营业总收入");
        public static readonly HeaderItemModel gcBaseDataField16 = BaseData("营业总收入同比");
        public static readonly HeaderItemModel gcBaseDataField17 = BaseData("归母净利润");
        public static readonly HeaderItemModel gcBaseDataField18 = BaseData("归母净利润同比");
        public static readonly HeaderItemModel gcBaseDataField19 = BaseData("净资产");
        public static readonly HeaderItemModel gcBaseDataField20 = BaseData("总资产");
        public static readonly HeaderItemModel gcBaseDataField21 = BaseData("总负债");
        public static readonly HeaderItemModel gcBaseDataField22 = BaseData("货币资金");
        public static readonly HeaderItemModel gcBaseDataField23 = BaseData("应收账款");
        public static readonly HeaderItemModel gcBaseDataField24 = BaseData("存货");
        public static readonly HeaderItemModel gcBaseDataField25 = BaseData("固定资产");
        public static readonly HeaderItemModel gcBaseDataField26 = BaseData("经营现金流");
        public static readonly HeaderItemModel gcBaseDataField27 = BaseData("投资现金流");
        public static readonly HeaderItemModel gcBaseDataField28 = BaseData("筹资现金流");
        public static readonly HeaderItemModel gcBaseDataField29 = BaseData("股东人数");
        public static readonly HeaderItemModel gcBaseDataField30 = BaseData("上市时间");
        public static readonly HeaderItemModel gcBaseDataField31 = BaseData("报告时间");
        public static readonly HeaderItemModel gcBaseDataField32 = BaseData("更新时间");

        private static HeaderItemModel BaseData(string name)
        {
            var item = Item(name, BasicData_Prefix + name);
            item.IsVisible = false;
            return item;
        }
    }

    /// <summary>表头模板与默认布局的文件位置</summary>
    public static partial class SystemConfig
    {
        public const string SysFuturesHeaderTemplate = "SysFutures";
        public const string SysStockHeaderTemplate = "SysStock";
        public const string SysOptionHeaderTemplate = "SysOption";
        public const string SysIndexHeaderTemplate = "SysIndex";

        /// <summary>用户的某类表头模板目录（用户数据根下 HeaderTemplates/类型）</summary>
        public static string GetHeaderTemplateTypePath(EHeaderTemplateType type) => Path.Combine(Base.CommonWorkDatas.Root, "HeaderTemplates", type.ToString());

        /// <summary>随程序带的某类默认表头模板目录</summary>
        public static string GetDefaultHeaderTemplatePath(EHeaderTemplateType type) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "HeaderTemplates", type.ToString());

        public static string GetHeaderTemplateTypeFile(EHeaderTemplateType type, string templateName) => Path.Combine(GetHeaderTemplateTypePath(type), templateName + ".xml");

        public static string GetDefaultHeaderTemplateFile(EHeaderTemplateType type, string templateName) => Path.Combine(GetDefaultHeaderTemplatePath(type), templateName + ".xml");

        /// <summary>保存的缺省表格布局</summary>
        public static string DefFuturesGridLayoutFile => Path.Combine(UserLayoutFilePath, "DefFuturesGrid.layout");

        /// <summary>保存的缺省行情设置</summary>
        public static string DefQuoteSettingFile => Path.Combine(TBUserSettingsFile, "DefQuoteSetting.xml");
    }

    public static partial class CommonHelper
    {
        /// <summary>某类的全部表头模板（按文件名）</summary>
        public static List<HeaderTemplateModel> GetHeaderTemplates(EHeaderTemplateType type)
        {
            var dir = SystemConfig.GetHeaderTemplateTypePath(type);
            if (!Directory.Exists(dir))
            {
                return new List<HeaderTemplateModel>();
            }
            return Directory.GetFiles(dir, "*.xml").OrderBy(x => x, StringComparer.Ordinal)
                .Select(Serializer.XmlDeserializerFromFile<HeaderTemplateModel>).Where(x => x != null).ToList();
        }

        public static string GetTemplateFilePath(string templateName, EHeaderTemplateType type = EHeaderTemplateType.Quote) => SystemConfig.GetHeaderTemplateTypeFile(type, templateName);
    }
}
