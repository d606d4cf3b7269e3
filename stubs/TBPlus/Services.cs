// Stand-in for the terminal's TBPlus services: the signed-in account's privileges (read from Data/account.txt), the
// broker kinds, the financial-data and quote-strategy data services with their change events.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using tbnative;
using TBUtils.Common;

namespace TBPlus.Modules.Interfaces
{
    public enum BrokerType
    {
        Future,
        Options,
        Spot,
        HQYS,
    }
}

namespace TBPlus.Services.Model.Authen
{
    public class PrivilegeQryResult
    {
        public NativeMarketType Value { get; set; }

        public bool Enable { get; set; }
    }
}

namespace TBPlus.Services.Authen
{
    using TBPlus.Modules.Interfaces;
    using TBPlus.Services.Model.Authen;

    /// <summary>登录账户的权限：Data/account.txt 的 BrokerType、Modules、Markets</summary>
    public class AuthenService
    {
        private static AuthenService instance;

        public static AuthenService Instance => instance ?? (instance = new AuthenService());

        /// <summary>登录账户文件（缺省为 Data/account.txt）；在首次使用 Instance 前设置</summary>
        public static string AccountFile { get; set; } = Path.Combine(Path.GetDirectoryName(new Uri(typeof(AuthenService).Assembly.CodeBase).LocalPath), "Data", "account.txt");

        private readonly Dictionary<string, string> values;

        private AuthenService()
        {
            values = File.ReadAllLines(AccountFile).Where(x => x.Length > 0 && x[0] != '#' && x.Contains('='))
                .Select(x => x.Split(new[] { '=' }, 2)).ToDictionary(x => x[0].Trim(), x => x[1].Trim());
        }

        private IEnumerable<string> List(string key) => values.TryGetValue(key, out var v) ? v.Split(',').Select(x => x.Trim()) : Enumerable.Empty<string>();

        public BrokerType BrokerType => values.TryGetValue("BrokerType", out var v) && Enum.TryParse(v, out BrokerType t) ? t : BrokerType.Future;

        /// <summary>终端版本（TBSmart 等）</summary>
        public string Edition => values.TryGetValue("Edition", out var v) ? v : string.Empty;

        /// <summary>账户是否有该项功能权限</summary>
        public bool HasRight(NativePrivilegeType type) => List("Rights").Contains(type.ToString());

        /// <summary>账户设置中为 true 的开关</summary>
        public bool IsOn(string key) => values.TryGetValue(key, out var v) && v == "true";

        /// <summary>账户是否可用该界面</summary>
        public bool HasModulePrivilege(string moduleName) => List("Modules").Contains(moduleName);

        /// <summary>账户有权限的行情市场</summary>
        public PrivilegeQryResult QryUserPrivilege(NativePrivilegeType type)
        {
            var value = default(NativeMarketType);
            foreach (var m in List("Markets"))
            {
                if (Enum.TryParse(m, out NativeMarketType t))
                {
                    value |= t;
                }
            }
            return new PrivilegeQryResult { Value = value };
        }
    }
}

namespace TBPlus.Services
{
    /// <summary>指数板块</summary>
    public class IndexBlockInfo
    {
        public string BlockKey { get; set; }

        public string BlockName { get; set; }
    }

    /// <summary>股票财务数据与用户行业（板块代码表，存于用户设置目录）</summary>
    public class FinanceInfoService
    {
        public static FinanceInfoService Instance { get; } = new FinanceInfoService();

        /// <summary>指数板块：行情源指数合约的分类（合约表的品种列），按出现顺序</summary>
        public static List<IndexBlockInfo> GetIndexBlockInfos()
        {
            return NativeQuoteSource.Contracts.Where(x => x.codeId.category == NativeCategory.index).Select(x => x.variety).Distinct()
                .Select(x => new IndexBlockInfo { BlockKey = x, BlockName = x }).ToList();
        }

        /// <summary>代码.交易所；空代码为空串</summary>
        public static string GetCodeWithExch(NativeCodeID codeId) => string.IsNullOrEmpty(codeId.code) ? string.Empty : codeId.code + "." + codeId.exch;

