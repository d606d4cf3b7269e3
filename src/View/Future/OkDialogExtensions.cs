/*
 * Makes a manager view save when its dialog closes with OK. The view hooks its form's FormClosing
 * once the handle exists and the form can be found.
 */
using System;
using System.Windows.Forms;
using TBUtils.Common;

namespace DalnoTia.Modules.Quote.View.Future
{
    /// <summary>
    /// 管理器对话框按“确定”关闭时保存
    /// </summary>
    public static class OkDialogExtensions
    {
        /// <summary>
        /// 所在窗口以 DialogResult.OK 关闭时执行 save；save 抛出 ApplicationException 时提示原因并留在对话框
        /// </summary>
        public static void SaveWhenOk(this Control view, string title, Action save)
        {
            // Remembers the form already hooked, because HandleCreated can fire again and must not
            // add a second closing handler.
            Form hooked = null;
            view.HandleCreated += (s, e) =>
            {
                var form = view.FindForm();
                // Without a form yet there is nothing to hook, so it waits for a later handle
                // creation.
                if (form == null || form == hooked)
                {
                    return;
                }
                hooked = form;
                form.FormClosing += (fs, fe) =>
                {
                    if (form.DialogResult != DialogResult.OK)
                    {
                        return;
                    }
                    try
                    {
                        save();
                    }
                    catch (ApplicationException ex)
                    {
                        // Cancelling keeps the dialog open, and resetting DialogResult stops the
                        // failed attempt from counting as OK. Exceptions of other types propagate.
                        fe.Cancel = true;
                        form.DialogResult = DialogResult.None;
                        ClientMessage.ShowMessage(title, tbnative.ENotifyMsgType.CommonDialog, tbnative.ENotifyMsgLevel.NMLWarning, ex.Message);
                    }
                };
            };
        }
    }
}
