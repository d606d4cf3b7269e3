// Stand-in for the terminal's TBPlus data services: the finance data of stocks (none for this quote source), the strategy
// (indicator) data per contract and the pattern creator's list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BriviVik.Common;
using tbnative;

namespace TBPlus.Services
{
    /// <summary>股票的财务数据与用户的行业基础数据</summary>
    public class FinanceInfoService
    {
        public static FinanceInfoService Instance { get; } = new FinanceInfoService();

        public event EventHandler BasicDataChanged;

        /// <summary>财务项（此行情源无财务数据，为 0）</summary>
        public double GetStockFinancialDatas(string innerCode, string name, long totalCapital, double last) => 0;

        public void ReqStockFinancialData(string[] codes)
        {
        }

        public void CancelReqStockFinancialData(string[] codes)
        {
        }

        private static string IndustryFile(string name) => Path.Combine(SystemConfig.TBUserSettingsFile, "Industry", string.Concat(name.Split(Path.GetInvalidFileNameChars())) + ".xml");

        /// <summary>把板块的合约写作行业基础数据</summary>
        public void WriteUserIndustry(string name, List<NativeCodeID> codes)
        {
            Serializer.XmlSerializerToFile(codes.Select(c => c.id).ToList(), IndustryFile(name));
            BasicDataChanged?.Invoke(this, EventArgs.Empty);
        }

        public List<NativeCodeID> ReadUserIndustry(string name) =>
            Serializer.XmlDeserializerFromFile<List<long>>(IndustryFile(name))?.Select(id => NativeQuoteSource.GetProperty(id)?.codeId).Where(c => c.HasValue).Select(c => c.Value).ToList();
    }

    /// <summary>合约的指标数据：按“公式.指标”记下的最新值</summary>
    public class QuoteStrategyDataService
    {
        private readonly Dictionary<string, double> values = new Dictionary<string, double>();

        public static QuoteStrategyDataService Instance { get; } = new QuoteStrategyDataService();

        public event EventHandler IndexDataChanged;

        public double GetQuoteIndexStrategyData(long codeId, string indexName)
        {
            lock (values)
            {
                return values.TryGetValue(codeId + "|" + indexName, out var v) ? v : 0;
            }
        }

        public void SetQuoteIndexStrategyData(long codeId, string indexName, double value)
        {
            lock (values)
            {
                values[codeId + "|" + indexName] = value;
            }
        }

        /// <summary>通知界面指标数据已更新</summary>
        public void RefreshData(int delay, string name)
        {
            IndexDataChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace TBPlus.Modules.Interfaces.StrategyCreator
{
    using TBPlus.Modules.Entities.StrategyCreator;

    public interface IPatternCreatorService
    {
        List<CPatternItem> GetPatternItems(bool x1, bool x2, NativeRuleVisualType type, bool x4, bool x5, bool x6, bool x7);
    }
}
