using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using Microsoft.Practices.ServiceLocation;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>
    /// 指标定时刷新设置：是否开启、间隔（毫秒）与刷新的板块（有指标设置的板块）
    /// </summary>
    public class IndexRefreshSettingUC : UserControl
    {
        private readonly IndexRefreshSettingViewModel viewModel;
        private readonly CheckBox checkEnabled = new CheckBox { Text = "开启定时刷新", Dock = DockStyle.Top, Name = "checkEnabled" };
        private readonly NumericUpDown period = new NumericUpDown { Dock = DockStyle.Top, Minimum = 0, Maximum = (decimal)IndexRefreshSettingViewModel.MaxPeriod, Increment = 1000, Name = "period" };
        private readonly CheckedListBox sectors = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true, Name = "sectors" };

        public IndexRefreshSettingUC(List<QuotesIndexSetting> settings, IndexRefreshSettingViewModel viewModel)
        {
            this.viewModel = viewModel;
            Size = new Size(360, 320);
            checkEnabled.Checked = viewModel.Enabled;
            period.Value = (decimal)viewModel.Period;
            foreach (var type in settings.Select(x => x.QuotesType).Where(x => x != null))
            {
                sectors.Items.Add(type, viewModel.EnabledSectors.Contains(type));
            }
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "取消", Name = "btnCancel" };
            var ok = new Button { Text = "确定", Name = "btnOK" };
            ok.Click += (s, e) => Confirm();
            cancel.Click += (s, e) =>
            {
                viewModel.Cancel();
                ParentForm.DialogResult = DialogResult.Cancel;
            };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(sectors);
            Controls.Add(period);
            Controls.Add(checkEnabled);
            Controls.Add(buttons);
        }

        private void Confirm()
        {
            viewModel.Period = (double)period.Value;
            if (viewModel.ConfirmWith(checkEnabled.Checked, sectors.CheckedItems.Cast<QuotesType>().ToList(), out var error))
            {
                ParentForm.DialogResult = DialogResult.OK;
            }
            else
            {
                MessageBox.Show(error, Text);
            }
        }

        /// <summary>以对话框打开</summary>
        public DialogResult ShowDialog(string title) => ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(this, new FormOptions(title) { FormSize = Size });
    }
}
