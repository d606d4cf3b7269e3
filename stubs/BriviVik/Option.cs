// Stand-in for the terminal's option services and entities (tbnative.OptionHelper, BriviVik option entities, the profit/loss
// point builder and probability graph): Black-76 prices, implied volatility and Greeks computed from the quote source.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Entities.Option;
using BriviVik.Modules.KChart.Modules.Common.Providers;
using BriviVik.Modules.Services.Futures;
using tbnative.FutureBiz;

namespace tbnative
{
    public static class NativeCodeIDExtensions
    {
        /// <summary>合约的深度行情实体（数据中心缓存）</summary>
        public static BriviVik.Modules.Entities.TickDeepLevelEntity GetTickDeepLevelEntity(this NativeCodeID codeID)
        {
            return DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(codeID.id);
        }

        /// <summary>合约名称（行情源）</summary>
        public static string GetCodeIDSymbolName(this NativeCodeID codeID) => NativeQuoteSource.GetProperty(codeID.id)?.symbolName ?? codeID.code;
    }

    /// <summary>
    /// 期权计算：Black-76（期货期权）定价、隐含波动率与希腊值。无风险利率 3%，时间按自然日/365。
    /// </summary>
    public static class OptionHelper
    {
        public const double Rate = 0.03;

        private static double N(double x) => 0.5 * (1 + Erf(x / Math.Sqrt(2)));

        private static double Pdf(double x) => Math.Exp(-x * x / 2) / Math.Sqrt(2 * Math.PI);

        private static double Erf(double x)
        {
            // Abramowitz-Stegun 7.1.26
            var t = 1 / (1 + 0.3275911 * Math.Abs(x));
            var y = 1 - (((((1.061405429 * t - 1.453152027) * t) + 1.421413741) * t - 0.284496736) * t + 0.254829592) * t * Math.Exp(-x * x);
            return x >= 0 ? y : -y;
        }

        /// <summary>期权价格；T 为年，sigma 为小数</summary>
        public static double Price(bool isCall, double f, double k, double t, double sigma)
        {
            if (t <= 0 || sigma <= 0)
            {
                return Math.Max(isCall ? f - k : k - f, 0);
            }
            var d1 = (Math.Log(f / k) + sigma * sigma * t / 2) / (sigma * Math.Sqrt(t));
            var d2 = d1 - sigma * Math.Sqrt(t);
            var df = Math.Exp(-Rate * t);
            return isCall ? df * (f * N(d1) - k * N(d2)) : df * (k * N(-d2) - f * N(-d1));
        }

        /// <summary>由价格反推波动率（二分），无解时为 0</summary>
        public static double ImpliedVolatility(bool isCall, double price, double f, double k, double t)
        {
            if (t <= 0 || price <= Price(isCall, f, k, t, 0.0001))
            {
                return 0;
            }
            double lo = 0.0001, hi = 5;
            for (var i = 0; i < 100; i++)
            {
                var mid = (lo + hi) / 2;
                if (Price(isCall, f, k, t, mid) > price)
                {
                    hi = mid;
                }
                else
                {
                    lo = mid;
                }
            }
            return (lo + hi) / 2;
        }

        /// <summary>价格与希腊值（Vega、Rho 按 1%，Theta 按 1 天）</summary>
        public static OptionCalcEntity Calc(bool isCall, double f, double k, double t, double sigma)
        {
            var r = new OptionCalcEntity { AbstractPrice = Price(isCall, f, k, t, sigma), InnerValue = Math.Max(isCall ? f - k : k - f, 0), InnerVol = sigma * 100 };
            if (t <= 0 || sigma <= 0 || f <= 0)
            {
                r.Delta = r.InnerValue > 0 ? (isCall ? 1 : -1) : 0;
                return r;
            }
            var sq = Math.Sqrt(t);
            var d1 = (Math.Log(f / k) + sigma * sigma * t / 2) / (sigma * sq);
            var df = Math.Exp(-Rate * t);
            r.Delta = isCall ? df * N(d1) : -df * N(-d1);
            r.Gamma = df * Pdf(d1) / (f * sigma * sq);
            r.Vega = f * df * Pdf(d1) * sq / 100;
            r.Theta = (-f * df * Pdf(d1) * sigma / (2 * sq) + Rate * r.AbstractPrice) / 365;
            r.Rho = -t * r.AbstractPrice / 100;
            return r;
        }

