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
        NMTDialog = 64,
    }

    public enum ENotifyMsgLevel
    {
        MsgLevel_Normal = 0,
        Medium = 1,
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
    public enum NativeCategory
    {
        UnKnown,
        NCG_UNDEFINED,
        Futures,
        OPTIONS,
        FutureOption,
        cat_option,
        Stock,
        index,
        cmdtiy,
        Spfc,
        Foreign,
        CustomIndices,
        CustomFutureIndices,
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

    [Flags]
    public enum NativeOptionExportType
    {
        None = 0,
        CodeInvisibleSec = 1,
    }
}

namespace tbnative
{
    public enum NativeOptionType
    {
        NATIVE_OPT_UNKNOWN,
        NATIVE_OPT_CALL,
        NATIVE_OPT_PUT,
        NativeOptionType_OP_CALL = NATIVE_OPT_CALL,
        NativeOptionType_OP_PUT = NATIVE_OPT_PUT,
        opTypeCall = NATIVE_OPT_CALL,
        opTypePut = NATIVE_OPT_PUT,
    }

    public enum NativeRuleVisualType
    {
        RuleFirst,
    }

    /// <summary>枚举的名称与描述</summary>
    public static class CNativeEnumConvert
    {
        public static string ConvertToName(NativeExchange exch) => exch.ToString();
    }
}
