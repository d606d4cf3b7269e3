using TBControls.Core;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 合约标记：每个合约 10 个标记位（1～10），存于终端的合约备注（CodeCommentManager）
    /// </summary>
    public static class CodeMarkHelper
    {
        /// <summary>
        /// 设置第 markValue 个标记的内容，空串为清除
        /// </summary>
        public static void SetCodeMarkContent(long codeId, int markValue, string content)
        {
            CodeCommentManager.SetMark(codeId, markValue, content);
        }

        /// <summary>
        /// 第 index 个标记的内容；index 为 0 时取第一个有内容的标记
        /// </summary>
        public static string GetCodeIDMark(long codeId, int index)
        {
            return index == 0 ? CodeCommentManager.GetCodeComment(codeId)?.Remark ?? string.Empty : CodeCommentManager.GetMark(codeId, index);
        }

        /// <summary>
        /// 名称后的星号：有标记时为 *
        /// </summary>
        public static string GetMarkStarStr(long codeId)
        {
            return string.IsNullOrEmpty(GetCodeIDMark(codeId, 0)) ? string.Empty : "*";
        }
    }
}