        private static double Years(DateTime expire, DateTime from) => Math.Max(0, (expire.Date - from.Date).TotalDays) / 365;

        /// <summary>期权的标的行情</summary>
        public static BriviVik.Modules.Entities.TickDeepLevelEntity GetOptionTargetTick(BriviVik.Modules.Entities.TickDeepLevelEntity option)
        {
            if (option == null || !option.IsOption)
            {
                return null;
            }
            return DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(option.GetContractProperty().GetTargetCodeID().id);
        }

        /// <summary>（期权最新价，标的最新价）；非期权时两者都是自身最新价</summary>
        public static Tuple<double, double> GetTargetPrice(BriviVik.Modules.Entities.TickDeepLevelEntity tick)
        {
            var target = GetOptionTargetTick(tick) ?? tick;
            return Tuple.Create(tick.Last, target.Last);
        }

        /// <summary>期权当前的隐含波动率、内在价值、时间价值、理论价（按昨收价反推的波动率）与希腊值</summary>
        public static OptionCalcEntity CalcOptionData(BriviVik.Modules.Entities.TickDeepLevelEntity option)
        {
            var target = GetOptionTargetTick(option);
            if (target == null)
            {
                return null;
            }
            var p = option.GetContractProperty().NativeCodeProperty;
            var t = Years(p.expireDate, DateTime.Today);
            var vol = ImpliedVolatility(p.isCall, option.Last, target.Last, p.strike, t);
            var result = Calc(p.isCall, target.Last, p.strike, t, vol);
            result.TimeValue = option.Last - result.InnerValue;
            result.AbstractPrice = Price(p.isCall, target.Last, p.strike, t, ImpliedVolatility(p.isCall, option.PreClose, target.PreClose, p.strike, t));
            return result;
        }

        /// <summary>组合计算的一行：按定价日、标的价格与波动率估未来权利金，与当期权利金比出盈亏幅度，希腊值乘数量与方向</summary>
        public static void SetCompositionData(CompositionCalcEntity cce)
        {
            if (cce?.Tick == null || !cce.Tick.IsOption)
            {
                return;
            }
            var p = cce.Tick.GetContractProperty().NativeCodeProperty;
            var sign = cce.ChooseDirect == Direct.Sell ? -1 : 1;
            var calc = Calc(p.isCall, cce.Price, p.strike, Years(p.expireDate, cce.ValuationDate), cce.Volatility / 100);
            var lots = cce.Number * p.multiplier;
            cce.FutureRoyalty = calc.AbstractPrice * lots;
            cce.CurrentRoyalty = cce.Tick.Last * lots;
            cce.ProfitLossMargin = cce.CurrentRoyalty == 0 ? 0 : sign * (cce.FutureRoyalty - cce.CurrentRoyalty) / cce.CurrentRoyalty;
            cce.Delta = sign * calc.Delta * cce.Number;
            cce.Gamma = sign * calc.Gamma * cce.Number;
            cce.Vega = sign * calc.Vega * cce.Number;
            cce.Theta = sign * calc.Theta * cce.Number;
            cce.Rho = sign * calc.Rho * cce.Number;
        }

        internal static int DaysToExpire(BriviVik.Modules.Entities.TickDeepLevelEntity option)
        {
            return (int)Math.Max(0, (option.GetContractProperty().ExpiredDate.Date - DateTime.Today).TotalDays);
        }
    }
}

namespace tbnative.FutureBiz
{
    public enum Direct
    {
        Buy,
        Sell,
        D_Buy = Buy,
        D_Sell = Sell,
    }

    public enum PositionType
    {
        Open,
        Close,
    }

    public enum AimType
    {
        Static,
    }

    public enum OrderPriceType
    {
        FixPrice,
        LatestPrice,
    }

    public enum ImplementRuleType
    {
        Immediately,
        OncePriceMove,
    }

    public enum ETraderVolumeRule
    {
        Fix,
    }

    public enum DataCollectionChangedAction
    {
        Add,
        Update,
        Remove,
    }

    /// <summary>联动消息</summary>
    public class GangedMsg
    {
    }

    public class ImplementRule
    {
        public ImplementRuleType type;
        public double value;
        public double offset;
    }

