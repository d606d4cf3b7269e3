/*
 * Holds the toolbar, menu, grid and layout controls of the futures quotes view, together with a
 * few members that connect the grid to the view model and the host. The other parts of this
 * partial class work through these fields. The small methods here bind the row list, test whether
 * the current board is outside automatic refresh, rebuild the third-level board bar, and bind data
 * with an optional jump to a contract.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using BriviVik.Common.Interface;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using CyvaNix;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

namespace DalnoTia.Modules.Quote.View.Future
{
    /// <summary>
    /// 期货行情：设计器创建的组件与其它字段
    /// </summary>
    public partial class FuturesQuotes
    {
        private System.ComponentModel.IContainer components = null;

        private BarButtonItem barBtnCustomQuotes;
        private BarButtonItem barBtnCustomFieldSettings;
        private BarButtonItem barBtnColor;
        private BarButtonItem barBtnStockPicker;
        private BarButtonItem barBtnMergeQuotesType;
        private BarButtonItem barBtnTop;
        private BarButtonItem barBtnSaveDefLayout;
        private BarButtonItem barBtnResoreDefLayout;
        private BarButtonItem barBtnShowCover;
        private BarButtonItem barBtnShowPlaceOrder;
        private BarButtonItem barBtnAddToBatchOrder;
        private BarButtonItem barBtnShowKline;
        private BarButtonItem barBtnShowTimeSale;
        private BarButtonItem barBtnExportCSVFile;
        private BarButtonItem barBtnZoomWindow;
        private BarButtonItem barBtnGroupID;
        private BarButtonItem barBtnDatePeriod;
        private BarButtonItem barButtonMax;
        private BarButtonItem barBtnExLeft;
        private BarSubItem barBtnFontColor;
        private BarSubItem barBtnFontSize;
        private BarStaticItem barIcon;
        private BarStaticItem barItemProgress;
        private Bar fpBar;
        private Bar barRight;
        private BarManager barManager;
        private PopupMenu popupMenu;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private DevExpress.XtraGrid.GridControl devDgQuote;
        private BriviVik.Modules.Common.DevExpressEx.GridViewEx mainView;
        private DevExpress.Utils.ToolTipController toolTipController;
        private ToolStripEx tsTypeItem;
        private Button buttonDropDownL;
        private Button buttonDropDownR;
        private Button buttonLeft;
        private Button buttonRight;
        private Panel panelBottom;
        private Panel panelTopLine;
        private ImageList imageList1;

        private GridHitInfo dgQuoteHitInfo;
        private GridColumn mouseClickColumn;
        private BarSubItem subItemMarkSort;
        private BarButtonItem bbiClearMarkSort;
        /// <summary>
        /// Maps each code mark id to its menu button.
        /// </summary>
        private Dictionary<ECodeMarkID, BarButtonItem> markMenuItmes;

        /// <summary>
        /// 初始化合约列表：表格的数据源是视图模型的行
        /// </summary>
        private void gw()
        {
            // Assigns the view model's row list itself rather than a snapshot, so the grid reads
            // whatever that list later contains.
            dataSource = ViewModel.TickDeepLevelList;
        }

        /// <summary>
        /// 当前板块不在定时刷新的板块之内
        /// </summary>
        private bool RefreshItemRangeLimit() => !RefreshWorker.TestAutoEnabled(currentQuotesType);

        /// <summary>
        /// 三级板块栏（宿主经接口刷新）
        /// </summary>
        public void LoadThirdQuotesTypeUI(IEnumerable<TypeItemEntity> list)
        {
            // Copies the sequence into a new list, so it is enumerated once and LoadTypeMenuItem
            // receives a List.
            LoadTypeMenuItem(new List<TypeItemEntity>(list));
        }

        /// <summary>
        /// 绑定行情数据并定位到合约
        /// </summary>
        public void BingDataSource(IList<TickDeepLevelModel> dataSource, tbnative.NativeCodeID locateCodeID, int topIndex)
        {
            // Binds first and then locates, so the contract's row exists when LocateToCode runs.
            // An id of 0 binds without moving the grid.
            BingDataSource(dataSource);
            if (locateCodeID.id != 0)
            {
                LocateToCode(locateCodeID, topIndex);
            }
        }
    }
}
