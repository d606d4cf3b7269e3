// Stand-in for the terminal's market-data services (BriviVik.Modules.Services): DataManager and its data centre over the in-process quote source.
using System;
using System.Collections.Generic;
using System.Linq;
using BriviVik.Modules.Entities;
using tbnative;

namespace BriviVik.Modules.Services
{
    public class DataDeepLevelDataArgs : EventArgs
    {
        public List<TickDeepLevelEntity> TickEntitys { get; set; }
    }
}

namespace BriviVik.Modules.Services.Futures
{
    using BriviVik.Modules.Services;

    public interface IDepthQuoteDataStore
    {
        event EventHandler<DataDeepLevelDataArgs> DataDeepLevelDataChanged;

        /// <summary>写入快照</summary>
        void AddTickDeepLevel(IEnumerable<NativeTickDeepLevel> tickDeepLevels);
    }

    public partial class DataManager
    {
        public static DataManager Instance { get; } = new DataManager();

        private DataManager()
        {
        }

        public DataCenter DataCenter { get; } = new DataCenter();

        /// <summary>交易中心</summary>
        public tbnative.FutureBiz.TradeCenter TradeCenterClr { get; } = new tbnative.FutureBiz.TradeCenter();

        /// <summary>历史快照的进度（0～1）</summary>
        public Action<double> OnHistorySnapshotProgress { get; set; }

        /// <summary>阶段统计：起止日之间</summary>
        public void SetHistoryPeriod(DateTime begin, DateTime end, int offsetDay, BriviVik.Modules.Entities.Settings.EQuoteSubscribeType type)
        {
            var setting = DataCenter.DatePeriodSetting;
            setting.BeginDate = begin.AddDays(offsetDay);
            setting.EndDate = end.AddDays(offsetDay);
            setting.QuoteSubscribeType = type;
            OnHistorySnapshotProgress?.Invoke(1);
        }

        /// <summary>某一日（按 offsetDay 前后移动）</summary>
        public void SetHistoryDate(DateTime date, int offsetDay)
        {
            var setting = DataCenter.DatePeriodSetting;
            setting.SectionDate = (date == DateTime.MinValue ? DateTime.Today : date).AddDays(offsetDay);
            setting.QuoteSubscribeType = BriviVik.Modules.Entities.Settings.EQuoteSubscribeType.HistoricalDate;
            OnHistorySnapshotProgress?.Invoke(1);
        }

        public void ClearHistoryPeriod()
        {
            DataCenter.DatePeriodSetting.QuoteSubscribeType = BriviVik.Modules.Entities.Settings.EQuoteSubscribeType.Real;
        }

        /// <summary>订阅着的合约（行情源只有一种订阅）</summary>
        public void GetSubscribeCodeIDs(out List<long> byteCodeIDs, out List<long> ext2CodeIDs)
        {
            byteCodeIDs = NativeQuoteSource.SubscribedIds.ToList();
            ext2CodeIDs = new List<long>();
        }
    }

    public partial class DataCenter
    {
        public ContractPropertyData ContractPropertyData { get; } = new ContractPropertyData();

        public MarketDataDeepLevelData MarketDataDeepLevelData { get; } = new MarketDataDeepLevelData();

        public TradeAccountData TradeAccountData { get; } = new TradeAccountData();

        /// <summary>报价的时段（实时或历史）</summary>
        public BriviVik.Modules.Entities.Settings.QuoteDatePeriodSetting DatePeriodSetting { get; } = new BriviVik.Modules.Entities.Settings.QuoteDatePeriodSetting();
    }

    /// <summary>登录的交易账户：读自 Data/accounts.csv（账号,经纪商,可用,权益）</summary>
    public class TradeAccountData
    {
        public event EventHandler<tbnative.FutureBiz.TradeAccountArgs> TradeAccountDataChanged;