    public class PlaceOrderRule
    {
        public ETraderVolumeRule type;
        public double value;
    }

    public class NativeInterLoginId
    {
    }

    public class PlaceOrderData
    {
        public NativeCodeID codeId;
        public Direct direct;
        public PositionType psType;
        public double price;
        public OrderPriceType orderPriceType;
        public long insertTime;
        public AimType aimType;
        public string orderSource;
    }

    public class PlaceOrder
    {
        public string clientOrderFlag;
        public int quantity;
        public int orderType;
        public PlaceOrderData detail { get; set; } = new PlaceOrderData();
        public string algorithmTradeDatas;
        public TBUtils.Common.NativeTradeAccountID tradeAcc;
    }

    public class PlaceOrderResult
    {
        public int errCode;
        public string errMsg;
    }

    public class TradeAccountArgs : EventArgs
    {
        public DataCollectionChangedAction Action { get; set; }

        public TradeAccountEntity TradeAccountEntity { get; set; }
    }

    /// <summary>交易中心：记录委托并应答（有账户、有合约、数量为正即受理）</summary>
    public class TradeCenter
    {
        private readonly List<PlaceOrder> orders = new List<PlaceOrder>();

        /// <summary>已受理的委托</summary>
        public List<PlaceOrder> PlacedOrders
        {
            get
            {
                lock (orders)
                {
                    return orders.ToList();
                }
            }
        }

        public event Action<PlaceOrder> OrderAccepted;

        public PlaceOrderResult ReqPlaceOrder(List<PlaceOrder> placeOrders, ImplementRule rule)
        {
            foreach (var po in placeOrders)
            {
                if (po.tradeAcc == null || string.IsNullOrEmpty(po.tradeAcc.Account))
                {
                    return new PlaceOrderResult { errCode = 1, errMsg = "无交易账户" };
                }
                if (NativeQuoteSource.GetProperty(po.detail.codeId.id) == null || po.quantity <= 0)
                {
                    return new PlaceOrderResult { errCode = 2, errMsg = "合约或数量无效" };
                }
            }
            lock (orders)
            {
                orders.AddRange(placeOrders);
            }
            foreach (var po in placeOrders)
            {
                OrderAccepted?.Invoke(po);
            }
            return new PlaceOrderResult();
        }
    }
}

namespace TBUtils.Common
{
    [Flags]
    public enum NativeMarketType
    {
        None = 0,
        NMT_FUTURE = 1,
        SHFE = 2,
        DCE = 4,
        CZCE = 8,
        CFFEX = 16,
        SH = 32,
        SZ = 64,
        HK = 128,
        HK_FUTURES = 256,
        CME = 512,
    }

    /// <summary>交易账户号</summary>
    public class NativeTradeAccountID
    {
        public NativeTradeAccountID(tbnative.FutureBiz.NativeInterLoginId loginId, string account, string broker, int index, NativeMarketType market)
        {
            Account = account;
            Broker = broker;
            Market = market;
        }

        public string Account { get; }

        public string Broker { get; }

        public NativeMarketType Market { get; }

        public override bool Equals(object obj) => obj is NativeTradeAccountID o && o.Account == Account && o.Broker == Broker;

        public override int GetHashCode() => (Account ?? string.Empty).GetHashCode();
    }
}

namespace BriviVik.Modules.Model.Smart
{
    public enum DirectType
    {
        BUY,
        SELL,
    }
}

namespace BriviVik.Modules.Entities.Option
{
    /// <summary>
    /// 买卖类型。T 型报价的四个勾选格：买看涨 OpenLongType、卖看涨 OpenShortType、买看跌 CloseShortType、卖看跌 CloseLongType；
    /// 其余名称为同值的别名（Buy/OpenBuy 为买，Sell/OpenSell 为卖，BuyToClose/CloseBuy 为买，SellToClose/CloseSell 为卖）。
    /// </summary>
    public enum ChooseBuySellType
    {
        OpenLongType,
        OpenShortType,
        CloseLongType,
        CloseShortType,
        Buy = OpenLongType,
        OpenBuy = OpenLongType,
        Sell = OpenShortType,
        OpenSell = OpenShortType,
        SellToClose = CloseLongType,
        CloseSell = CloseLongType,
        BuyToClose = CloseShortType,
        CloseBuy = CloseShortType,
    }

