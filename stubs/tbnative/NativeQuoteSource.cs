// Stand-in for the native market-data client (tbnative): an in-process quote source. Contracts come from Data/contracts.csv;
// prices move on a timer in tick-size steps; subscribers get the changed ticks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

namespace tbnative
{
    public struct NativeCodeID
    {
        public long id;
        public string code;
        public NativeExchange exch;
        public NativeCategory category;

        public bool IsFutureContract() => category == NativeCategory.Futures;

        public bool IsStockContract() => category == NativeCategory.Stock;

        public override string ToString() => code + "." + exch;
    }

    /// <summary>合约属性</summary>
    public class NativeCodeProperty
    {
        public NativeCodeID codeId;
        public string symbolName;
        public string market;
        public string variety;
        public double priceTick;
        public double multiplier;
        public double preClose;
        /// <summary>品种的主力合约（合约表第 9 列为“主力”）</summary>
        public bool isMain;
        /// <summary>期权：标的代码、C/P、行权价、到期日</summary>
        public string underlying;
        public bool isCall;
        public double strike;
        public DateTime expireDate;
        /// <summary>期权属性（非期权为 null）</summary>
        public NativeOptionProperty optionProperty;
    }

    public enum NativeOptionType
    {
        opTypeUnknown,
        opTypeCall,
        opTypePut,
        callOption = opTypeCall,
        putOption = opTypePut,
        NATIVE_OPT_CALL = opTypeCall,
        NATIVE_OPT_PUT = opTypePut,
        NativeOptionType_OP_CALL = opTypeCall,
        NativeOptionType_OP_PUT = opTypePut,
    }

    public class NativeOptionProperty
    {
        public NativeOptionType opType;
        public double strikePrice;
    }

    /// <summary>一笔深度行情快照</summary>
    public class NativeTickDeepLevel
    {
        public long id { get; set; }
        public double last;
        public double open;
        public double high;
        public double low;
        public double preClose;
        public double ask0;
        public double bid0;
        public int askVol0;
        public int bidVol0;
        public long totalVol;
        public int tickVol;
        public double openInt;
        public double preOpenInt;
        public double turnover;
        public DateTime time;
    }

    public static class NativeQuoteSource
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<long, NativeCodeProperty> properties = new Dictionary<long, NativeCodeProperty>();
        private static readonly Dictionary<long, NativeTickDeepLevel> ticks = new Dictionary<long, NativeTickDeepLevel>();
        private static readonly HashSet<long> subscribed = new HashSet<long>();
        private static readonly Random random = new Random();
        private static Timer timer;

        /// <summary>开市时间：行情源启动之时（当日成交量从此累计）</summary>
        public static DateTime OpenTime { get; } = DateTime.Now;

        /// <summary>订阅合约的行情变化</summary>
        public static event Action<List<NativeTickDeepLevel>> TicksChanged;

