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
    }

    public class DataManager
    {
        public static DataManager Instance { get; } = new DataManager();

        private DataManager()
        {
        }

        public DataCenter DataCenter { get; } = new DataCenter();

        /// <summary>交易中心</summary>
        public tbnative.FutureBiz.TradeCenter TradeCenterClr { get; } = new tbnative.FutureBiz.TradeCenter();
    }

    public class DataCenter
    {
        public ContractPropertyData ContractPropertyData { get; } = new ContractPropertyData();

        public MarketDataDeepLevelData MarketDataDeepLevelData { get; } = new MarketDataDeepLevelData();

        public TradeAccountData TradeAccountData { get; } = new TradeAccountData();
    }

    /// <summary>登录的交易账户：读自 Data/accounts.csv（账号,经纪商,可用）</summary>
    public class TradeAccountData
    {
        public event EventHandler<tbnative.FutureBiz.TradeAccountArgs> TradeAccountDataChanged;

        public List<TradeAccountEntity> GetTradeAccountList()
        {
            var file = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(new Uri(typeof(TradeAccountData).Assembly.CodeBase).LocalPath), "Data", "accounts.csv");
            return System.IO.File.ReadAllLines(file).Where(l => l.Length > 0 && l[0] != '#').Select(l => l.Split(','))
                .Select(f => new TradeAccountEntity { TradeId = f[0], Broker = f[1], IsEnabled = f[2] == "1" }).ToList();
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

        /// <summary>给实体挂上合约的分类（此行情源只有一种分类，无需设置）</summary>
        public void SetTickCustomType(TickDeepLevelEntity entity)
        {
        }
    }
}
