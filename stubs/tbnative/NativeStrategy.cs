// Stand-in for the native formula/strategy engine (tbnative): the formula catalogue read from Data/formulas.csv (MA, MACD, KDJ,
// VOL with their parameters and plots) and the execution that computes their plots over the quote source's daily bars.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace tbnative
{
    /// <summary>公式的一个输出</summary>
    public class NativePlotSetting
    {
        public string strName;
        public NativePlotType ePlotType;
    }

    /// <summary>公式的一个参数</summary>
    public class NativeStrategyParam
    {
        public string name;
        public double value;
    }

    /// <summary>公式：代码、名称、作者、参数与输出（公式表 Data/formulas.csv 的一行）</summary>
    public class CNativeStrategy
    {
        private static List<CNativeStrategy> catalogue;

        public string Code { get; private set; }

        public string Name { get; private set; }

        public string Author { get; private set; }

        public NativeStrategyParam[] Params { get; private set; }

        private NativePlotSetting[] plots;

        /// <summary>公式表文件</summary>
        public static string CatalogueFile => Path.Combine(Path.GetDirectoryName(new Uri(typeof(CNativeStrategy).Assembly.CodeBase).LocalPath), "Data", "formulas.csv");

        /// <summary>公式表中的全部公式（每次取得新的副本，参数可各自修改）</summary>
        public static IEnumerable<CNativeStrategy> All()
        {
            if (catalogue == null)
            {
                catalogue = File.ReadAllLines(CatalogueFile).Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split(',')).Select(f => new CNativeStrategy
                {
                    Code = f[0],
                    Name = f[1],
                    Author = f[2],
                    Params = f[3].Split(';').Select(p => p.Split('=')).Select(p => new NativeStrategyParam { name = p[0], value = double.Parse(p[1], CultureInfo.InvariantCulture) }).ToArray(),
                    plots = f[4].Split(';').Select(p => p.Split(':')).Select(p => new NativePlotSetting { strName = p[0], ePlotType = p[1] == "S" ? NativePlotType.NativePlotType_String : NativePlotType.NativePlotType_Number }).ToArray(),
                }).ToList();
            }
            return catalogue.Select(x => new CNativeStrategy { Code = x.Code, Name = x.Name, Author = x.Author, plots = x.plots, Params = x.Params.Select(p => new NativeStrategyParam { name = p.name, value = p.value }).ToArray() });
        }

        public NativePlotSetting[] GetPlotInfo() => plots;

        /// <summary>按名称改参数值；null 时不变</summary>
        public void UpdateParam(NativeStrategyParam[] values)
        {
            foreach (var v in values ?? new NativeStrategyParam[0])
            {
                var p = Params.FirstOrDefault(x => x.name == v.name);
                if (p != null)
                {
                    p.value = v.value;
                }
            }
        }

        /// <summary>按公式代码计算各输出在最后一根K线上的值（次序同输出表）</summary>
        public static object[] Calc(string code, IList<NativeBar> bars, double[] p)
        {
            var close = bars.Select(b => b.close).ToArray();
            switch (code)
            {
                case "MA":
                    return p.Select(n => (object)Ma(close, (int)n)).ToArray();
                case "MACD":
                    var dif = Ema(close, p[0]).Zip(Ema(close, p[1]), (s, l) => s - l).ToArray();
                    var dea = Ema(dif, p[2]);
                    var last = dif.Length - 1;
                    return new object[] { dif[last], dea[last], 2 * (dif[last] - dea[last]), dif[last] >= dea[last] ? "多" : "空" };
                case "KDJ":
                    double k = 50, d = 50;
                    for (int i = 0; i < bars.Count; i++)
                    {
                        var window = bars.Skip(Math.Max(0, i + 1 - (int)p[0])).Take(Math.Min(i + 1, (int)p[0])).ToArray();
                        double hh = window.Max(b => b.high), ll = window.Min(b => b.low);
                        var rsv = hh > ll ? (close[i] - ll) / (hh - ll) * 100 : 50;
                        k = (rsv + (p[1] - 1) * k) / p[1];
                        d = (k + (p[2] - 1) * d) / p[2];
                    }
                    return new object[] { k, d, 3 * k - 2 * d };
                case "VOL":
                    var vol = bars.Select(b => (double)b.volume).ToArray();
                    return new object[] { vol[vol.Length - 1], Ma(vol, (int)p[0]), Ma(vol, (int)p[1]) };
                default:
                    throw new NotSupportedException("未知公式 " + code);
            }
        }

        /// <summary>最后 n 个值的均值（不足 n 个时取全部）</summary>
        private static double Ma(double[] x, int n) => x.Skip(Math.Max(0, x.Length - n)).Average();

        private static double[] Ema(double[] x, double n)
        {
            var result = new double[x.Length];
            for (int i = 0; i < x.Length; i++)
            {
                result[i] = i == 0 ? x[0] : (2 * x[i] + (n - 1) * result[i - 1]) / (n + 1);
            }
            return result;
        }
    }

    /// <summary>公式执行的合约数据范围</summary>
    public class NativeDataRange
    {
        public NativeCodeID CodeID { get; set; }

        /// <summary>日线根数</summary>
        public int BarCount { get; set; }
    }

    /// <summary>合约的交易设置</summary>
    public class NativeInstrumentTradeSetting
    {
    }

    /// <summary>要执行的公式</summary>
    public class NativeStrategyInfo
    {
        public string name;
        public string author;
        public int nMaxBarBack;
        public List<NativeStrategyParam> @params;
        public string dllPath;
    }

    /// <summary>某一合约（按插入次序编号）的输出值</summary>
    public class NativeLayerValue<T>
    {
        public int layerId;
        public T value;
    }

    /// <summary>公式执行的进度回调</summary>
    public class CNativeStrategyExecuteSpi
    {
        public virtual void onProgress(NativeLoadStatus status, int progress, int queuePos)
        {
        }
    }

    public static class CNativeEnumConvert
    {
        public static string ConvertToName(NativeExchange exch) => exch.ToString();

        public static string ConvertToDescription(NativeLoadStatus status)
        {
            switch (status)
            {
                case NativeLoadStatus.LS_Load: return "加载数据";
                case NativeLoadStatus.LS_Calc: return "计算中";
                default: return "完成";
            }
        }
    }

    /// <summary>
    /// 公式执行：插入合约与公式，对每个合约取行情源的日线，计算每个公式的输出。
    /// </summary>
    public class TBNativeStrategyExecute : IDisposable
    {
        private readonly CNativeStrategyExecuteSpi spi;
        private readonly List<NativeDataRange> layers = new List<NativeDataRange>();
        private readonly List<NativeStrategyInfo> strategies = new List<NativeStrategyInfo>();
        private readonly Dictionary<string, object>[] noResults = new Dictionary<string, object>[0];
        private Dictionary<string, object>[] results;
        private volatile bool stopped;

        public TBNativeStrategyExecute(CNativeStrategyExecuteSpi spi)
        {
            this.spi = spi;
        }

        public void InsertInstrument(NativeDataRange range, NativeInstrumentTradeSetting setting)
        {
            layers.Add(range);
        }

        public void InsertStrategy(NativeStrategyInfo strategy)
        {
            strategies.Add(strategy);
        }

        /// <summary>逐个合约计算；StopExecute 后不再计算余下的合约</summary>
        public void ExecuteAllStrategy()
        {
            results = new Dictionary<string, object>[layers.Count];
            for (int i = 0; i < layers.Count && !stopped; i++)
            {
                spi?.onProgress(NativeLoadStatus.LS_Load, i * 100 / layers.Count, i);
                var bars = NativeQuoteSource.GetHistoryBars(layers[i].CodeID.id, layers[i].BarCount);
                results[i] = new Dictionary<string, object>();
                if (bars.Count == 0)
                {
                    continue;
                }
                foreach (var s in strategies)
                {
                    var formula = CNativeStrategy.All().First(x => x.Code == s.name);
                    formula.UpdateParam(s.@params?.ToArray());
                    var values = CNativeStrategy.Calc(s.name, bars, formula.Params.Select(x => x.value).ToArray());
                    var plots = formula.GetPlotInfo();
                    for (int j = 0; j < plots.Length; j++)
                    {
                        results[i][s.name + "|" + plots[j].strName] = values[j];
                    }
                }
            }
            spi?.onProgress(NativeLoadStatus.LS_Finish, 100, layers.Count);
        }

        public void StopExecute()
        {
            stopped = true;
        }

        private object Value(int layer, string code, string var)
        {
            object value = null;
            (results ?? noResults).ElementAtOrDefault(layer)?.TryGetValue(code + "|" + var, out value);
            return value;
        }

        /// <summary>合约 layer 的数值输出；无值时为 NaN</summary>
        public double GetPlotNumericValue(int layer, string code, string var) => Value(layer, code, var) is double d ? d : double.NaN;

        public string GetPlotStringValue(int layer, string code, string var) => Value(layer, code, var) as string;

        public NativeLayerValue<double>[] GetPlotNumericValue(string code, string var) =>
            layers.Select((x, i) => new NativeLayerValue<double> { layerId = i, value = GetPlotNumericValue(i, code, var) }).ToArray();

        public NativeLayerValue<string>[] GetPlotStringValue(string code, string var) =>
            layers.Select((x, i) => new NativeLayerValue<string> { layerId = i, value = GetPlotStringValue(i, code, var) }).ToArray();

        public void Dispose()
        {
            results = null;
        }
    }
}