        static NativeQuoteSource()
        {
            var file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(NativeQuoteSource).Assembly.CodeBase).LocalPath), "Data", "contracts.csv");
            long id = 1000;
            foreach (var line in File.ReadAllLines(file))
            {
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }
                var f = line.Split(',');
                var p = new NativeCodeProperty
                {
                    codeId = new NativeCodeID { id = ++id, code = f[0], exch = (NativeExchange)Enum.Parse(typeof(NativeExchange), f[2]), category = CategoryOf(f[3]) },
                    symbolName = f[1],
                    market = f[3],
                    variety = f[4],
                    priceTick = double.Parse(f[5], CultureInfo.InvariantCulture),
                    multiplier = double.Parse(f[6], CultureInfo.InvariantCulture),
                    preClose = double.Parse(f[7], CultureInfo.InvariantCulture),
                    isMain = f.Length > 8 && f[8] == "主力",
                };
                if (p.codeId.category == NativeCategory.OPTIONS)
                {
                    var o = f[4].Split('|');
                    p.underlying = o[0];
                    p.isCall = o[1] == "C";
                    p.strike = double.Parse(o[2], CultureInfo.InvariantCulture);
                    p.expireDate = o[3][0] == '+' ? DateTime.Today.AddDays(int.Parse(o[3].Substring(1)))
                        : DateTime.ParseExact(o[3], "yyyy-MM-dd", CultureInfo.InvariantCulture);
                    p.variety = o[0];
                    p.optionProperty = new NativeOptionProperty { opType = p.isCall ? NativeOptionType.opTypeCall : NativeOptionType.opTypePut, strikePrice = p.strike };
                }
                properties.Add(p.codeId.id, p);
                ticks.Add(p.codeId.id, NewTick(p));
            }
        }

        private static NativeCategory CategoryOf(string market)
        {
            switch (market)
            {
                case "期货": return NativeCategory.Futures;
                case "期权": return NativeCategory.OPTIONS;
                case "股票": return NativeCategory.Stock;
                default: return NativeCategory.index;
            }
        }

        private static NativeTickDeepLevel NewTick(NativeCodeProperty p)
        {
            var pre = p.preClose;
            return new NativeTickDeepLevel
            {
                id = p.codeId.id,
                last = pre,
                open = pre,
                high = pre,
                low = pre,
                preClose = pre,
                ask0 = pre + p.priceTick,
                bid0 = pre,
                askVol0 = 10,
                bidVol0 = 10,
                openInt = p.codeId.category == NativeCategory.Futures || p.codeId.category == NativeCategory.OPTIONS ? 100000 : 0,
                preOpenInt = p.codeId.category == NativeCategory.Futures || p.codeId.category == NativeCategory.OPTIONS ? 100000 : 0,
                time = DateTime.Now,
            };
        }

        public static IEnumerable<NativeCodeProperty> Contracts => properties.Values;

        public static NativeCodeProperty GetProperty(long id)
        {
            properties.TryGetValue(id, out var p);
            return p;
        }

        public static NativeCodeProperty FindProperty(string code, string exch = null)
        {
            return properties.Values.FirstOrDefault(x => string.Equals(x.codeId.code, code, StringComparison.OrdinalIgnoreCase)
                && (exch == null || x.codeId.exch.ToString() == exch));
        }

        /// <summary>当前快照的副本</summary>
        public static NativeTickDeepLevel GetTick(long id)
        {
            lock (sync)
            {
                return ticks.TryGetValue(id, out var t) ? (NativeTickDeepLevel)t.MemberwiseCloneTick() : null;
            }
        }

        private static NativeTickDeepLevel MemberwiseCloneTick(this NativeTickDeepLevel t)
        {
            return new NativeTickDeepLevel
            {
                id = t.id, last = t.last, open = t.open, high = t.high, low = t.low, preClose = t.preClose,
                ask0 = t.ask0, bid0 = t.bid0, askVol0 = t.askVol0, bidVol0 = t.bidVol0, totalVol = t.totalVol,
                tickVol = t.tickVol, openInt = t.openInt, preOpenInt = t.preOpenInt, turnover = t.turnover, time = t.time,
            };
        }

        /// <summary>订阅着的合约</summary>
        public static List<long> SubscribedIds
        {
            get
            {
                lock (sync)
                {
                    return subscribed.ToList();
                }
            }
        }

        public static void Subscribe(IEnumerable<long> ids)
        {
            lock (sync)
            {
                subscribed.UnionWith(ids);
                if (timer == null)
                {
                    timer = new Timer(_ => Step(), null, 1000, 1000);
                }
            }
        }

        public static void Unsubscribe(IEnumerable<long> ids)
        {
            lock (sync)
            {
                subscribed.ExceptWith(ids);
            }
        }

        /// <summary>yyyyMMdd 日期前后移动若干个交易日（跳过周末）</summary>
        public static int AddTradingDays(int date, int offset)
        {
            var d = DateTime.ParseExact(date.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
            var step = Math.Sign(offset);
            for (int n = Math.Abs(offset); n > 0;)
            {
                d = d.AddDays(step);
                if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday)
                {
                    n--;
                }
            }
            return int.Parse(d.ToString("yyyyMMdd"));
        }

        /// <summary>某日收盘价：由合约与日期确定，昨收上下 5% 以内，按最小变动价位取整</summary>
        private static double DayClose(NativeCodeProperty p, DateTime day)
        {
            var seed = (int)((p.codeId.id * 397) ^ day.ToBinary().GetHashCode());
            var r = new Random(seed).NextDouble() - 0.5;
            return Math.Max(p.priceTick, Math.Round(p.preClose * (1 + r / 10) / p.priceTick) * p.priceTick);
        }

        /// <summary>起止日期（yyyyMMdd）之间的历史快照：开盘为前一日收盘，高低为区间内收盘的高低，量为各日之和</summary>
        public static NativeTickDeepLevel GetHistoryTick(long id, int begin, int end)
        {
            var p = GetProperty(id);
            if (p == null)
            {
                return null;
            }
            var first = DateTime.ParseExact(begin.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
            var last = DateTime.ParseExact(Math.Max(begin, end).ToString(), "yyyyMMdd", CultureInfo.InvariantCulture);
            var pre = DayClose(p, DateTime.ParseExact(AddTradingDays(begin, -1).ToString(), "yyyyMMdd", CultureInfo.InvariantCulture));
            var tick = new NativeTickDeepLevel { id = id, preClose = pre, open = pre, high = pre, low = pre, last = pre, time = last.AddHours(15) };
            for (var d = first; d <= last; d = d.AddDays(1))
            {
                if (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday)
                {
                    continue;
                }
                var close = DayClose(p, d);
                var vol = new Random((int)id ^ d.DayOfYear).Next(1000, 100000);
                tick.last = close;
                tick.high = Math.Max(tick.high, close);
                tick.low = Math.Min(tick.low, close);
                tick.totalVol += vol;
                tick.turnover += vol * close * p.multiplier;
            }
            tick.bid0 = tick.last;
            tick.ask0 = tick.last + p.priceTick;
            return tick;
        }

        /// <summary>每个已订阅合约的价格按最小变动价位随机游走一步（期权不低于内在价值），并推送变化</summary>
        public static void Step()
        {
            List<NativeTickDeepLevel> changed;
            lock (sync)
            {
                changed = new List<NativeTickDeepLevel>();
                // 期权排在标的之后，按标的本步的现价定下限
                foreach (var id in subscribed.OrderBy(x => properties[x].underlying != null))
                {
                    var p = properties[id];
                    var t = ticks[id];
                    var steps = random.Next(-3, 4);
                    var last = Math.Max(p.priceTick, Math.Round((t.last + steps * p.priceTick) / p.priceTick) * p.priceTick);
                    if (p.underlying != null)
                    {
                        // 期权价不低于内在价值（看涨：标的价 − 行权价，看跌：行权价 − 标的价），向上取到最小变动价位
                        var underlying = ticks[FindProperty(p.underlying).codeId.id].last;
                        last = Math.Max(last, Math.Ceiling((p.isCall ? underlying - p.strike : p.strike - underlying) / p.priceTick) * p.priceTick);
                    }
                    var vol = random.Next(1, 50);
                    t.last = last;
                    t.high = Math.Max(t.high, last);
                    t.low = Math.Min(t.low, last);
                    t.bid0 = last;
                    t.ask0 = last + p.priceTick;
                    t.askVol0 = random.Next(1, 100);
                    t.bidVol0 = random.Next(1, 100);
                    t.tickVol = vol;
                    t.totalVol += vol;
                    t.turnover += vol * last * p.multiplier;
                    if (t.preOpenInt > 0)
                    {
                        t.openInt += random.Next(-vol, vol + 1);
                    }
                    t.time = DateTime.Now;
                    changed.Add(t.MemberwiseCloneTick());
                }
            }
            if (changed.Count > 0)
            {
                TicksChanged?.Invoke(changed);
            }
        }

        #region 历史K线

        /// <summary>
        /// 日线：往日 count-1 根（以合约编号为种子从昨收向前随机游走，同一合约每次相同）加当日一根（当前快照）。
        /// </summary>
        public static List<NativeBar> GetHistoryBars(long id, int count)
        {
            var p = GetProperty(id);
            var t = GetTick(id);
            var bars = new List<NativeBar>();
            if (p == null || count <= 0)
            {
                return bars;
            }
            var random = new Random((int)id);
            var close = p.preClose;
            for (int i = 1; i < count; i++)
            {
                var open = Math.Max(p.priceTick, Math.Round(close * (1 + (random.NextDouble() - 0.5) * 0.03) / p.priceTick) * p.priceTick);
                var spread = Math.Abs(open - close) + random.Next(0, 5) * p.priceTick;
                bars.Insert(0, new NativeBar { date = DateTime.Today.AddDays(-i), open = open, close = close, high = Math.Max(open, close) + spread / 2, low = Math.Max(p.priceTick, Math.Min(open, close) - spread / 2), volume = random.Next(1000, 100000) });
                close = open;
            }
            bars.Add(new NativeBar { date = DateTime.Today, open = t.open, high = t.high, low = t.low, close = t.last, volume = t.totalVol });
            return bars;
        }

        #endregion
    }

    /// <summary>一根K线</summary>
    public class NativeBar
    {
        public DateTime date;
        public double open;
        public double high;
        public double low;
        public double close;
        public long volume;
    }
}
