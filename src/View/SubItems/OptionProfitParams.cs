/*
 * Provides a strip of three inputs for the option profit chart: remaining valid days, expected
 * volatility in percent, and whether to show profit before expiry. SetOptionProfitChartViewModel
 * ties each input to a view model property through two-way data binding. The PropertyChanged
 * handler re-reads every binding, so changes made on the view model in code also show in the
 * inputs. Calling the setter again with another view model, or with null, first drops the old
 * handler and all bindings.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BriviVik.Common;
using DalnoTia.Modules.Quote.ViewModel.Option;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>
    /// 盈亏图参数：预期有效天数、预期波动率与是否显示未到期盈亏，双向绑定到盈亏图ViewModel
    /// </summary>
    public class OptionProfitParams : UserControl
    {
        /// <summary>
        /// The maximum stays 0 until a view model is bound, which then sets it from the view
        /// model's day values.
        /// </summary>
        private readonly NumericUpDown numDays = new NumericUpDown { Width = 70, Maximum = 0 };
        private readonly NumericUpDown numVolatility = new NumericUpDown { Width = 80, DecimalPlaces = 2, Maximum = 500, Increment = 0.5m };
        private readonly CheckBox chkNoExpire = new CheckBox { Text = "未到期盈亏", AutoSize = true };
        private readonly Label lblDays = new Label { Text = "有效天数", AutoSize = true };
        private readonly Label lblVolatility = new Label { Text = "波动率%", AutoSize = true };
        private OptionProfitChartViewModel viewModel;

        public OptionProfitParams(OptionProfitChartViewModel viewModel)
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, Padding = new Padding(2) };
            panel.Controls.AddRange(new Control[] { lblDays, numDays, lblVolatility, numVolatility, chkNoExpire });
            Controls.Add(panel);
            Height = 32;
            SetOptionProfitChartViewModel(viewModel);
        }

        /// <summary>绑定到盈亏图ViewModel；null 时解除</summary>
        public void SetOptionProfitChartViewModel(OptionProfitChartViewModel viewModel)
        {
            if (this.viewModel != null)
            {
                this.viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
            numDays.DataBindings.Clear();
            numVolatility.DataBindings.Clear();
            chkNoExpire.DataBindings.Clear();
            this.viewModel = viewModel;
            if (viewModel == null)
            {
                return;
            }
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
            // The maximum is raised before binding so that the current CustomValidDays fits; e.g.
            // MaxValidDays 20 with CustomValidDays 30 gives a maximum of 30, and the bound value
            // stays within range.
            numDays.Maximum = Math.Max(viewModel.MaxValidDays, viewModel.CustomValidDays);
            // Formatting is on, and the view model is updated as soon as the input's value changes
            // rather than on validation.
            numDays.DataBindings.Add("Value", viewModel, nameof(OptionProfitChartViewModel.CustomValidDays), true, DataSourceUpdateMode.OnPropertyChanged);
            numVolatility.DataBindings.Add("Value", viewModel, nameof(OptionProfitChartViewModel.CustomVolatility), true, DataSourceUpdateMode.OnPropertyChanged);
            chkNoExpire.DataBindings.Add("Checked", viewModel, nameof(OptionProfitChartViewModel.IsNoExpire), true, DataSourceUpdateMode.OnPropertyChanged);
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(OptionProfitChartViewModel.MaxValidDays))
            {
                // Here only MaxValidDays, floored at 0, sets the bound; CustomValidDays is not
                // taken into account as it is during setup.
                numDays.Maximum = Math.Max(viewModel.MaxValidDays, 0);
            }
            // Every binding is re-read on any property change, not only the one named, which keeps
            // all three inputs in step with the view model.
            foreach (var control in new Control[] { numDays, numVolatility, chkNoExpire })
            {
                foreach (Binding binding in control.DataBindings)
                {
                    binding.ReadValue();
                }
            }
        }

        public void SetTheme(ThemeType themeType)
        {
            // The Light and White themes get a white background with black text; every other theme
            // gets the reverse.
            var light = themeType == ThemeType.Light || themeType == ThemeType.White;
            BackColor = light ? Color.White : Color.Black;
            ForeColor = light ? Color.Black : Color.White;
        }
    }
}
