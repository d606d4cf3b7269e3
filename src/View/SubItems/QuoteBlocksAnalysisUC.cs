/*
 * Shows, for a given list of security code IDs, a grid of the sector types each security belongs
 * to, next to a checkable tree of sector types. On first load it wires the grid events and runs
 * the view model's data setup on a worker thread. It then builds the tree, pre-checks some nodes,
 * and either runs a filtered analysis or binds the full table. The filter button uses the same
 * FilterQuotesTypes path: clear the grid, run the view model's filter off the UI thread, then
 * rebind. Key presses, double clicks and a context menu pass the selected rows' code IDs to the
 * view model, whose progress callback is routed back to the UI thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using BriviVik.Common;
using BriviVik.Common.CustomQuote;
using BriviVik.Common.Quote;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Common;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.ViewModel.SubItems;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    /// <summary>
    /// 软板块分析
    /// </summary>
    public class QuoteBlocksAnalysisUC : UserControl
    {
        /// <summary>
        /// 视图模型
        /// </summary>
        public QuoteBlocksAnalysisViewModel ViewModel { get; private set; }

        /// <summary>
        /// Set at the end of InitData. It stops OnLoad from repeating setup when the control loads
        /// again, and keeps the filter button inert until the tree and grid exist.
        /// </summary>
        private bool isLoaded;

        /// <summary>
        /// Blocks re-entry into TreeView_AfterCheck, because TreeNodeHelper.CheckTreeNode may
        /// change other nodes' check state and raise AfterCheck again.
        /// </summary>
        private bool isUpdating;

        /// <summary>
        /// Created on the first right click. Once it is non-null, the fixed menu items already
        /// exist, so later clicks only reload its submenu.
        /// </summary>
        private ToolStripMenuItem miAddToCustomQuote;

        private IContainer components;
        private Panel panel1;
        private GridControl grid;
        private GridView gridView;
        private Splitter splitter1;
        private TreeView treeView;
        private Panel panelR;
        private DevExpress.XtraEditors.ProgressBarControl progressBar;
        private Panel panelLB;
        private Button btnFilter;
        private ContextMenuStrip contextMenu;

        #region 描构

        public QuoteBlocksAnalysisUC(List<tbnative.NativeCodeID> codeIDs)
        {
            InitializeComponent();
            Text = "板块分析 (双击查看所属板块)";
            ControlAppearance.ControlAutoSize(this, false, false, true, true);
            ViewModel = new QuoteBlocksAnalysisViewModel(codeIDs);
            // The view model calls this from worker threads, so ShowProgressBar marshals each call
            // itself.
            ViewModel.ShowProgressAction = ShowProgressBar;
        }

        #endregion

        #region 初始化

        protected override async void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (isLoaded)
                return;
            Init();
            // ViewModel.InitData(true) runs on a thread-pool thread. The control's InitData must
            // wait for it because it reads AllQuotesTypeList and AllIsStock.
            await Task.Run(() => ViewModel.InitData(true));
            InitData();
        }

        /// <summary> 初始化控件等 </summary>
        private void Init()
        {
            DevWfHelper.InitGridControl(grid, false);
            // 设置边框
            gridView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            // 显示状态栏
            gridView.OptionsView.ShowIndicator = true;
            gridView.OptionsView.ShowFooter = true;
            // 注册事件
            gridView.RowCountChanged += GridView_RowCountChanged;
            gridView.CustomDrawRowIndicator += GridView_CustomDrawRowIndicator;
            gridView.CustomSummaryCalculate += GridView_CustomSummaryCalculate;
            gridView.RowCellClick += GridView_RowCellClick;
            gridView.CustomColumnDisplayText += GridView_CustomColumnDisplayText;
            gridView.CustomDrawCell += GridView_CustomDrawCell;
            gridView.MouseUp += GridView_MouseUp;
            gridView.KeyDown += GridView_KeyDown;
        }

        /// <summary> 初始化数据 </summary>
        private void InitData()
        {
            // 绑定树形控件数据
            void InitTreeData()
            {
                // Each node's Tag holds a QuotesType, which CheckNodes and GetCheckedQuotesTypes
                // read back.
                var rootNode = QuotesTypeHelper.CreateQuotesTypeTree(true, ViewModel.AllQuotesTypeList);
                treeView.BeginUpdate();
                treeView.Nodes.Add(rootNode);
                // AfterCheck is subscribed before CheckNodes runs, so the programmatic checks
                // below also go through TreeNodeHelper.CheckTreeNode.
                treeView.AfterCheck += TreeView_AfterCheck;
                CheckNodes(rootNode);
                rootNode.Expand();
                treeView.EndUpdate();
            }

            // 勾选一些节点
            void CheckNodes(TreeNode rootNode)
            {
                // When every code is a stock, only three fixed children of the stock category node
                // are checked, matched by NativeSecDataID. Otherwise the root itself is checked.
                if (ViewModel.AllIsStock)
                {
                    foreach (TreeNode nodeChild in rootNode.Nodes)
                    {
                        if (nodeChild.Tag is QuotesType nodeQType && nodeQType.NativeSecDataID == QuotesTypeHelper.StockSecDataID)
                        {
                            foreach (TreeNode nodeChild2 in nodeChild.Nodes)
                            {
                                if (nodeChild2.Tag is QuotesType nodeQType2)
                                {
                                    if (nodeQType2.NativeSecDataID == "F101007" || nodeQType2.NativeSecDataID == "F101008" || nodeQType2.NativeSecDataID == "F101011")
                                        nodeChild2.Checked = true;
                                }
                            }
                        }
                    }
                }
                else
                {
                    rootNode.Checked = true;
                }
            }

            InitTreeData();
            // Stock-only lists start with an analysis limited to the checked nodes, without
            // reanalysis. Other lists bind the table InitData produced.
            if (ViewModel.AllIsStock)
                FilterQuotesTypes(false);
            else
                BindGridView();
            isLoaded = true;
        }

        #endregion

        #region 事件处理

        private void GridView_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                ShowPopMenu(e.Location);
        }

        private void GridView_KeyDown(object sender, KeyEventArgs e)
        {
            // SetMarkOnKeyDown receives the IDs of all selected rows. If it consumes the key, the
            // grid is refreshed so the mark suffix updates.
            if (CodeMarkHelper.SetMarkOnKeyDown(GetSelectedCodeIDs().Select(x => x.id), e))
            {
                RefreshData();
                e.Handled = true;
            }
            else if (e.Modifiers == Keys.Alt && e.KeyCode == Keys.M)
            {
                ShowQuotesMarks();
                e.Handled = true;
            }
            else if (e.Modifiers == Keys.None && e.KeyCode == Keys.Enter)
            {
                // Plain Enter opens the related sectors for the focused row.
                ShowRelatedQuotesType();
                e.Handled = true;
            }
        }

        private void GridView_RowCountChanged(object sender, EventArgs e)
        {
            // Indicator width grows with the digit count of the row count. For example, 5 rows
            // gives 1 digit and 30 px; 1234 rows gives 4 digits and 60 px. The cap of 100 px is
            // reached from 8 digits on.
            int len = gridView.RowCount.ToString().Length;
            gridView.IndicatorWidth = Math.Min(100, 20 + len * 10);
        }

        private void GridView_CustomDrawRowIndicator(object sender, RowIndicatorCustomDrawEventArgs e)
        {
            if (e.Info.IsRowIndicator && e.RowHandle >= 0)
            {
                // Row handles are zero-based, so the indicator shows row numbers starting at 1.
                // Negative handles keep their default text.
                e.Info.DisplayText = (e.RowHandle + 1).ToString();
            }
        }

        private void GridView_CustomSummaryCalculate(object sender,
                                                   CustomSummaryEventArgs e)
        {
            // Only the finalize step of footer totals is handled. Values come precomputed from
            // SummaryTable, so the start and calculate steps need no work.
            if (!e.IsTotalSummary || e.SummaryProcess != CustomSummaryProcess.Finalize)
                return;
            DataTable summaryTable = ViewModel?.SummaryTable;
            if (summaryTable == null)
                return;
            // The number of rows in the bound table is the denominator for every column's share.
            int total = ViewModel.CodeIDQuotesTypesTable.Rows.Count;
            string fname = ((GridSummaryItem)e.Item).FieldName;
            if (summaryTable.Rows.Count > 0 && summaryTable.Columns.Contains(fname))
            {
                // The code column's footer shows the row count rather than a value.
                if (fname == ViewModel.FIELD_NAME_CODE)
                {
                    e.TotalValue = $"汇总({total})";
                    return;
                }

                double v = Convert.ToDouble(summaryTable.Rows[0][fname]);
                double r = v / total;
                // Shows the value from SummaryTable's first row and its share of all rows. Shares
                // under 1% use "P" with two decimals; the rest use "P0". For example, v=3 and
                // total=400 gives r=0.0075, shown about as "3 (0.75%)"; v=120 gives "120 (30%)".
                // Spacing follows the current culture.
                e.TotalValue = $"{v} ({r.ToString(r < 0.01 ? "P" : "P0")})";
            }
        }


        private void GridView_CustomColumnDisplayText(object sender,
                                                    CustomColumnDisplayTextEventArgs e)
        {
            if (e.Column.FieldName == ViewModel?.FIELD_NAME_NAME)
            {
                // The list index is turned into a row handle so the code ID can be read. The name
                // then gets that code's mark star string appended.
                var codeID = GetCodeID(gridView.GetRowHandle(e.ListSourceRowIndex));
                if (codeID.HasValue)
                    e.DisplayText = $"{ e.Value}{CodeMarkHelper.GetMarkStarStr(codeID.Value.id)}";
            }
        }

        private void GridView_RowCellClick(object sender, RowCellClickEventArgs e)
        {
            // Only double left clicks that hit a column open related sectors, and they use the
            // clicked row.
            if (e.Button == MouseButtons.Left &&
                e.Clicks >= 2 &&
                e.Column != null)
            {
                ShowRelatedQuotesType(e.RowHandle);
            }
        }

        private void GridView_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
            // Boolean columns are drawn entirely here. True shows a 16×16 image centred in the
            // cell; false leaves the cell empty. For example, an 80×20 cell at (100,40) draws at
            // (132,42).
            if (e.Column.ColumnType == typeof(bool))
            {
                if (e.CellValue is bool v && v)
                {
                    int x = e.Bounds.X + (e.Bounds.Width - 16) / 2;
                    int y = e.Bounds.Y + (e.Bounds.Height - 16) / 2;
                    Point p = new Point(x, y);
                    e.Graphics.DrawImage(Resources.right_b_16, p);
                }
                e.Handled = true;
            }
        }

        private void TreeView_AfterCheck(object sender, TreeViewEventArgs e)
        {
            if (isUpdating)
                return;
            isUpdating = true;
            TreeNodeHelper.CheckTreeNode(e.Node);
            isUpdating = false;
        }

        /// <summary> 获取选中的板块类型 </summary>
        private List<QuotesType> GetCheckedQuotesTypes()
        {
            var list = new List<QuotesType>();
            // Collects the Tags of checked nodes under the root and keeps only QuotesType values.
            var nodeDataList = TreeNodeHelper.GetCheckNodesData(treeView.Nodes[0], false);
            foreach (var item in nodeDataList)
            {
                if (item is QuotesType qType)
                    list.Add(qType);
            }
            return list;
        }

        /// <summary> 显示进度 </summary>
        private void ShowProgressBar(int progress)
        {
            // BeginInvoke needs a window handle, so calls made before the handle exists or after
            // disposal are dropped. Calls from worker threads are re-posted to the UI thread.
            if (IsDisposed || Disposing || !IsHandleCreated) return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ShowProgressBar(progress)));
                return;
            }
            progressBar.EditValue = progress;
            // The bar is visible only while progress is strictly between 0 and 100. BindGridView's
            // final ShowProgressBar(100) therefore hides it.
            progressBar.Visible = 0 < progress && 100 > progress;
        }

        #endregion

        #region 控件事件

        /// <summary> 过滤板块 </summary>
        private void ButtonFilter_Click(object sender, EventArgs e)
        {
            if (!isLoaded)
                return;
            FilterQuotesTypes(true);
        }

        /// <summary> 根据选中的板块执行分析 </summary>
        /// <param name="reanalysis">是否需要计算领涨股、领跌度等</param>
        private async void FilterQuotesTypes(bool reanalysis)
        {
            var list = GetCheckedQuotesTypes();
            // The grid is detached before the worker runs, so it does not render the table while
            // the view model works on it. BindGridView reattaches it afterwards.
            grid.DataSource = null;
            await Task.Run(() => ViewModel?.FilterQuotesTypes(list, reanalysis));
            BindGridView();
        }

        #endregion

        #region 方法

        /// <summary> 绑定表格的数据源 </summary>
        private void BindGridView()
        {
            grid.BeginUpdate();
            grid.DataSource = ViewModel.CodeIDQuotesTypesTable;
            // Columns are regenerated from the table on every bind, so pinning and summaries below
            // must be reapplied each time.
            gridView.PopulateColumns();
            // 设置固定列
            if (gridView.Columns.Count > 1)
            {
                // The first two columns stay visible while scrolling horizontally. GetCodeID reads
                // the code ID from the first field of each row.
                gridView.Columns[0].Fixed = FixedStyle.Left;
                gridView.Columns[1].Fixed = FixedStyle.Left;
            }
            // 添加总计
            foreach (GridColumn column in gridView.Columns)
            {
                // Every column except absolute index 1 gets a custom footer total, filled by
                // GridView_CustomSummaryCalculate. Column 1's footer stays empty.
                if (1 != column.AbsoluteIndex)
                    column.Summary.AddRange(new GridSummaryItem[]{
                       new GridColumnSummaryItem(SummaryItemType.Custom, column.FieldName, "{0}")
                    });
            }
            grid.EndUpdate();
            // Width fitting measures at most the first 100 rows.
            gridView.BestFitMaxRowCount = 100;
            gridView.BestFitColumns();
            ShowProgressBar(100);
        }

        /// <summary> 刷新数据 </summary>
        private void RefreshData()
        {
            // Re-runs the display-text handler so changed marks appear. The second column's width
            // is then refitted.
            gridView.RefreshData();
            if (gridView.Columns.Count > 1)
                gridView.Columns[1].BestFit();
        }
        /// <summary> 获取 BriviVikCodeID </summary>
        private tbnative.NativeCodeID? GetCodeID(int rowHandle)
        {
            // Returns null when the handle has no data row, or when the row's first field is not a
            // NativeCodeID.
            var row = gridView.GetDataRow(rowHandle);
            if (row != null)
            {
                if (row.ItemArray.FirstOrDefault() is tbnative.NativeCodeID cid)
                    return cid;
            }
            return null;
        }

        /// <summary> 获取选中行的 codeid </summary>
        private List<tbnative.NativeCodeID> GetSelectedCodeIDs()
        {
            var list = new List<tbnative.NativeCodeID>();
            foreach (var rowHandle in gridView.GetSelectedRows())
            {
                var codeID = GetCodeID(rowHandle);
                if (codeID.HasValue)
                    list.Add(codeID.Value);
            }
            return list;
        }

        /// <summary> 显示股票标记 </summary>
        private void ShowQuotesMarks()
        {
            ViewModel?.ShowQuotesMarks(GetSelectedCodeIDs());
        }

        /// <summary> 显示相关板块股票 </summary>
        private void ShowRelatedQuotesType(int rowHandle = -1)
        {
            // The default of -1 means the focused row, used by Enter and the menu. Double clicks
            // pass the clicked row instead.
            rowHandle = rowHandle == -1 ? gridView.FocusedRowHandle : rowHandle;
            var codeID = GetCodeID(rowHandle);
            if (codeID.HasValue)
            {
                ViewModel?.ShowRelatedQuotesType(codeID.Value, false);
            }
        }

        /// <summary> 显示弹出菜单 </summary>
        private void ShowPopMenu(Point pt)
        {
            // 初始化菜单项
            void InitContextMenu()
            {
                // The fixed items are added only on the first call. The custom-group submenu is
                // rebuilt on every call.
                if (miAddToCustomQuote == null)
                {
                    contextMenu.Items.Add("标记 (Alt + M)").Click += (o, e1) =>
                    {
                        // Marks may have changed in the dialog, so the grid is refreshed
                        // afterwards.
                        ShowQuotesMarks();
                        RefreshData();
                    };
                    miAddToCustomQuote = new ToolStripMenuItem("添加到自定义板块");
                    contextMenu.Items.Add(miAddToCustomQuote);
                    contextMenu.Items.Add("所属板块 (Enter 或 双击)").Click += (o, e) =>
                    {
                        ShowRelatedQuotesType();
                    };
                }
                // The chosen custom group receives the rows selected when the item is clicked, not
                // when the menu opened.
                CustomQuoteHelper.LoadCustomQuoteMenuItem(miAddToCustomQuote, x => ViewModel.AddToCustomQuoteGroup(x, GetSelectedCodeIDs()), null);
            }
            InitContextMenu();
            // The menu opens at MousePosition, the cursor's position in screen coordinates.
            contextMenu.Show(MousePosition);
        }

        #endregion

        #region 组件

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout: a left panel with the checkable tree above a button bar, a splitter,
        /// and a right panel with the grid above a progress bar. panel1 is added last, so it docks
        /// first, then the splitter, and panelR fills the remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            panel1 = new Panel();
            treeView = new TBControls.TreeViewEx();
            panelLB = new Panel();
            btnFilter = new Button();
            grid = new GridControl();
            gridView = new GridView();
            splitter1 = new Splitter();
            panelR = new Panel();
            progressBar = new DevExpress.XtraEditors.ProgressBarControl();
            contextMenu = new ContextMenuStrip();
            panel1.SuspendLayout();
            panelLB.SuspendLayout();
            ((ISupportInitialize)grid).BeginInit();
            ((ISupportInitialize)gridView).BeginInit();
            panelR.SuspendLayout();
            ((ISupportInitialize)progressBar.Properties).BeginInit();
            SuspendLayout();
            // panel1
            panel1.Controls.Add(treeView);
            panel1.Controls.Add(panelLB);
            panel1.Dock = DockStyle.Left;
            panel1.Location = new Point(2, 2);
            panel1.Name = "panel1";
            panel1.Size = new Size(200, 596);
            panel1.TabIndex = 0;
            // treeView
            treeView.CheckBoxes = true;
            treeView.Dock = DockStyle.Fill;
            treeView.DrawMode = TreeViewDrawMode.OwnerDrawText;
            treeView.Location = new Point(0, 0);
            treeView.Name = "treeView";
            treeView.Size = new Size(200, 566);
            treeView.TabIndex = 1;
            // panelLB
            panelLB.Controls.Add(btnFilter);
            panelLB.Dock = DockStyle.Bottom;
            panelLB.Location = new Point(0, 566);
            panelLB.Name = "panelLB";
            panelLB.Size = new Size(200, 30);
            panelLB.TabIndex = 2;
            // btnFilter
            btnFilter.Location = new Point(4, 3);
            btnFilter.Name = "btnFilter";
            btnFilter.Size = new Size(75, 25);
            btnFilter.TabIndex = 0;
            btnFilter.Text = "分析";
            btnFilter.UseVisualStyleBackColor = true;
            btnFilter.Click += ButtonFilter_Click;
            // grid
            grid.Dock = DockStyle.Fill;
            grid.Location = new Point(2, 0);
            grid.MainView = gridView;
            grid.Name = "grid";
            grid.Size = new Size(991, 578);
            grid.TabIndex = 1;
            grid.ViewCollection.AddRange(new BaseView[] { gridView });
            // gridView
            gridView.GridControl = grid;
            gridView.Name = "gridView";
            // splitter1
            splitter1.Location = new Point(202, 2);
            splitter1.Name = "splitter1";
            splitter1.Size = new Size(3, 596);
            splitter1.TabIndex = 2;
            splitter1.TabStop = false;
            // panelR
            panelR.Controls.Add(grid);
            panelR.Controls.Add(progressBar);
            panelR.Dock = DockStyle.Fill;
            panelR.Location = new Point(205, 2);
            panelR.Name = "panelR";
            panelR.Padding = new Padding(2, 0, 0, 0);
            panelR.Size = new Size(993, 596);
            panelR.TabIndex = 3;
            // progressBar
            progressBar.Dock = DockStyle.Bottom;
            progressBar.Location = new Point(2, 578);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(991, 18);
            progressBar.TabIndex = 2;
            // contextMenu
            contextMenu.Name = "contextMenu";
            contextMenu.Size = new Size(181, 26);
            // QuoteBlocksAnalysisUC
            AutoScaleMode = AutoScaleMode.Dpi;
            Controls.Add(panelR);
            Controls.Add(splitter1);
            Controls.Add(panel1);
            Name = "QuoteBlocksAnalysisUC";
            Padding = new Padding(2);
            Size = new Size(1200, 600);
            panel1.ResumeLayout(false);
            panelLB.ResumeLayout(false);
            ((ISupportInitialize)grid).EndInit();
            ((ISupportInitialize)gridView).EndInit();
            panelR.ResumeLayout(false);
            ((ISupportInitialize)progressBar.Properties).EndInit();
            ResumeLayout(false);
        }

        #endregion
    }
}
