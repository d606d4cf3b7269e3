using System;
using System.Collections.Generic;
using BriviVik.Common;
using BriviVik.Modules.Model.Entities;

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

        public List<FormulaVarItem> Vars { get; set; } = new List<FormulaVarItem>();
    }

    /// <summary>
    /// 板块的指标设置
    /// </summary>
    public class QuotesIndexSetting
    {
        public QuoteIndexConfig IndexConfig { get; set; } = new QuoteIndexConfig();

        public QuotesType QuotesType { get; set; }

        public List<TacticIndex> TacticIndexs { get; set; } = new List<TacticIndex>();
    }

    /// <summary>
    /// 一组指标
    /// </summary>
    public class QuotesIndexSettingGroup
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public string Name { get; set; }

        public QuotesIndexSetting IndexSetting { get; set; } = new QuotesIndexSetting();

        /// <summary>
        /// 深复制，Id 不变
        /// </summary>
        public static QuotesIndexSettingGroup CreateFullCopy(QuotesIndexSettingGroup source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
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

        public List<QuotesIndexSettingGroup> Groups { get; set; } = new List<QuotesIndexSettingGroup>();

        public static QuotesIndexSettingCluster CreateFullCopy(QuotesIndexSettingCluster source)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            return Serializer.XmlDeserializer<QuotesIndexSettingCluster>(Serializer.XmlSerializer(source));
        }
    }
}