    public enum PlaceOrderPriceType
    {
        LastPrice,
        BidPrice,
        AskPrice,
        SpecifyPrice,
        MktCrossPrice,
        MktPriceWithSlippage,
        SequenceDelayPrice,
        FollowPricePA,
        FixedPrice = SpecifyPrice,
        Limit = SpecifyPrice,
        LatestPrice = LastPrice,
    }

    /// <summary>期权计算结果</summary>
    public class OptionCalcEntity
    {
        /// <summary>隐含波动率（%）</summary>
        public double InnerVol { get; set; }
        public double InnerValue { get; set; }
        public double TimeValue { get; set; }
        public double AbstractPrice { get; set; }
        public double Delta { get; set; }
        public double Gamma { get; set; }
        public double Theta { get; set; }
        public double Vega { get; set; }
        public double Rho { get; set; }
    }

    /// <summary>T 型报价一格的勾选：哪个合约、哪个方向</summary>
    public class CheckableWrappedTick
    {
        public CheckableWrappedTick(TShapeTickEntity parent, ChooseBuySellType direct, Func<BriviVik.Modules.Entities.TickDeepLevelEntity> tick)
        {
            Parent = parent;
            Direct = direct;
            this.tick = tick;
        }

        private readonly Func<BriviVik.Modules.Entities.TickDeepLevelEntity> tick;

        public TShapeTickEntity Parent { get; }

        public ChooseBuySellType Direct { get; }

        public BriviVik.Modules.Entities.TickDeepLevelEntity ExternWrappedTick => tick();

        public bool? Choosed { get; set; } = false;
    }
}

namespace BriviVik.Modules.Entities
{
    /// <summary>行权价对：一个行权价上的看涨与看跌</summary>
    public class PairTickID
    {
        public double Price { get; set; }
    }

    /// <summary>T 型报价的一行：同一行权价的看涨（左）与看跌（右）及其计算值和四个买卖勾选</summary>
    public class TShapeTickEntity
    {
        public TShapeTickEntity()
        {
            CheckStautsBuyCall = new CheckableWrappedTick(this, ChooseBuySellType.OpenLongType, () => Call);
            CheckStautsSellCall = new CheckableWrappedTick(this, ChooseBuySellType.OpenShortType, () => Call);
            CheckStautsBuyPut = new CheckableWrappedTick(this, ChooseBuySellType.CloseShortType, () => Put);
            CheckStautsSellPut = new CheckableWrappedTick(this, ChooseBuySellType.CloseLongType, () => Put);
        }

        public TickDeepLevelEntity Call { get; set; }

        public TickDeepLevelEntity Put { get; set; }

        public OptionCalcEntity ContractCall { get; set; }

        public OptionCalcEntity ContractPut { get; set; }

        public PairTickID PairTickID { get; } = new PairTickID();

        /// <summary>看涨实值（行权价低于标的价）</summary>
        public bool InTheMoney { get; set; }

        public BriviVik.Modules.Common.DevExpressEx.StrikePriceType eStrikePriceType { get; set; }

        public CheckableWrappedTick CheckStautsBuyCall { get; }

        public CheckableWrappedTick CheckStautsSellCall { get; }

        public CheckableWrappedTick CheckStautsBuyPut { get; }

        public CheckableWrappedTick CheckStautsSellPut { get; }
    }

