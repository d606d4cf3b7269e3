/*
 * Shows a fixed dialog for choosing how quotes are fed: real time, a single past date, or a date
 * range. The pickers start from the setting's dates, or from defaults when those are unset, and
 * the radio selection follows the setting's subscribe type. OK runs Confirm, which checks the
 * range, writes the mode and all three dates back into the same setting object, and closes with
 * OK. Cancel leaves the setting untouched.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BriviVik.Modules.Entities.Settings;
using tbnative;
using TBUtils.Common;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>
    /// 历史时段设置：实时行情、历史切片（一个日期）或阶段统计（起止日期），确定时写回时段设置
    /// </summary>
    public class SetHistoryPeriodUC : Form
    {
        private readonly QuoteDatePeriodSetting setting;
        private readonly RadioButton rbRealtime = new RadioButton { Text = "实时行情", AutoSize = true, Location = new Point(16, 14) };
        private readonly RadioButton rbDate = new RadioButton { Text = "历史切片", AutoSize = true, Location = new Point(16, 46) };
        private readonly RadioButton rbPeriod = new RadioButton { Text = "阶段统计", AutoSize = true, Location = new Point(16, 78) };
        private readonly DateTimePicker dtSection = new DateTimePicker { Format = DateTimePickerFormat.Short, Location = new Point(110, 44), Width = 120 };
        private readonly DateTimePicker dtBegin = new DateTimePicker { Format = DateTimePickerFormat.Short, Location = new Point(110, 76), Width = 120 };
        private readonly DateTimePicker dtEnd = new DateTimePicker { Format = DateTimePickerFormat.Short, Location = new Point(240, 76), Width = 120 };

        public SetHistoryPeriodUC(string title, QuoteDatePeriodSetting setting)
        {
            this.setting = setting;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(380, 150);
            var today = DateTime.Today;
            // A date at or below the picker's minimum counts as unset. In that case the slice
            // defaults to yesterday and the range to the seven days ending today. This also keeps
            // out values the picker would reject.
            dtSection.Value = setting.SectionDate > DateTimePicker.MinimumDateTime ? setting.SectionDate : today.AddDays(-1);
            dtBegin.Value = setting.BeginDate > DateTimePicker.MinimumDateTime ? setting.BeginDate : today.AddDays(-7);
            dtEnd.Value = setting.EndDate > DateTimePicker.MinimumDateTime ? setting.EndDate : today;
            rbDate.Checked = setting.QuoteSubscribeType == EQuoteSubscribeType.Date;
            rbPeriod.Checked = setting.QuoteSubscribeType == EQuoteSubscribeType.Period;
            // Any other subscribe type, including Realtime, selects real time.
            rbRealtime.Checked = !rbDate.Checked && !rbPeriod.Checked;
            var ok = new Button { Text = "确定", Location = new Point(200, 114) };
            // Cancel closes through its own DialogResult. OK has none, so the form closes only
            // when Confirm sets the form's result.
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel, Location = new Point(290, 114) };
            ok.Click += (s, e) => Confirm();
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.AddRange(new Control[] { rbRealtime, rbDate, rbPeriod, dtSection, dtBegin, dtEnd, ok, cancel });
        }

        /// <summary>按所选方式写回时段设置；起始日晚于结束日时提示，不关闭</summary>
        private void Confirm()
        {
            // Only the range mode is checked, and equal begin and end dates are accepted.
            if (rbPeriod.Checked && dtBegin.Value.Date > dtEnd.Value.Date)
            {
                ClientMessage.ShowMessage(Text, ENotifyMsgType.MsgBox, ENotifyMsgLevel.Warning, "起始日期不能晚于结束日期");
                return;
            }
            setting.QuoteSubscribeType = rbPeriod.Checked ? EQuoteSubscribeType.Period : rbDate.Checked ? EQuoteSubscribeType.Date : EQuoteSubscribeType.Realtime;
            // All three dates are stored whichever mode is chosen, each as a date without time.
            setting.SectionDate = dtSection.Value.Date;
            setting.BeginDate = dtBegin.Value.Date;
            setting.EndDate = dtEnd.Value.Date;
            // Setting DialogResult on a modally shown form closes it.
            DialogResult = DialogResult.OK;
        }
    }
}
