// Stand-in for the terminal's exchange position ranking service (TBPlus): member volumes and positions worked out from the
// quote source's day volume of the contract and each member's share in stubs/Data/members.csv.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using tbnative;
using TBPlus.Modules.Entities.Sys;

namespace TBPlus.Modules.Entities.Sys
{
    /// <summary>一个会员的成交量与多空持仓（按成交量排名）</summary>
    public class ExchangePositionOrderModel
    {
        public int Rank { get; set; }

        public string Member { get; set; }

        public long Volume { get; set; }

        public long LongPosition { get; set; }

        public long ShortPosition { get; set; }

        public long NetPosition => LongPosition - ShortPosition;
    }
}

namespace TBPlus.Modules.Interfaces.Sys
{
    public interface IExchangePositionOrderService
    {
        List<ExchangePositionOrderModel> Query(NativeCodeID codeId, DateTime date);
    }

    [Export(typeof(IExchangePositionOrderService))]
    public class ExchangePositionOrderService : IExchangePositionOrderService
    {
        /// <summary>合约当日的成交量按各会员的占比分开，持仓按成交量的一半计；按成交量从大到小排名</summary>
        public List<ExchangePositionOrderModel> Query(NativeCodeID codeId, DateTime date)
        {
            var day = date.Year * 10000 + date.Month * 100 + date.Day;
            var tick = NativeQuoteSource.GetHistoryTick(codeId.id, day, day);
            if (tick == null)
            {
                return new List<ExchangePositionOrderModel>();
            }
            var file = Path.Combine(Path.GetDirectoryName(new Uri(typeof(ExchangePositionOrderService).Assembly.CodeBase).LocalPath), "Data", "members.csv");
            var list = File.ReadAllLines(file).Where(x => !x.StartsWith("#")).Select(x => x.Split(',')).Select(f => new ExchangePositionOrderModel
            {
                Member = f[0],
                Volume = (long)(tick.totalVol * double.Parse(f[1])),
                LongPosition = (long)(tick.totalVol / 2 * double.Parse(f[2])),
                ShortPosition = (long)(tick.totalVol / 2 * double.Parse(f[3])),
            }).OrderByDescending(x => x.Volume).ToList();
            for (var i = 0; i < list.Count; i++)
            {
                list[i].Rank = i + 1;
            }
            return list;
        }
    }
}
