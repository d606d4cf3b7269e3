/*
 * Keeps ten marks per code in the terminal's code comment store. Key handling turns Ctrl or Alt
 * plus a digit into setting or clearing one mark on each given code. The readers return one mark's
 * text, or the star shown after a name when the index-0 lookup has text.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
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
            // Index 0 reads the comment's Remark, and a code with no comment gives an empty string
            // rather than null.
            return index == 0 ? CodeCommentManager.GetCodeComment(codeId)?.Remark ?? string.Empty : CodeCommentManager.GetMark(codeId, index);
        }

        /// <summary>
        /// Ctrl+数字（含小键盘）给合约设第 n 个标记，Alt+数字清除（0 为第 10 个）；处理了按键时为 true
        /// </summary>
        public static bool SetMarkOnKeyDown(IEnumerable<long> codeIds, KeyEventArgs e)
        {
            var isDigit = (e.KeyCode >= Keys.D0 && e.KeyCode <= Keys.D9) || (e.KeyCode >= Keys.NumPad0 && e.KeyCode <= Keys.NumPad9);
            // Modifiers must equal Ctrl or Alt exactly, so Ctrl+Shift or Ctrl+Alt with a digit is
            // not handled.
            if (!isDigit || (e.Modifiers != Keys.Control && e.Modifiers != Keys.Alt))
            {
                return false;
            }
            // Distance to the nearer digit base: D3 is 3 from D0 and far from NumPad0, NumPad3 the
            // reverse, so both give 3.
            int markValue = Math.Min(Math.Abs(e.KeyCode - Keys.D0), Math.Abs(e.KeyCode - Keys.NumPad0));
            foreach (var codeId in codeIds)
            {
                // Ctrl writes "*", Alt writes an empty string, which clears the mark.
                SetCodeMarkContent(codeId, markValue == 0 ? 10 : markValue, e.Modifiers == Keys.Alt ? "" : "*");
            }
            return true;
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
