/*
 * Builds the settings panel for timed index refresh: an enable checkbox, a refresh period in
 * seconds and a list of sectors. All three start from the view model's current values. The period
 * box writes back to the view model on every change. The enabled flag and the checked sectors
 * reach the view model only when the dialog returns OK, through ConfirmWith. Any other dialog
 * result calls Cancel on the view model instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BriviVik.Common.Interface;
using BriviVik.Modules.Model.Quote;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using Microsoft.Practices.ServiceLocation;
using TBUtils.Common;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>
    /// 指标定时刷新设置：是否启用、刷新周期（秒）与要刷新的板块（有指标设置的板块）
    /// </summary>
    public class IndexRefreshSettingUC : UserControl
    {
        private readonly IndexRefreshSettingViewModel viewModel;
        private readonly CheckBox chkEnabled = new CheckBox { Text = "启用定时刷新", AutoSize = true, Location = new Point(8, 10) };
        private readonly NumericUpDown numPeriod = new NumericUpDown { Location = new Point(230, 8), Width = 90 };
        private readonly IndexRefreshQuotesTypesView quotesTypesView;

        public IndexRefreshSettingUC(IEnumerable<QuotesIndexSetting> indexSettings, IndexRefreshSettingViewModel viewModel)
        {
            this.viewModel = viewModel;
            // The view model keeps periods in milliseconds and the box shows seconds, so the
            // bounds are divided by 1000 here and values are multiplied by 1000 on the way back;
            // e.g. a stored 5000 shows as 5.
            numPeriod.Minimum = (decimal)(IndexRefreshSettingViewModel.MinPeriod / 1000);
            numPeriod.Maximum = (decimal)(IndexRefreshSettingViewModel.MaxPeriod / 1000);
            // The value is clamped into the box's range because a NumericUpDown throws when Value
            // is set outside Minimum..Maximum.
            numPeriod.Value = Math.Min(numPeriod.Maximum, Math.Max(numPeriod.Minimum, (decimal)(viewModel.Period / 1000)));
            chkEnabled.Checked = viewModel.Enabled;
            numPeriod.ValueChanged += (s, e) => viewModel.Period = (double)numPeriod.Value * 1000;
            quotesTypesView = new IndexRefreshQuotesTypesView(indexSettings) { Dock = DockStyle.Fill };
            quotesTypesView.CheckQuotesType(viewModel.EnabledSectors);
            var top = new Panel { Dock = DockStyle.Top, Height = 36 };
            top.Controls.Add(chkEnabled);
            top.Controls.Add(new Label { Text = "刷新周期(秒)", AutoSize = true, Location = new Point(140, 12) });
            top.Controls.Add(numPeriod);
            // The fill-docked list is added before the top-docked panel. WinForms docks the
            // later-added control first, so the panel takes the top strip and the list fills what
            // is left.
            Controls.Add(quotesTypesView);
            Controls.Add(top);
            Size = new Size(360, 520);
        }

        /// <summary>
        /// 确定时按所选设置确认视图模型，不合要求时提示原因；取消时视图模型记为未成功
        /// </summary>
        public void ShowDialog(string title)
        {
            var result = ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(this, new FormOptions(title) { NoResize = true, ShowInTaskbar = false });
            if (result != DialogResult.OK)
            {
                viewModel.Cancel();
                return;
            }
            // Reading Value commits the box's current value, and it is written to the view model
            // before the confirm call uses it.
            viewModel.Period = (double)numPeriod.Value * 1000;
            // When ConfirmWith rejects the choice, its error text is shown as a warning. The
            // dialog has already closed at this point.
            if (!viewModel.ConfirmWith(chkEnabled.Checked, quotesTypesView.CheckedQuotesTypes, out var error))
            {
                ClientMessage.ShowMessage(title, tbnative.ENotifyMsgType.NMTMessageBox, tbnative.ENotifyMsgLevel.NMLWarning, error);
            }
        }
    }
}
