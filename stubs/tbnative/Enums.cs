// Stand-in for the native market-data client's (tbnative) enums used by the module.
using System;

namespace tbnative
{
    [Flags]
    public enum ENotifyMsgType
    {
        MsgType_ERROR = 1,
        ErrorMsg = 1,
        NMT_DefaultShow = 2,
        NMT_DefaultBtnStyle = 4,
        NMT_NeedNotShowBtn = 8,
        CommonDialog = 16,
        NMTMessageBox = 32,
        MsgBox = NMTMessageBox,
        OpenWin = NMT_DefaultShow,
        NMTDialog = 64,
    }

    public enum ENotifyMsgLevel
    {
        MsgLevel_Normal = 0,
        Medium = 1,
        NML_Info = 0,
        NMLWarning = 1,
        Info = NML_Info,
        Warning = NMLWarning,
        Serious = 2,
        NMLFatal = 3,
    }

    public enum NativePlotType
    {
        NativePlotType_Number,
        NativePlotType_String,
        /// <summary>指标线：按数值读取</summary>
        INDEX_LINE = NativePlotType_Number,
    }

    /// <summary>公式执行的加载阶段</summary>
    public enum NativeLoadStatus
    {
        LS_Load,
        LS_Calc,
        LS_Finish,
    }
}

namespace tbnative
{
    public enum NativeCategory
    {
        UnKnown,
        NCG_UNDEFINED,
        Futures,
        OPTIONS,
        FutureOption,
        Stock,
        index,
        Spfc,
        Foreign,
        CustomIndices,
        CustomFutureIndices,
        /// <summary>期权：与行情源给期权的 OPTIONS 同值</summary>
        cat_option = OPTIONS,
        /// <summary>国内商品期货：与行情源给国内期货的 Futures 同值</summary>
        cmdtiy = Futures,
    }

    public enum NativeExchange
    {
        UnKnown,
        SHFE,
        DCE,
        CZCE,
        CFFEX,
        INE,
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

    [Flags]
    public enum NativeOptionExportType
    {
        None = 0,
        CodeInvisibleSec = 1,
    }
}

namespace tbnative
{
    public enum NativeRuleVisualType
    {
        RuleFirst,
        NB_AND_PB,
    }
}
