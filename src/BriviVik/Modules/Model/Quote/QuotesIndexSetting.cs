/*
 * Describes which formulas the quote table evaluates and which of their outputs become columns.
 * QuotesIndexSettingCluster holds QuotesIndexSettingGroup entries, and each wraps a
 * QuotesIndexSetting with its TacticIndex list. A TacticIndex names a formula by code and author
 * and lists its outputs as FormulaVarItem. FormulaVarName is the checkable form of an output. Both
 * CreateFullCopy methods copy through an XML round trip.
 */
using System;
using System.Collections.Generic;
using BriviVik.Common;
using System.Xml.Serialization;
using BriviVik.Modules.Model.Entities;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Entities.TradeUnit;

namespace BriviVik.Modules.Model.Quote
{
    /// <summary>
    /// 指标计算配置
    /// </summary>
    public class QuoteIndexConfig
    {
        /// <summary>
        /// 配置版本：v1.0 用 VarNames，v2.0 用 Vars
        /// </summary>
        public string Version { get; set; } = "v2.0";

        /// <summary>
        /// 叠加执行：多个品种放在同一次公式执行中
        /// </summary>
        public bool UseOverlay { get; set; }

        /// <summary>
        /// 叠加执行时每次执行的品种数
        /// </summary>
        public int OverGoodsCount { get; set; } = 50;
    }

    /// <summary>
    /// 公式的一个输出变量
    /// </summary>
    public class FormulaVarItem
    {
        public FormulaVarItem()
        {
        }

        public FormulaVarItem(string name, tbnative.NativePlotType type, EPlotValueFormat format)
        {
            Name = name;
            Type = type;
            Format = format;
        }

        public string Name { get; set; }

        public tbnative.NativePlotType Type { get; set; }

        public EPlotValueFormat Format { get; set; }
    }

    /// <summary>
    /// 一个公式与要显示的变量
    /// </summary>
    public class TacticIndex
    {
        public string TacticCode { get; set; }

        /// <summary>
        /// 公式作者
        /// </summary>
        public string TacticAuth { get; set; }

        /// <summary>
        /// v1.0 的变量名
        /// </summary>
        public List<string> VarNames { get; set; }

        /// <summary>
        /// Starts as an empty list, while VarNames has no initial value.
        /// </summary>
        public List<FormulaVarItem> Vars { get; set; } = new List<FormulaVarItem>();

        /// <summary>
        /// 公式参数（为空时用公式的缺省参数）
        /// </summary>
        public List<TacticParameter> Parameters { get; set; }

        /// <summary>
        /// 保存前排序用的序号
        /// </summary>
        [XmlIgnore]
        public int Seq { get; set; }
    }

    /// <summary>
    /// 公式的一个输出，供勾选
    /// </summary>
    public class FormulaVarName
    {
        public string VarName { get; set; }

        public tbnative.NativePlotType ValueType { get; set; }

        public EPlotValueFormat Format { get; set; }

        public bool IsChecked { get; set; }

        /// <summary>
        /// Copies name, type and format. IsChecked is dropped, so the caller must keep only the
        /// checked items itself.
        /// </summary>
        public FormulaVarItem ConvertTo()
        {
            return new FormulaVarItem(VarName, ValueType, Format);
        }
    }

    /// <summary>
    /// 板块的指标设置
    /// </summary>
    public class QuotesIndexSetting : IKChartDataRangeSetting
    {
        public DataRangeSetting DataRangeSetting { get; set; }

        public KChartGoodsDataSetting KChartGoodsDataSetting { get; set; }

        /// <summary>
        /// Created with defaults (v2.0, overlay off, 50 goods per overlay run), so a fresh setting
        /// has an IndexConfig without further setup.
        /// </summary>
        public QuoteIndexConfig IndexConfig { get; set; } = new QuoteIndexConfig();

        public QuotesType QuotesType { get; set; }

        /// <summary>
        /// Starts empty, so a new group yields no columns in IndexTemplateItem.Convert.
        /// </summary>
        public List<TacticIndex> TacticIndexs { get; set; } = new List<TacticIndex>();
    }

    /// <summary>
    /// 一组指标的计算方式（暂无可选项）
    /// </summary>
    public class QuoteIndexCalcType
    {
    }

    /// <summary>
    /// 一组指标
    /// </summary>
    public class QuotesIndexSettingGroup
    {
        /// <summary>
        /// IndexTemplateItem's copy constructor replaces this Guid with a new one after the XML
        /// copy.
        /// </summary>
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public QuotesIndexSetting IndexSetting { get; set; } = new QuotesIndexSetting();

        /// <summary>
        /// Holds no settings yet, but is created so that the property is not null.
        /// </summary>
        public QuoteIndexCalcType IndexCalcType { get; set; } = new QuoteIndexCalcType();

        /// <summary>
        /// 深复制，Id 不变
        /// </summary>
        public static QuotesIndexSettingGroup CreateFullCopy(QuotesIndexSettingGroup source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            // Serialising and then deserialising builds new objects at every level, so the copy
            // shares no lists with the source. Members kept out of the XML, such as
            // TacticIndex.Seq, are not carried over.
            return Serializer.XmlDeserializer<QuotesIndexSettingGroup>(Serializer.XmlSerializer(source));
        }
    }
}

namespace BriviVik.Modules.Model.Quote
{
    /// <summary>
    /// 多组指标，及其所在板块与插入位置
    /// </summary>
    public class QuotesIndexSettingCluster
    {
        public QuotesType QuotesType { get; set; }

        /// <summary>
        /// 指标列插在此字段之后（为空时加在尾部）
        /// </summary>
        public string AfterFileName { get; set; }

        /// <summary>
        /// Convert emits columns group by group in this list's order.
        /// </summary>
        public List<QuotesIndexSettingGroup> Groups { get; set; } = new List<QuotesIndexSettingGroup>();

        public static QuotesIndexSettingCluster CreateFullCopy(QuotesIndexSettingCluster source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            // Uses the same XML round trip as the group copy, so every group keeps its Id.
            return Serializer.XmlDeserializer<QuotesIndexSettingCluster>(Serializer.XmlSerializer(source));
        }
    }
}
