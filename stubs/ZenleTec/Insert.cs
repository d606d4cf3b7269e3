// Stand-in for ZenleTec's insert-goods (keyboard search) search types and result arguments.
using System;
using System.Collections.Generic;
using BriviVik.Modules.Common;

namespace ZenleTec.Modules.Entities.Insert
{
    [Flags]
    public enum ESearchType
    {
        Futures = 1,
        Option = 2,
        Goods_Futures = 4,
        Goods_Index = 8,
        Goods_Bussiness = 16,
        Goods_Account = 32,
    }
}

namespace ZenleTec.Modules.Interfaces.Insert
{
    public class InsertedEventArgs : EventArgs
    {
        public List<GoodsItem> InsertGoodsItems { get; set; }
    }
}