    /// <summary>可通知的行：RaiseProperty 让绑定的表格重读</summary>
    public abstract class NotifyEntity : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaiseProperty()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
        }
    }

    /// <summary>组合单的一条腿：合约、方向、数量、价格类型，希腊值按方向与数量随行情算</summary>
    public class CompositionOrderEntity : NotifyEntity
    {
        private CheckableWrappedTick wrapped;

        public void SetShapeTickEntity(CheckableWrappedTick checkableWrappedTick) => wrapped = checkableWrappedTick;

        public CheckableWrappedTick GetCheckableWrappedTick() => wrapped;

        public bool IsAnalysis { get; set; }

        public ChooseBuySellType Direct => wrapped.Direct;

        public string Name { get; set; }

        public int OrderNumber { get; set; }

        public PlaceOrderPriceType PriceType { get; set; }

        public double Price { get; set; }

        public double BuyPrice { get; set; }

        public double SellPrice { get; set; }

        public double UBigPoint { get; set; }

        /// <summary>标的本身（非期权）的腿</summary>
        public bool IsTarget => !wrapped.ExternWrappedTick.IsOption;

        private bool IsBuy => Direct == ChooseBuySellType.OpenLongType || Direct == ChooseBuySellType.CloseShortType;

        private double Greek(Func<OptionCalcEntity, double> pick)
        {
            var calc = IsTarget ? null : tbnative.OptionHelper.CalcOptionData(wrapped.ExternWrappedTick);
            return calc == null ? 0 : (IsBuy ? 1 : -1) * OrderNumber * pick(calc);
        }

        public double ImVolatility => IsTarget ? 0 : tbnative.OptionHelper.CalcOptionData(wrapped.ExternWrappedTick)?.InnerVol ?? 0;

        public double Delta => IsTarget ? (IsBuy ? 1 : -1) * OrderNumber : Greek(c => c.Delta);

        public double Gamma => Greek(c => c.Gamma);

        public double Vega => Greek(c => c.Vega);

        public double Theta => Greek(c => c.Theta);
    }

    /// <summary>组合计算的一行</summary>
    public class CompositionCalcEntity : NotifyEntity
    {
        public TickDeepLevelEntity Tick { get; private set; }

        public void SetTickEntity(TickDeepLevelEntity tick) => Tick = tick;

        public string Name { get; set; }

        /// <summary>买卖（下拉选择）</summary>
        public Direct ChooseDirect { get; set; } = tbnative.FutureBiz.Direct.Buy;

        public ChooseBuySellType Direct => ChooseDirect == tbnative.FutureBiz.Direct.Sell ? ChooseBuySellType.Sell : ChooseBuySellType.Buy;

        public int Number { get; set; } = 1;

        public DateTime ValuationDate { get; set; } = DateTime.Today;

        /// <summary>标的物价格</summary>
        public double Price { get; set; }

        /// <summary>波动率（%）</summary>
        public double Volatility { get; set; }

        public double FutureRoyalty { get; set; }
        public double CurrentRoyalty { get; set; }
        public double ProfitLossMargin { get; set; }
        public double Delta { get; set; }
        public double Gamma { get; set; }
        public double Vega { get; set; }
        public double Theta { get; set; }
        public double Rho { get; set; }
    }

    /// <summary>下单确认面板的位置</summary>
    public enum PlaceOrderPane
    {
        TradeMgr,
    }

    public class TradeAccountEntity
    {
        public string TradeId { get; set; }

        public string Broker { get; set; }

        public bool IsEnabled { get; set; } = true;

        /// <summary>账户权益</summary>
        public double Equity { get; set; }

        public bool IsChecked { get; set; }

        public TBUtils.Common.NativeTradeAccountID GetTradeAccount() => new TBUtils.Common.NativeTradeAccountID(new NativeInterLoginId(), TradeId, Broker, 0, TBUtils.Common.NativeMarketType.NMT_FUTURE);

        public object Clone() => MemberwiseClone();

        public override bool Equals(object obj) => obj is TradeAccountEntity o && o.TradeId == TradeId && o.Broker == Broker;

        public override int GetHashCode() => (TradeId ?? string.Empty).GetHashCode();
    }

    public class PlaceOrderDisplayPriceEntity
    {
    }

    /// <summary>下单确认面板的一行</summary>
    public class PlaceOrderEntity
    {
        private string tradeId;

        public PlaceOrderEntity() : this(new PlaceOrder())
        {
        }

        public PlaceOrderEntity(PlaceOrder po)
        {
            PO = po;
            Quantity = po.quantity;
        }

        public PlaceOrder PO { get; }

        public bool? IsChecked { get; set; } = true;

        public string TradeId
        {
            get => tradeId ?? PO.tradeAcc?.Account;
            set => tradeId = value;
        }

        public string Code => PO.detail.codeId.code;

        public string ShowPlacePrice { get; set; }

        public PlaceOrderPriceType PriceType { get; set; }

        public double Offset { get; set; }

        public int Quantity { get; set; }

        public PlaceOrderDisplayPriceEntity PlaceOrderDisplayPrice { get; set; }

        public PlaceOrderRule Rule { get; private set; }

        public void SetPlaceOrderRule(PlaceOrderRule rule) => Rule = rule;
    }
}

