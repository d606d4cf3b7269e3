// Stand-in for the terminal's BriviVik.Modules.Model.Templates: the template base, owners and the K-line template data and relations.
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BriviVik.Common;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Entities.TradeUnit;

namespace BriviVik.Modules.Model.Templates
{
    public enum TemplateOwner
    {
        Default = 0,
        System = 1,
        Product = 2,
        Group = 3,
        User = 4,
        Own = 5,
        PersonalCode = 6,
    }

    /// <summary>带 Id 与名称的数据</summary>
    public abstract class DataBase
    {
        public Guid Id { get; set; }

        public string Name { get; set; }
    }

    /// <summary>模板公共部分：名称、出处、版本与编辑号</summary>
    public abstract class TemplateBase : DataBase
    {
        public TemplateOwner Owner { get; set; }

        public abstract string Type { get; set; }

        /// <summary>内置模板的版本，形如 V3</summary>
        public string Version { get; set; }

        /// <summary>每次修改加一的编辑号</summary>
        [XmlAttribute]
        public long Edition { get; set; }

        public bool Enable { get; set; } = true;

        public void EditName(string name)
        {
            Name = name;
            Edition++;
        }
    }

    /// <summary>K线模板内容：公式设置、数据范围与K线数据设置</summary>
    public class KChartTemplateItemData : IKChartDataRangeSetting
    {
        public KChartTemplateItemData()
        {
        }

        /// <summary>深复制</summary>
        public KChartTemplateItemData(KChartTemplateItemData source)
        {
            var copy = Serializer.XmlDeserializer<KChartTemplateItemData>(Serializer.XmlSerializer(source));
            TacticSettings = copy.TacticSettings;
            DataRangeSetting = copy.DataRangeSetting;
            KChartGoodsDataSetting = copy.KChartGoodsDataSetting;
        }

        public List<CTacticSetting> TacticSettings { get; set; } = new List<CTacticSetting>();

        public DataRangeSetting DataRangeSetting { get; set; }

        public KChartGoodsDataSetting KChartGoodsDataSetting { get; set; }
    }
}
