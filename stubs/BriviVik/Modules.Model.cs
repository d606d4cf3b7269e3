// Stand-in for the terminal's BriviVik.Modules.Model: the board (QuotesType) tree node, its kinds, the third-level items, the ganged groups, the custom boards and the board export/import contracts that the host's dialogs call.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BriviVik.Modules.Model.Templates;

namespace BriviVik.Modules.Model
{
    public enum EQuotesType
    {
        NORMAL,
        Futures,
        Stock,
        Custom,
        CustomQuotes,
        InterestQuote,
        tagPlateIndexQuote,
        Strip,
        Trend,
        Division,
        EQuotesType_Future,
        EQuotesType_Option,
        EQuotesType_CategoryNotStock,
        EQuotesType_CategoryStock,
        ChinaFuturesOption,
        CommodityOptions,
        FrequencyCustomField,
        CustomCalculationField,
        CustomFieldWithoutHistory,
        CustomConfig,
    }

    /// <summary>字号：x0 最大，x4 最小</summary>
    public enum TBFontSize
    {
        x0,
        x1,
        x2,
        x3,
        x4,
    }

    /// <summary>联动分组</summary>
    public enum GroupID
    {
        None,
        Group1,
        Group2,
        Group3,
        Group4,
    }

    /// <summary>
    /// 行情板块：以 ParentID 连成的树上的一个节点。根板块（无父的普通板块）为 Level0，
    /// 其余按自顶向下的层次为 Level1、Level2、Level3。
    /// </summary>
    public class QuotesType
    {
        public EQuotesType Type { get; set; }

        public string Title { get; set; }

        /// <summary>行情源的板块 ID</summary>
        public string NativeSecDataID { get; set; }

        /// <summary>自定义板块 ID</summary>
        public string CustomQuotesID { get; set; }

        public string CustomGroup { get; set; }

        public QuotesType ParentID { get; set; }

        [XmlIgnore]
        public string IndexCode { get; set; }

        [XmlIgnore]
        public string IndexGroup { get; set; }

        [XmlIgnore]
        public BoardLevel Level
        {
            get
            {
                if (ParentID == null)
                {
                    return IsRoot ? BoardLevel.Level0 : BoardLevel.Level1;
                }
                var parent = ParentID.Level;
                return parent == BoardLevel.Level0 ? BoardLevel.Level1 : BoardLevel.Deeper(parent);
            }
        }

        /// <summary>根板块：无父的普通板块（一级板块各有其市场类别）</summary>
        private bool IsRoot => Type == EQuotesType.NORMAL;

        [XmlIgnore]
        public string FullTitle => ParentID == null ? Title : ParentID.FullTitle + "_" + Title;

        [XmlIgnore]
        public string TitleWithParent => ParentID == null || ParentID.Level == BoardLevel.Level0 ? Title : ParentID.Title + "_" + Title;

        public List<QuotesType> GetChildQuotesTypes() => BriviVik.Common.QuotesTypeHelper.GetChildQuotesTypes(this);

        /// <summary>交易所板块的行情市场（其余板块为 null）</summary>
        public TBUtils.Common.NativeMarketType? GetNativeMarketType() => Enum.TryParse(Title, out TBUtils.Common.NativeMarketType t) ? t : (TBUtils.Common.NativeMarketType?)null;

        public static bool IsValidQuoteType(QuotesType type) => type != null;

        public object Clone() => MemberwiseClone();

        private string Key => (!string.IsNullOrEmpty(NativeSecDataID) ? NativeSecDataID : !string.IsNullOrEmpty(CustomQuotesID) ? CustomQuotesID : Title) + "_" + Level.UniqueId;

        public override bool Equals(object obj)
        {
            return obj is QuotesType other && other.Key == Key;
        }

        public override int GetHashCode() => Key.GetHashCode();

        public override string ToString() => FullTitle;
    }

    /// <summary>自定义板块：名称、所在分组与合约</summary>
    public class CustomQuoteItem
    {
        public string ID { get; set; } = Guid.NewGuid().ToString();

        public string Title { get; set; }

        public string GroupName { get; set; }

        public List<tbnative.NativeCodeID> CodeList { get; set; } = new List<tbnative.NativeCodeID>();

        /// <summary>刚新建的板块</summary>
        [XmlIgnore]
        public bool IsAddNew { get; set; }
    }

