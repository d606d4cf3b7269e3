// Stand-in for the terminal's formula/strategy engine (BriviVik.Modules.KChart.Services, TBPlus tactic services): a plain
// stand-in that keys formulas by author and code, and writes/reads the signed export file as a plain XML container.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BriviVik.Modules.Model.Quote;
using tbnative;
using TBPlus.Modules.Entities.Tactic;
using TBPlus.Modules.Interfaces.Tactic;

namespace tbnative
{
    /// <summary>公式键：作者与代码</summary>
    public class CNativeStrategyKey
    {
        public string Author { get; set; }

        public string Code { get; set; }
    }
}

namespace BriviVik.Modules.Model.Quote
{
    /// <summary>公式</summary>
    public class CFuncModel
    {
        public CNativeStrategyKey NativeStrategyKey { get; set; }
    }
}

namespace TBPlus.Modules.Entities.Tactic
{
    public class CTacticSetting
    {
        public CTacticSetting(CFuncModel master, bool isDefault)
        {
            Master = master;
        }

        public CFuncModel Master { get; }

        /// <summary>指标参数</summary>
        public List<TacticParameter> Parameters { get; } = new List<TacticParameter>();
    }

    public class TacticParameter
    {
        public string Name { get; set; }

        public string Value { get; set; }
    }
}

namespace TBPlus.Modules.Interfaces.Tactic
{
    public interface ITacticManagerService
    {
        CFuncModel GetStrategy(string code, bool includeSystem, string author);
    }
}

namespace BriviVik.Modules.KChart.Services
{
    /// <summary>公式管理：按作者与代码取公式</summary>
    [Export(typeof(ITacticManagerService))]
    public class TacticManagerService : ITacticManagerService
    {
        public CFuncModel GetStrategy(string code, bool includeSystem, string author)
        {
            return string.IsNullOrEmpty(code) ? null : new CFuncModel { NativeStrategyKey = new CNativeStrategyKey { Author = author ?? string.Empty, Code = code } };
        }
    }

    public class CNativeStrategyKeyComparer : IEqualityComparer<CNativeStrategyKey>
    {
        public bool Equals(CNativeStrategyKey x, CNativeStrategyKey y) => x.Author == y.Author && x.Code == y.Code;

        public int GetHashCode(CNativeStrategyKey obj) => (obj.Author + "|" + obj.Code).GetHashCode();
    }

    public class StrategyKeyCollection : List<CNativeStrategyKey>
    {
    }

    public class CKChartCopyHelper
    {
        public static CKChartCopyHelper Instance { get; } = new CKChartCopyHelper();

        /// <summary>公式设置的公式键（不区分实时与收盘公式）</summary>
        public List<CNativeStrategyKey> ReadUserTacticIDList(List<CTacticSetting> settings, bool includeSystem, StrategyKeyCollection all, StrategyKeyCollection realTime, StrategyKeyCollection eod)
        {
            var keys = settings.Select(x => x.Master.NativeStrategyKey).ToList();
            all.AddRange(keys);
            return keys;
        }
    }

    /// <summary>签名导出文件：XML 容器，含公式键与附加信息</summary>
    public class TacticService
    {
        public static TacticService Instance { get; } = new TacticService();

        public string ExportStrategyToSignedFile(string fileName, string title, List<CNativeStrategyKey> strategies, string extInfo, NativeOptionExportType option, string remark)
        {
            new XElement("SignedFile",
                new XAttribute("Title", title),
                new XAttribute("Remark", remark ?? string.Empty),
                new XAttribute("Option", option),
                new XElement("Strategies", strategies.Select(x => new XElement("Strategy", new XAttribute("Author", x.Author), new XAttribute("Code", x.Code)))),
                new XElement("ExtInfo", extInfo)).Save(fileName);
            return string.Empty;
        }

        /// <summary>读签名导出文件的附加信息；备注不符时返回 null</summary>
        public string ReadExtInfoFromSignedFile(string fileName, string remark)
        {
            var root = XElement.Load(fileName);
            return (string)root.Attribute("Remark") == remark ? (string)root.Element("ExtInfo") : null;
        }
    }
}