        public List<TradeAccountEntity> GetTradeAccountList()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new Uri(typeof(TradeAccountData).Assembly.CodeBase).LocalPath), "Data", "accounts.csv");
            return System.IO.File.ReadAllLines(file).Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split(','))
                .Select(f => new TradeAccountEntity { TradeId = f[0], Broker = f[1], IsEnabled = f[2] == "1", Equity = double.Parse(f[3], System.Globalization.CultureInfo.InvariantCulture) }).ToList();
        }
    }

    public class ContractPropertyData
    {
        /// <summary>合约属性；fromCache 与 query 两个标志在进程内行情源中无区别</summary>
        public ContractPropertyEntity GetContractPropertyEntity(long id, bool fromCache = true, bool query = false)
        {
            var p = NativeQuoteSource.GetProperty(id);
            return p == null ? null : new ContractPropertyEntity(p);
        }

        public bool IsStockContract(NativeCodeID codeId) => codeId.category == NativeCategory.Stock;

        public NativeCodeID GetCodeID(long id) => NativeQuoteSource.GetProperty(id)?.codeId ?? default(NativeCodeID);

        public NativeCodeID GetCodeID(BriviVik.Modules.Common.InsertNativeCode code) => code.CodeID;
    }

    /// <summary>深度行情数据：订阅的合约在行情源推送时更新并通知</summary>
    public class MarketDataDeepLevelData : IDepthQuoteDataStore
    {
        private readonly Dictionary<long, TickDeepLevelEntity> entities = new Dictionary<long, TickDeepLevelEntity>();

        public event EventHandler<DataDeepLevelDataArgs> DataDeepLevelDataChanged;

        public MarketDataDeepLevelData()
        {
            NativeQuoteSource.TicksChanged += OnTicksChanged;
        }

        public void AddTickDeepLevel(IEnumerable<NativeTickDeepLevel> tickDeepLevels) => OnTicksChanged(tickDeepLevels.ToList());

        private void OnTicksChanged(List<NativeTickDeepLevel> ticks)
        {
            var changed = new List<TickDeepLevelEntity>();
            lock (entities)
            {
                foreach (var t in ticks)
                {
                    if (entities.TryGetValue(t.id, out var e))
                    {
                        e.SetTick(t);
                        changed.Add(e);
                    }
                }
            }
            if (changed.Count > 0)
            {
                DataDeepLevelDataChanged?.Invoke(this, new DataDeepLevelDataArgs { TickEntitys = changed });
            }
        }

        /// <summary>按合约取（并缓存）行情实体</summary>
        public TickDeepLevelEntity GetTickEntity(long id)
        {
            lock (entities)
            {
                if (!entities.TryGetValue(id, out var e))
                {
                    var p = NativeQuoteSource.GetProperty(id);
                    if (p == null)
                    {
                        return null;
                    }
                    e = new TickDeepLevelEntity(NativeQuoteSource.GetTick(id), new ContractPropertyEntity(p));
                    entities.Add(id, e);
                }
                return e;
            }
        }

        /// <summary>合约的标记说明（无标记时为 null）</summary>
        public CodeCommentEntity GetCodeComment(long id)
        {
            var marks = Enumerable.Range(1, 10).Select(i => BriviVik.Common.CommonHelper.GetCodeIDMark(id, i)).ToList();
            return marks.Any(x => x.Length > 0) ? new CodeCommentEntity(marks) : null;
        }

        /// <summary>给实体挂上合约的分类（此行情源只有一种分类，无需设置）</summary>
        public void SetTickCustomType(TickDeepLevelEntity entity)
        {
        }
    }
}

namespace BriviVik.Modules.Services
{
    using BriviVik.Modules.Entities.Settings;

    /// <summary>一个 SPI：收到的历史快照写进它的数据中心，并报告下载进度</summary>
    public class DepthQuoteService
    {
        private readonly IDepthQuoteDataCenter dataCenter;

        public DepthQuoteService(IDepthQuoteDataCenter dataCenter)
        {
            this.dataCenter = dataCenter;
        }

        public int SpiID { get; set; }

        public Action<double> OnHistorySnapshotProgress { get; set; }

        public bool Stopped { get; private set; }

        public void Stop() => Stopped = true;

        /// <summary>行情客户端推来的快照</summary>
        public void OnSnapshots(List<NativeTickDeepLevel> ticks, double progress)
        {
            if (Stopped)
            {
                return;
            }
            dataCenter.DepthQuoteDataStore.AddTickDeepLevel(ticks);
            OnHistorySnapshotProgress?.Invoke(progress);
        }
    }

