/*
 * Shows exchange position rankings from a view model taken from the service locator. The grid is
 * bound to ListExchangePosition, the chart button runs ShowSummaryChartCommand, and the date
 * picker is bound to QueryDate once the control loads.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using Microsoft.Practices.ServiceLocation;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>
    /// 交易所持仓排名：查询日期、会员排名表与统计图表按钮，绑定到持仓排名视图模型
    /// </summary>
    public class ExchangPositionOrder : UserControl
    {
        private readonly DateTimePicker dtQuery = new DateTimePicker { Format = DateTimePickerFormat.Short, Location = new Point(70, 8), Width = 120 };
        private readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };

        public ExchangPositionOrder()
        {
            ControlModel = ServiceLocator.Current.GetInstance<ExchangPositionOrderViewModel>();
            Text = "交易所持仓排名";
            Size = new Size(640, 420);
            var chart = new Button { Text = "统计图表", Location = new Point(210, 6) };
            chart.Click += (s, e) => ControlModel.ShowSummaryChartCommand.Execute();
            var top = new Panel { Dock = DockStyle.Top, Height = 36 };
            top.Controls.AddRange(new Control[] { new Label { Text = "日期", AutoSize = true, Location = new Point(8, 12) }, dtQuery, chart });
            // The top panel is added after the grid, so it docks first and the grid fills the
            // space below it.
            Controls.Add(grid);
            Controls.Add(top);
            grid.DataSource = ControlModel.ListExchangePosition;
            grid.DataBindingComplete += (s, e) =>
            {
                string[] headers = { "名次", "会员", "成交量", "多头持仓", "空头持仓", "净持仓" };
                // Columns are generated from property names, so headers are replaced by position
                // after every binding. The loop stops at the shorter of the two counts, so extra
                // columns keep their generated headers.
                for (var i = 0; i < grid.Columns.Count && i < headers.Length; i++)
                {
                    grid.Columns[i].HeaderText = headers[i];
                }
            };
        }

        /// <summary>日期在视图模型初始化（Init）之后才绑定</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // OnPropertyChanged writes each picker change to QueryDate immediately rather than on
            // validation.
            dtQuery.DataBindings.Add(nameof(DateTimePicker.Value), ControlModel, nameof(ExchangPositionOrderViewModel.QueryDate), true, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>持仓排名视图模型</summary>
        public ExchangPositionOrderViewModel ControlModel { get; }
    }
}
