// Stand-in for the terminal's TBPlus services: the goods key and the goods-setting service (default settings per contract).
using System.ComponentModel.Composition;
using tbnative;
using TBPlus.Modules.Entities.TradeUnit;
using TBPlus.Services.Model.GoodsProperty;

namespace TBPlus.Services.Model.GoodsProperty
{
    /// <summary>合约键：类别、交易所与代码</summary>
    public class GoodsKey
    {
        public GoodsKey()
        {
        }

        public GoodsKey(NativeCodeID codeId)
        {
            Category = codeId.category;
            Exchange = codeId.exch;
            Goods = codeId.code;
        }

        public NativeCategory Category { get; set; }

        public NativeExchange Exchange { get; set; }

        public string Goods { get; set; }

        /// <summary>行情源中的合约编号；没有此合约时为空编号</summary>
        public NativeCodeID ConvertToCodeID() => NativeQuoteSource.FindProperty(Goods ?? string.Empty, Exchange.ToString())?.codeId ?? default(NativeCodeID);

        public NativeCodeID nCodeID => ConvertToCodeID();
    }
}

namespace TBPlus.Modules.Interfaces.TradeUnit
{
    public interface IGoodsSettingService
    {
        GoodsSettingModel GetGoodsSettingModelFromDefault(GoodsKey key, bool cache = true);
    }

    /// <summary>合约设置：每次按缺省设置新建，名称取自行情源</summary>
    [Export(typeof(IGoodsSettingService))]
    public class GoodsSettingService : IGoodsSettingService
    {
        public GoodsSettingModel GetGoodsSettingModelFromDefault(GoodsKey key, bool cache = true)
        {
            return new GoodsSettingModel(key) { GoodsName = NativeQuoteSource.FindProperty(key.Goods ?? string.Empty, key.Exchange.ToString())?.symbolName };
        }
    }
}