    /// <summary>进程内的行情客户端：历史快照由行情源按日期生成</summary>
    public class QuoteAgentClr : IQuoteAgentClr
    {
        private readonly Dictionary<int, DepthQuoteService> spis = new Dictionary<int, DepthQuoteService>();
        private readonly Dictionary<int, NativeDatePeriod?> periods = new Dictionary<int, NativeDatePeriod?>();
        private int nextId;

        public int registerSpi(DepthQuoteService spi)
        {
            lock (spis)
            {
                spis[++nextId] = spi;
                return nextId;
            }
        }

        public void unregisterSpi(int spiId)
        {
            lock (spis)
            {
                spis.Remove(spiId);
                periods.Remove(spiId);
            }
        }

        public void setHistoryPeriod(int spiId, bool isHistory, int offsetDay, NativeDatePeriod period)
        {
            lock (spis)
            {
                if (!isHistory)
                {
                    periods[spiId] = null;
                    return;
                }
                if (period.begin == int.MaxValue)
                {
                    var today = int.Parse(DateTime.Today.ToString("yyyyMMdd"));
                    period = new NativeDatePeriod { begin = today, end = today };
                }
                periods[spiId] = new NativeDatePeriod { begin = NativeQuoteSource.AddTradingDays(period.begin, offsetDay), end = NativeQuoteSource.AddTradingDays(period.end, offsetDay) };
            }
        }

        /// <summary>订阅即按时段生成快照，逐个推给 SPI（进度 0～1）</summary>
        public void subscribeSnapshot(int spiId, List<NativeCodeID> codeIDs)
        {
            DepthQuoteService spi;
            NativeDatePeriod? period;
            lock (spis)
            {
                if (!spis.TryGetValue(spiId, out spi) || !periods.TryGetValue(spiId, out period) || period == null)
                {
                    return;
                }
            }
            var ids = codeIDs.Select(x => x.id).Distinct().ToList();
            var ticks = ids.Select(id => NativeQuoteSource.GetHistoryTick(id, period.Value.begin, period.Value.end)).Where(x => x != null).ToList();
            System.Threading.Tasks.Task.Run(() =>
            {
                for (int i = 0; i < ticks.Count; i++)
                {
                    spi.OnSnapshots(new List<NativeTickDeepLevel> { ticks[i] }, (i + 1.0) / ticks.Count);
                }
                if (ticks.Count == 0)
                {
                    spi.OnSnapshots(new List<NativeTickDeepLevel>(), 1);
                }
            });
        }

        public void unsubscribeSnapshot(int spiId, List<NativeCodeID> codeIDs)
        {
        }
    }
}

namespace BriviVik.Modules.Services.Futures
{
    public partial class DataManager
    {
        public BriviVik.Modules.Entities.Settings.IQuoteAgentClr MarketDataCenter { get; } = new BriviVik.Modules.Services.QuoteAgentClr();
    }

    public partial class DataCenter
    {
        /// <summary>窗口空闲多久后暂停刷新（毫秒）</summary>
        public int WindowIdleTime { get; set; } = 60000;
    }
}

namespace BriviVik.Modules.Services.Quote
{
    /// <summary>行情数据源的提示：通知写入日志，出错信息以提示框显示</summary>
    public class QuotesDataSource
    {
        public static QuotesDataSource Instance { get; } = new QuotesDataSource();

        public void ShowToastNotification(string content, int x2, BriviVik.Modules.Common.UIHelpers.Skin.ToastNotificationType type, object x4, bool x5)
        {
            TBUtils.Log.Logger.Info(content);
        }

        public SmartErrorMessage SmartError(string error) => new SmartErrorMessage(error);
    }

    public class SmartErrorMessage
    {
        private readonly string error;

        public SmartErrorMessage(string error)
        {
            this.error = error;
        }

        public void TacticMessage(string title) => TBUtils.Common.ClientMessage.ShowMessage(title, ENotifyMsgType.MsgBox, ENotifyMsgLevel.Warning, error);
    }
}

namespace TBPlus.Services.GoodsProperty
{
    /// <summary>合约的品种分类</summary>
    public class GoodsPropertyService
    {
        public static GoodsPropertyService Instance { get; } = new GoodsPropertyService();

        /// <summary>合约所属品种（行情源的品种列）</summary>
        public string GetCodeCategoryOrClassifyID(NativeCodeID codeId) => NativeQuoteSource.GetProperty(codeId.id)?.variety;
    }
}