namespace BriviVik.Modules.KChart.Modules.Common.Providers
{
    public enum ChartDivType
    {
        Normal,
        Probability,
        Profit,
    }

    public enum XScaleType
    {
        TEXT,
    }

    /// <summary>盈亏点：X 标的价格，Y 到期盈亏（概率图中为概率密度），DY 未到期盈亏</summary>
    public class ProfitPoint
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double DY { get; set; }
    }

    public class BreakevenPoint
    {
        public PointF Point { get; set; }

        public bool IsEquiPoint { get; set; }

        /// <summary>穿过零点时盈亏向上</summary>
        public bool IsUp { get; set; }
    }

    /// <summary>图上的标记点</summary>
    public class EquiPoint
    {
        public int Index { get; set; }
        public double XVal { get; set; }
        public double YVal { get; set; }
        public double Percent { get; set; }
        public bool IsEquiPoint { get; set; }
        public bool IsUP { get; set; }
    }
}

namespace BriviVik.Modules.Services.Option
{
    public static class ClientUtils
    {
        public static long DateTimeToLongDate(DateTime time) => long.Parse(time.ToString("yyyyMMddHHmmssfff"));

        public static bool EqualsZero(double value) => Math.Abs(value) < 1e-10;

        /// <summary>yyyyMMddHHmmssfff 形式的长整数转时间</summary>
        public static DateTime LongDateToDateTimeWithMS(long value) => DateTime.ParseExact(value.ToString(), "yyyyMMddHHmmssfff", System.Globalization.CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// 组合到期盈亏：每条腿（方向、行权价、权利金、手数）在一段标的价格上的到期损益之和，及盈亏平衡点。
    /// 开仓类方向（OpenLongType/OpenShortType）是看涨腿，平仓类（CloseShortType/CloseLongType）是看跌腿。
    /// </summary>
    public class CreatePointsMultiProfitLoss
    {
        private readonly int pointCount;
        private readonly List<Tuple<ChooseBuySellType, double, double, int>> legs = new List<Tuple<ChooseBuySellType, double, double, int>>();
        private List<ProfitPoint> points;
        private List<BreakevenPoint> breakevens;

        public CreatePointsMultiProfitLoss(int pointCount, double targetPrice)
        {
            this.pointCount = Math.Max(2, pointCount);
            TargetPrice = targetPrice;
        }

        public double TargetPrice { get; }

        public void Add(ChooseBuySellType direct, double strike, double premium, int number)
        {
            legs.Add(Tuple.Create(direct, strike, premium, number));
            points = null;
        }

        public static double LegProfit(ChooseBuySellType direct, double strike, double premium, int number, double price)
        {
            var isCall = direct == ChooseBuySellType.OpenLongType || direct == ChooseBuySellType.OpenShortType;
            var isBuy = direct == ChooseBuySellType.OpenLongType || direct == ChooseBuySellType.CloseShortType;
            var payoff = Math.Max(isCall ? price - strike : strike - price, 0) - premium;
            return (isBuy ? 1 : -1) * payoff * number;
        }

        /// <summary>
        /// 标的价格在中心价上下 30% 内等分的盈亏点，另加各盈亏平衡点上的一点（X 与平衡点的 X 相同，概率图在此分段）；无腿时为 null
        /// </summary>
        public List<ProfitPoint> CreatePoints()
        {
            if (legs.Count == 0)
            {
                return null;
            }
            if (points != null)
            {
                return points;
            }
            var center = TargetPrice > 0 ? TargetPrice : legs.Average(l => l.Item2);
            var low = center * 0.7;
            var step = center * 0.6 / (pointCount - 1);
            var grid = Enumerable.Range(0, pointCount).Select(i => Point(Math.Round(low + i * step, 4))).ToList();
            breakevens = new List<BreakevenPoint>();
            for (var i = 1; i < grid.Count; i++)
            {
                var a = grid[i - 1];
                var b = grid[i];
                if (a.Y == 0 && (i == 1 || grid[i - 2].Y != 0) || a.Y * b.Y < 0)
                {
                    var x = a.Y == 0 ? a.X : a.X + (b.X - a.X) * (0 - a.Y) / (b.Y - a.Y);
                    breakevens.Add(new BreakevenPoint { Point = new PointF((float)Math.Round(x, 2), 0), IsEquiPoint = true, IsUp = b.Y > a.Y });
                }
            }
            points = grid.Concat(breakevens.Select(e => Point(e.Point.X)).Where(e => !grid.Any(g => g.X == e.X))).OrderBy(p => p.X).ToList();
            return points;
        }

        private ProfitPoint Point(double x)
        {
            var y = legs.Sum(l => LegProfit(l.Item1, l.Item2, l.Item3, l.Item4, x));
            return new ProfitPoint { X = x, Y = y, DY = y };
        }

        /// <summary>盈亏曲线穿过零的价格（等分点间线性插值）</summary>
        public List<BreakevenPoint> GetBreakevenPointList()
        {
            return CreatePoints() == null ? new List<BreakevenPoint>() : breakevens.ToList();
        }
    }
}

namespace BriviVik.Modules.Services.Option.CalcProbability
{
    /// <summary>
    /// 概率图：标的价格在剩余天数后的对数正态概率（每点的权重），以及按该天数剩余时间计的未到期盈亏（DY）。
    /// </summary>
    public class CreateOptionGraph
    {
        private readonly IEnumerable<CompositionOrderEntity> orders;
        private readonly double targetPrice;
        private readonly double volatility;
        private readonly int validDays;
        private readonly List<ProfitPoint> expirePoints;
        private readonly bool isExpire;

