/*
 * A selection panel where the user focuses one category and multi-selects exchanges and classify
 * entries, each choice being pushed into the view model. Changes cascade downstream: a category
 * change re-sends the exchange selection, which in turn re-sends the classify selection, so the
 * view model gets every later choice again in that order. Grid setup and bindings happen on the
 * first Load. The OK and Cancel buttons only set the host form's DialogResult.
 */
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using System;
using System.Linq;
using System.Windows.Forms;
using DalnoTia.Modules.Quote.ViewModel.Future;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;


namespace DalnoTia.Modules.Quote.View.Future
{
    public partial class AddKChartRelationUC : UserControl
    {
        /// <summary>
        /// Created at construction, so ExchangeItems and ClassifyItems exist before Load binds the
        /// grids to them.
        /// </summary>
        public AddKChartRelationViewModel ViewModel { get; private set; } = new AddKChartRelationViewModel();

        public AddKChartRelationUC()
        {
            InitializeComponent();
            ControlAppearance.ControlAutoSize(this);

            this.Load += AddKChartRelationUC_Load;
        }

        private void AddKChartRelationUC_Load(object sender, EventArgs e)
        {
            // Unsubscribing first makes the grid setup, data binding and event hookup run once
            // even if Load is raised again.
            this.Load -= AddKChartRelationUC_Load;

            DevWfHelper.InitGridControl(gcCategorys);
            gvCategorys.BorderStyle = BorderStyles.NoBorder;
            gvCategorys.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
            // Overrides the designer's MultiSelect setting, so only one category can be chosen,
            // and that choice is read from the focused row rather than a selection.
            gvCategorys.OptionsSelection.MultiSelect = false;
            gvCategorys.OptionsView.ShowFooter = false;
            gvCategorys.OptionsView.ColumnAutoWidth = true;
            gcCategorys.DataSource = BindCategoryItem.GetBindItems();
            gvCategorys.FocusedRowChanged += GvCategorys_FocusedRowChanged;

            DevWfHelper.InitGridControl(gcExchanges);
            gvExchanges.BorderStyle = BorderStyles.NoBorder;
            gvExchanges.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
            gvExchanges.OptionsSelection.MultiSelect = true;
            gvExchanges.OptionsView.ShowFooter = false;
            gvExchanges.OptionsView.ColumnAutoWidth = true;
            gcExchanges.DataSource = ViewModel.ExchangeItems;
            gvExchanges.SelectionChanged += GvExchanges_SelectionChanged;

            DevWfHelper.InitGridControl(gcClassify);
            gvClassify.BorderStyle = BorderStyles.NoBorder;
            gvClassify.OptionsSelection.MultiSelectMode = GridMultiSelectMode.RowSelect;
            gvClassify.OptionsSelection.MultiSelect = true;
            gvClassify.OptionsView.ShowFooter = false;
            gvClassify.OptionsView.ColumnAutoWidth = true;
            gcClassify.DataSource = ViewModel.ClassifyItems;
            gvClassify.SelectionChanged += GvClassify_SelectionChanged;

            // Runs the cascade once after binding, so the view model holds the initial category,
            // exchange and classify choices before the user changes anything.
            onCategoryChanged();

            btOK.Click += BtOK_Click;
            btCancel.Click += BtCancel_Click;
        }

        private void GvCategorys_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            onCategoryChanged();
        }

        private void onCategoryChanged()
        {
            var row = gvCategorys.GetFocusedRow() as BindCategoryItem;
            // When no row is focused, for example with an empty list, NCG_UNDEFINED is sent
            // instead of a category.
            ViewModel.SetRetCategory(row == null ? tbnative.NativeCategory.NCG_UNDEFINED : row.Category);

            onExchangeSelectionChanged();
        }

        private void GvExchanges_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            onExchangeSelectionChanged();
        }

        private void onExchangeSelectionChanged()
        {
            // GetSelectedRows yields row handles, and each handle is mapped back to its bound
            // item.
            var rows = gvExchanges.GetSelectedRows().Select(c => gvExchanges.GetRow(c) as BindExchangeItem).ToList();
            ViewModel.SetRetExchanges(rows.Select(c => c.Exchange).ToList());

            onClassifySelectionChanged();
        }

        private void GvClassify_SelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
        {
            onClassifySelectionChanged();
        }

        private void onClassifySelectionChanged()
        {
            var rows = gvClassify.GetSelectedRows().Select(c => gvClassify.GetRow(c) as BindClassifyItem).ToList();
            // The bound items are passed as they are, unlike the exchanges, which are reduced to
            // their Exchange values.
            ViewModel.SetRetClassifyItems(rows);
        }

        private void BtCancel_Click(object sender, EventArgs e)
        {
            // Setting DialogResult on the owning form closes it when it was shown with ShowDialog.
            FindForm().DialogResult = DialogResult.Cancel;
        }

        private void BtOK_Click(object sender, EventArgs e)
        {
            FindForm().DialogResult = DialogResult.OK;
        }
    }
}
