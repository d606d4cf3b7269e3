// Stand-in for the terminal's formula/strategy engine (BriviVik.Modules.KChart.Services, TBPlus tactic services): a plain
// stand-in that serves the formulas of the tbnative formula table keyed by author and code, with their settings and parameters,
// and writes/reads the signed export file as a plain XML container.
using System;
using System.Collections.Generic;
using System.Globalization;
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
    /// <summary>公式：公式表中的一个公式（作者、代码、名称）及其原生公式</summary>
    public class CFuncModel
    {
        public CFuncModel()
        {
        }

        public CFuncModel(CNativeStrategy strategy)
        {
            nativeStrategy = strategy;
            Code = strategy.Code;
            Author = strategy.Author;
            Name = strategy.Name;
        }

        public string Code { get; set; }

        public string Author { get; set; }

        public string Name { get; set; }

        /// <summary>向前引用的K线根数</summary>
        public int MaxBarBack { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public CNativeStrategyKey NativeStrategyKey => new CNativeStrategyKey { Author = Author, Code = Code };

        private CNativeStrategy nativeStrategy;

        /// <summary>原生公式（公式表中有此作者与代码的公式才有）</summary>
        [System.Xml.Serialization.XmlIgnore]
        public CNativeStrategy NativeStrategy => nativeStrategy ?? (nativeStrategy = CNativeStrategy.All().FirstOrDefault(x => x.Code == Code && x.Author == Author));

        [System.Xml.Serialization.XmlIgnore]
        public bool IsCompile => NativeStrategy != null;
    }
}

namespace TBPlus.Modules.Entities.Tactic
{
    public static class BindingListExtensions
    {
        /// <summary>批量修改：其间不发列表变化通知，结束时（reset 为真）发一次重置</summary>
        public static IDisposable BatchUpdate<T>(this System.ComponentModel.BindingList<T> list, bool reset)
        {
            var raise = list.RaiseListChangedEvents;
            list.RaiseListChangedEvents = false;
            return new BatchScope(() =>
            {
                list.RaiseListChangedEvents = raise;
                if (reset)
                {
                    list.ResetBindings();
                }
            });
        }

        private sealed class BatchScope : IDisposable
        {
            private Action end;

            public BatchScope(Action end) => this.end = end;

            public void Dispose()
            {
                end?.Invoke();
                end = null;
            }
        }
    }

    /// <summary>公式设置：公式与其参数</summary>
    public class CTacticSetting
    {
        public CTacticSetting()
        {
        }

        public CTacticSetting(CFuncModel master, bool isDefault)
        {
            Master = master;
            Parameters = master.NativeStrategy?.Params.Select(x => new TacticParameter { Name = x.name, Value = x.value.ToString(CultureInfo.InvariantCulture) }).ToList() ?? new List<TacticParameter>();
        }

        public CFuncModel Master { get; set; }

        [System.Xml.Serialization.XmlIgnore]
        public string StrategyName => Master?.Name;

        /// <summary>指标参数</summary>
        public List<TacticParameter> Parameters { get; set; } = new List<TacticParameter>();
    }

    /// <summary>公式参数：名称与值</summary>
    public class TacticParameter
    {
        public string Name { get; set; }

        public string Value { get; set; }

        /// <summary>数值参数（不是数的值为 0）</summary>
        public NativeStrategyParam ConvertToDPR() => new NativeStrategyParam { name = Name, value = double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : 0 };

        public bool EqualTypeAndCode(TacticParameter other) => other != null && other.Name == Name;

        public void CopyData(TacticParameter other)
        {
            Value = other.Value;
        }
    }
}

namespace TBPlus.Modules.Interfaces.Tactic
{
    public interface ITacticManagerService
    {
        CFuncModel GetStrategy(string code, bool includeSystem, string author);

        string GetFormulaDllPath(CFuncModel formula);

        IEnumerable<CFuncModel> GetAllStrategies();
    }
}

namespace BriviVik.Modules.KChart.Services
{
    /// <summary>公式管理：公式表（tbnative 公式表文件）中的公式，按作者与代码取</summary>
    [Export(typeof(ITacticManagerService))]
    public class TacticManagerService : ITacticManagerService
    {
        /// <summary>作者为空时不限作者；不含系统公式时跳过作者为 System 的公式；没有时返回 null</summary>
        public CFuncModel GetStrategy(string code, bool includeSystem, string author)
        {
            return GetAllStrategies().FirstOrDefault(x => x.Code == code
                && (string.IsNullOrEmpty(author) || x.Author == author)
                && (includeSystem || x.Author != "System"));
        }

        public string GetFormulaDllPath(CFuncModel formula) => CNativeStrategy.CatalogueFile;

        public IEnumerable<CFuncModel> GetAllStrategies() => CNativeStrategy.All().Select(x => new CFuncModel(x));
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

        /// <summary>读签名导出文件的附加信息；不是签名文件或备注不符时返回 null</summary>
        public string ReadExtInfoFromSignedFile(string fileName, string remark)
        {
            XElement root;
            try
            {
                root = XElement.Load(fileName);
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
            return (string)root.Attribute("Remark") == remark ? (string)root.Element("ExtInfo") : null;
        }
    }
}
