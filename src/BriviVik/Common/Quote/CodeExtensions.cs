/*
 * Converts between a contract's "code.exchange" text and its NativeQuoteSource properties.
 */
using tbnative;

namespace BriviVik.Common.Quote
{
    public static class CodeExtensions
    {
        /// <summary>
        /// 代码.交易所，如 rb2505.SHFE
        /// </summary>
        public static string GetCodeExch(this NativeCodeID codeId)
        {
            return codeId.code + "." + codeId.exch;
        }

        /// <summary>
        /// 按“代码.交易所”或代码查合约属性
        /// </summary>
        public static bool TryGetCodeProperty(this string codeExch, out NativeCodeProperty property, out string error)
        {
            // Splits at the last dot, so "a.b.SHFE" looks up code "a.b" on "SHFE". With no dot, a
            // leading dot, or a failed split lookup, the whole string is tried as a plain code.
            var dot = codeExch.LastIndexOf('.');
            property = dot > 0 ? NativeQuoteSource.FindProperty(codeExch.Substring(0, dot), codeExch.Substring(dot + 1)) : null;
            property = property ?? NativeQuoteSource.FindProperty(codeExch);
            error = property == null ? "未找到合约 " + codeExch : null;
            return property != null;
        }
    }
}