        public CreateOptionGraph(IEnumerable<CompositionOrderEntity> orders, double targetPrice, double volatility, int validDays, List<ProfitPoint> expirePoints, bool isExpire)
        {
            this.orders = orders ?? Enumerable.Empty<CompositionOrderEntity>();
            this.targetPrice = targetPrice;
            this.volatility = volatility;
            this.validDays = validDays;
            this.expirePoints = expirePoints;
            this.isExpire = isExpire;
        }

        /// <summary>各腿中最短的剩余天数</summary>
        public static int FindMinValidDays(IEnumerable<CompositionOrderEntity> orders)
        {
            var days = orders?.Where(o => !o.IsTarget).Select(o => tbnative.OptionHelper.DaysToExpire(o.GetCheckableWrappedTick().ExternWrappedTick)).ToList();
            return days == null || days.Count == 0 ? 0 : days.Min();
        }

        /// <summary>各期权腿隐含波动率（%）的平均</summary>
        public static double CalcVolatility(IEnumerable<CompositionOrderEntity> orders)
        {
            var vols = orders?.Where(o => !o.IsTarget).Select(o => o.ImVolatility).Where(v => v > 0).ToList();
            return vols == null || vols.Count == 0 ? 0 : Math.Round(vols.Average(), 2);
        }

        public List<ProfitPoint> NormalDistributionList()
        {
            if (expirePoints == null)
            {
                return new List<ProfitPoint>();
            }
            var t = Math.Max(validDays, 1) / 365.0;
            var sigma = Math.Max(volatility, 0.01) / 100 * Math.Sqrt(t);
            var mu = Math.Log(targetPrice > 0 ? targetPrice : expirePoints[expirePoints.Count / 2].X) - sigma * sigma / 2;
            var legs = orders.Where(o => o.IsAnalysis).ToList();
            return expirePoints.Select(p =>
            {
                var z = (Math.Log(p.X) - mu) / sigma;
                var density = Math.Exp(-z * z / 2) / (p.X * sigma * Math.Sqrt(2 * Math.PI));
                var dy = isExpire ? p.Y : legs.Sum(o => NotExpired(o, p.X, t));
                return new ProfitPoint { X = p.X, Y = density, DY = dy };
            }).ToList();
        }

        /// <summary>一条腿在剩余 t 年时按组合波动率的盈亏</summary>
        private double NotExpired(CompositionOrderEntity order, double price, double t)
        {
            var tick = order.GetCheckableWrappedTick();
            var sign = order.Direct == ChooseBuySellType.OpenLongType || order.Direct == ChooseBuySellType.CloseShortType ? 1 : -1;
            if (order.IsTarget)
            {
                return sign * (price - tick.ExternWrappedTick.Last) * order.OrderNumber;
            }
            var isCall = tick.ExternWrappedTick.GetContractProperty().NativeCodeProperty.isCall;
            var value = tbnative.OptionHelper.Price(isCall, price, tick.Parent.PairTickID.Price, t, volatility / 100);
            return sign * (value - order.Price) * order.OrderNumber;
        }
    }
}
