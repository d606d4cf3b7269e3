// Stand-in for the native market-data client's (tbnative) enums used by the module.
using System;

namespace tbnative
{
    [Flags]
    public enum ENotifyMsgType
    {
        MsgType_ERROR = 1,
        NMT_DefaultShow = 2,
        NMT_DefaultBtnStyle = 4,
        NMT_NeedNotShowBtn = 8,
        CommonDialog = 16,
        NMTMessageBox = 32,
    }

    public enum ENotifyMsgLevel
    {
        MsgLevel_Normal = 0,
        NML_Info = 0,
        NMLWarning = 1,
        Serious = 2,
        NMLFatal = 3,
    }

    public enum NativePlotType
    {
        INDEX_LINE,
    }
}

namespace tbnative
{
    /// <summary>合约分类（同一分类的别名取同值）</summary>
    public enum NativeCategory
    {
        UnKnown = 0,
        NCG_UNDEFINED = 0,
        Futures = 1,
        cmdtiy = 1,
        cat_option = 2,
        OPTIONS = 2,
        FutureOption = 2,
        Stock = 3,
        index = 4,
        CustomIndices = 5,
        CustomFutureIndices = 6,
        Foreign = 7,
        Spfc = 8,
    }

    public enum NativeExchange
    {
        UnKnown,
        SHFE,
        DCE,
        CZCE,
        CFFEX,
        INE,
        GFEX,
        SSE,
        SZSE,
        otTBIndex,
        otTBBlockIndex,
    }

    public enum NativePrivilegeType
    {
        QryQuotations,
        E_AccessRight_BaoBiao,
    }

    /// <summary>快照下载进度（0～1）</summary>
    public class NativeSnapshotProgress
    {
        public double progress;
    }

    /// <summary>历史日期段（yyyyMMdd）</summary>
    public struct NativeDatePeriod
    {
        public int begin;
        public int end;
    }
}