        /// <summary>指数成分（Data/indexmembers.csv：指数代码.交易所,成分代码.交易所|...）</summary>
        public static List<NativeCodeID> GetIndexMembers(string indexCodeWithExch)
        {
            var file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(FinanceInfoService).Assembly.CodeBase).LocalPath), "Data", "indexmembers.csv");
            var line = File.ReadLines(file).Where(x => !x.StartsWith("#")).Select(x => x.Split(',')).FirstOrDefault(x => x[0] == indexCodeWithExch);
            return line == null ? new List<NativeCodeID>() : line[1].Split('|').Select(x => x.Split('.'))
                .Select(x => NativeQuoteSource.FindProperty(x[0], x[1])).Where(x => x != null).Select(x => x.codeId).ToList();
        }

        private readonly HashSet<string> requested = new HashSet<string>();

        public event EventHandler<ProgressChangedEventArgs> BasicDataChanged;

        private static string IndustryFile(string name) => Path.Combine(BriviVik.Common.SystemConfig.TBUserSettingsFile, "UserIndustry", string.Concat(name.Split(Path.GetInvalidFileNameChars())) + ".txt");

        public void ReqStockFinancialData(IEnumerable<string> codeExchList)
        {
            lock (requested)
            {
                requested.UnionWith(codeExchList);
            }
            BasicDataChanged?.Invoke(this, new ProgressChangedEventArgs(100, null));
        }

        public void CancelReqStockFinancialData(IEnumerable<string> codeExchList)
        {
            lock (requested)
            {
                requested.ExceptWith(codeExchList);
            }
        }

        /// <summary>各股票的报表项（Data/financials.csv：首行为项名，其后每行一只股票）</summary>
        private static readonly Lazy<Dictionary<string, Dictionary<string, string>>> financials = new Lazy<Dictionary<string, Dictionary<string, string>>>(() =>
        {
            var file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(FinanceInfoService).Assembly.CodeBase).LocalPath), "Data", "financials.csv");
            var rows = File.ReadLines(file).Where(x => x.Length > 0 && x[0] != '#').Select(x => x.Split(',')).ToList();
            return rows.Skip(1).ToDictionary(f => f[0], f => rows[0].Zip(f, (k, v) => new { k, v }).ToDictionary(x => x.k, x => x.v));
        });

        /// <summary>
        /// 财务数据：总市值、流通市值为股本乘最新价，换手率为成交股数比流通股本，市盈率、市净率为最新价比每股收益、每股净资产；
        /// 其余取报表项（时间项为 Unix 毫秒）；无此股票或此项时为 0
        /// </summary>
        public double GetStockFinancialDatas(string codeExch, string valueID, long volume, double last)
        {
            if (!financials.Value.TryGetValue(codeExch, out var items))
            {
                return 0;
            }
            double Item(string name) => items.TryGetValue(name, out var v) && double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : 0;
            double Ratio(double a, double b) => b == 0 ? 0 : a / b;
            switch (valueID)
            {
                case "总市值": return Item("总股本") * last;
                case "流通市值": return Item("流通股本") * last;
                case "换手率": return Ratio(volume, Item("流通股本"));
                case "市盈率": return Ratio(last, Item("每股收益"));
                case "市净率": return Ratio(last, Item("每股净资产"));
            }
            if (valueID.Contains("时间"))
            {
                return items.TryGetValue(valueID, out var text) && DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                    ? new DateTimeOffset(date).ToUnixTimeMilliseconds() : 0;
            }
            return Item(valueID);
        }

        public void WriteUserIndustry(string name, List<NativeCodeID> codes)
        {
            var file = IndustryFile(name);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllLines(file, codes.Select(x => x.id.ToString()));
        }

        public List<NativeCodeID> ReadUserIndustry(string name)
        {
            var file = IndustryFile(name);
            if (!File.Exists(file))
            {
                return null;
            }
            return File.ReadAllLines(file).Select(x => NativeQuoteSource.GetProperty(long.Parse(x))).Where(x => x != null).Select(x => x.codeId).ToList();
        }
    }

    /// <summary>行情指标与策略报告的计算进度</summary>
    public class QuoteStrategyDataService
    {
        public static QuoteStrategyDataService Instance { get; } = new QuoteStrategyDataService();

        public event EventHandler<ProgressChangedEventArgs> IndexDataChanged;

        public event EventHandler<ProgressChangedEventArgs> ReportDataChanged;

        public void RefreshData(int progress, string note) => IndexDataChanged?.Invoke(this, new ProgressChangedEventArgs(progress, note));

        private readonly Dictionary<string, double> indexValues = new Dictionary<string, double>();

        /// <summary>合约的指标值（按指标名；未算过为 0）</summary>
        public double GetQuoteIndexStrategyData(long codeId, string indexName)
        {
            lock (indexValues)
            {
                return indexValues.TryGetValue(codeId + "|" + indexName, out var v) ? v : 0;
            }
        }

        public void SetQuoteIndexStrategyData(long codeId, string indexName, double value)
        {
            lock (indexValues)
            {
                indexValues[codeId + "|" + indexName] = value;
            }
        }

        public void RefreshReportData(int progress, string note) => ReportDataChanged?.Invoke(this, new ProgressChangedEventArgs(progress, note));
    }
}