    /// <summary>三级板块标签</summary>
    public class TypeItemEntity
    {
        public string ID { get; set; }

        public string Name { get; set; }

        public string Text { get; set; }

        public bool IsVisible { get; set; } = true;
    }
}

namespace BriviVik.Modules.Model.Templates
{
    /// <summary>板块层级，按 UniqueId 比较</summary>
    public sealed class BoardLevel
    {
        public static readonly BoardLevel Null = new BoardLevel("LN", "无", -1);
        public static readonly BoardLevel Level0 = new BoardLevel("L0", "全部", 0);
        public static readonly BoardLevel Level1 = new BoardLevel("L1", "一级板块", 1);
        public static readonly BoardLevel Level2 = new BoardLevel("L2", "二级板块", 2);
        public static readonly BoardLevel Level3 = new BoardLevel("L3", "三级板块", 3);

        private static readonly BoardLevel[] levels = { Level0, Level1, Level2, Level3 };

        private readonly int depth;

        private BoardLevel(string uniqueId, string name, int depth)
        {
            UniqueId = uniqueId;
            Name = name;
            this.depth = depth;
        }

        public string UniqueId { get; }

        public string Name { get; }

        internal static BoardLevel Deeper(BoardLevel level) => levels[Math.Min(level.depth + 1, levels.Length - 1)];
    }
}

namespace BriviVik.Modules.Model.Quote
{
    /// <summary>
    /// 自定义板块分组
    /// </summary>
    public class CustomQuoteGroup
    {
        public CustomQuoteGroup()
        {
        }

        public CustomQuoteGroup(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public List<CustomQuoteItem> CustomQuoteItems { get; set; } = new List<CustomQuoteItem>();
    }

    /// <summary>
    /// 行情板块导出设置
    /// </summary>
    public class QuoteBoardExportOption
    {
        /// <summary>
        /// 签名文件的备注，导入时据此识别行情板块文件
        /// </summary>
        public static readonly string QSTID = "QuoteBoard.qst";

        public List<QuotesType> CheckedQuotesTypeList { get; set; } = new List<QuotesType>();

        public string FileName { get; set; }

        public bool EnableExportTemplate { get; set; }

        public bool EnableExportTactics { get; set; }

        public bool CodeInvisible { get; set; }
    }

    /// <summary>
    /// 行情板块导入设置
    /// </summary>
    public class QuoteBoardImportOption
    {
        /// <summary>
        /// 每个导入文件中的板块 XML
        /// </summary>
        public List<string> BoardContentList { get; set; } = new List<string>();

        /// <summary>
        /// 同名板块：覆盖合约（否则追加）
        /// </summary>
        public bool OverrideOnGoods { get; set; }
    }

    public interface IQuoteBoardExportService
    {
        void Export(QuoteBoardExportOption quoteBoardExportSetting);
    }

    public interface IQuoteBoardImportService
    {
        void Import(QuoteBoardImportOption quoteBoardImportOption, out List<string> msgList);

        void ImportQuoteItem(CustomQuoteItem custBoard, bool overrideOnGoods);
    }
}

namespace BriviVik.Modules.Model.Quote
{
    /// <summary>
    /// 指标定时刷新设置：是否启用、周期（毫秒）与要刷新的板块
    /// </summary>
    public class QuoteIndexRefreshSetting
    {
        public bool Enabled { get; set; }

        public double Period { get; set; }

        public List<QuotesType> EnabledSectors { get; set; } = new List<QuotesType>();
    }
}

namespace BriviVik.Modules.Model
{
    /// <summary>自定义字段分类：某个分类字段下，一个一级板块所选的二级板块</summary>
    public class QuotesCustomFieldSetting : ICloneable
    {
        public QuotesCustomFieldSetting()
        {
        }

        public QuotesCustomFieldSetting(int quoteField, QuotesType firstQuotesType)
        {
            QuoteField = quoteField;
            FirstQuotesType = firstQuotesType;
        }

        /// <summary>分类字段（1～3，即 CustomField1～3）</summary>
        public int QuoteField { get; set; }

        public QuotesType FirstQuotesType { get; set; }

        public List<QuotesType> SecondQuoteTypes { get; set; } = new List<QuotesType>();

        public object Clone() => new QuotesCustomFieldSetting(QuoteField, FirstQuotesType) { SecondQuoteTypes = new List<QuotesType>(SecondQuoteTypes) };
    }
}
