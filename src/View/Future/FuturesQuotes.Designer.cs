using DevExpress.XtraGrid.Columns;
using System.Windows.Forms;
using LanroVik;
using CyvaNix;
namespace DalnoTia.Modules.Quote.View.Future
{
    partial class FuturesQuotes : BriviVik.Modules.Common.Forms.BaseUserControl, DalnoTia.Modules.Quote.Interface.IFuturesQuotesView, BriviVik.Common.Interface.IUserControl
    {
        #region  20150819 设计器生成的代码

        #region 组件设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(FuturesQuotes));
            this.tsTypeItem = new ToolStripEx();
            this.devDgQuote = new DevExpress.XtraGrid.GridControl();
            this.mainView = new BriviVik.Modules.Common.DevExpressEx.GridViewEx();
            this.toolTipController = new DevExpress.Utils.ToolTipController();
            this.barManager = new DevExpress.XtraBars.BarManager();
            this.fpBar = new DevExpress.XtraBars.Bar();
            this.barIcon = new DevExpress.XtraBars.BarStaticItem();
            this.barBtnCustomQuotes = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnCustomFieldSettings = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnFontColor = new DevExpress.XtraBars.BarSubItem();
            this.barBtnFontSize = new DevExpress.XtraBars.BarSubItem();
            this.barBtnColor = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnStockPicker = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnMergeQuotesType = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnTop = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnSaveDefLayout = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnResoreDefLayout = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnShowCover = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnShowPlaceOrder = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnAddToBatchOrder = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnShowKline = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnShowTimeSale = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnExportCSVFile = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnZoomWindow = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnGroupID = new DevExpress.XtraBars.BarButtonItem();
            this.barBtnDatePeriod = new DevExpress.XtraBars.BarButtonItem();
            this.barItemProgress = new DevExpress.XtraBars.BarStaticItem();
            this.barRight = new DevExpress.XtraBars.Bar();
            this.barButtonMax = new DevExpress.XtraBars.BarButtonItem();
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.imageList1 = new System.Windows.Forms.ImageList();
            this.popupMenu = new DevExpress.XtraBars.PopupMenu();
            this.panelTopLine = new Panel();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.buttonDropDownL = new Button();
            this.buttonDropDownR = new Button();
            this.buttonLeft = new Button();
            this.buttonRight = new Button();
            this.barBtnExLeft = new DevExpress.XtraBars.BarButtonItem();
            ((System.ComponentModel.ISupportInitialize)(this.devDgQuote)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).BeginInit();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsTypeItem
            // 
            this.tsTypeItem.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tsTypeItem.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.tsTypeItem.Location = new System.Drawing.Point(20, 0);
            this.tsTypeItem.Name = "tsTypeItem";
            this.tsTypeItem.Size = new System.Drawing.Size(706, 25);
            this.tsTypeItem.TabIndex = 3;
            this.tsTypeItem.Text = "toolStrip1";
            // 
            // devDgQuote
            // 
            this.devDgQuote.Dock = System.Windows.Forms.DockStyle.Fill;
            this.devDgQuote.Location = new System.Drawing.Point(0, 29);
            this.devDgQuote.MainView = this.mainView;
            this.devDgQuote.Name = "devDgQuote";
            this.devDgQuote.Size = new System.Drawing.Size(800, 546);
            this.devDgQuote.TabIndex = 1;
            this.devDgQuote.ToolTipController = this.toolTipController;
            this.devDgQuote.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.mainView});
            // 
            // mainView
            // 
            this.mainView.GridControl = this.devDgQuote;
            this.mainView.Name = "mainView";
            this.mainView.OptionsBehavior.AutoPopulateColumns = false;
            // 
            // toolTipController
            // 
            this.toolTipController.GetActiveObjectInfo += new DevExpress.Utils.ToolTipControllerGetActiveObjectInfoEventHandler(ToolTipController_GetActiveObjectInfo);
            // 
            // barManager
            // 
            this.barManager.AllowCustomization = false;
            this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.fpBar,
            this.barRight});
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Images = this.imageList1;
            this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barIcon,
            this.barBtnCustomQuotes,
            this.barBtnCustomFieldSettings,
            this.barBtnFontSize,
            this.barBtnColor,
            this.barBtnFontColor,
            this.barBtnStockPicker,
            this.barBtnMergeQuotesType,
            this.barBtnTop,
            this.barBtnSaveDefLayout,
            this.barBtnResoreDefLayout,
            this.barBtnShowCover,
            this.barBtnShowPlaceOrder,
            this.barBtnAddToBatchOrder,
            this.barBtnShowKline,
            this.barBtnShowTimeSale,
            this.barBtnExportCSVFile,
            this.barBtnZoomWindow,
            this.barBtnGroupID,
            this.barButtonMax,
            this.barItemProgress,
            this.barBtnExLeft});
            this.barManager.MainMenu = this.barRight;
            this.barManager.MaxItemId = 16;
            // 
            // fpBar
            // 
            this.fpBar.BarName = "Custom 2";
            this.fpBar.DockCol = 0;
            this.fpBar.DockRow = 0;
            this.fpBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.fpBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barIcon),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnCustomQuotes),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnCustomFieldSettings),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnFontColor),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnStockPicker),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnMergeQuotesType),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnTop),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnSaveDefLayout),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnResoreDefLayout),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnShowCover, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnShowPlaceOrder),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnAddToBatchOrder),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnShowKline),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnShowTimeSale),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnExportCSVFile, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnZoomWindow),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnGroupID),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnDatePeriod, true),
            new DevExpress.XtraBars.LinkPersistInfo(this.barItemProgress)});
            this.fpBar.OptionsBar.AllowQuickCustomization = false;
            this.fpBar.OptionsBar.DisableClose = true;
            this.fpBar.OptionsBar.DrawDragBorder = false;
            this.fpBar.OptionsBar.RotateWhenVertical = false;
            this.fpBar.Text = "Custom 2";
            // 
            // barIcon
            // 
            this.barIcon.Id = 0;
            this.barIcon.Name = "barIcon";
            this.barIcon.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barIcon.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnCustomQuotes
            // 
            this.barBtnCustomQuotes.Hint = "自定义板块";
            this.barBtnCustomQuotes.Id = 2;
            this.barBtnCustomQuotes.Name = "barBtnCustomQuotes";
            this.barBtnCustomQuotes.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnCustomFieldSettings
            // 
            this.barBtnCustomFieldSettings.Hint = "分类设置";
            this.barBtnCustomFieldSettings.Id = 15;
            this.barBtnCustomFieldSettings.Name = "barBtnCustomFieldSettings";
            this.barBtnCustomFieldSettings.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnFontColor
            // 
            this.barBtnFontColor.Hint = "字体颜色";
            this.barBtnFontColor.Id = 19;
            this.barBtnFontColor.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnFontSize),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnColor)});
            this.barBtnFontColor.Name = "barBtnFontColor";
            this.barBtnFontColor.Size = new System.Drawing.Size(0, 20);
            this.barBtnFontColor.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.CaptionGlyph;
            this.barBtnFontColor.AllowDrawArrow = DevExpress.Utils.DefaultBoolean.True;
            // 
            // barBtnFontSize
            // 
            this.barBtnFontSize.Hint = "字体大小";
            this.barBtnFontSize.Caption = "字体大小"; 
            this.barBtnFontSize.Id = 20;
            this.barBtnFontSize.Name = "barBtnFontSize";
            this.barBtnFontSize.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnColor
            // 
            this.barBtnColor.Hint = "颜色设置";
            this.barBtnColor.Caption = "颜色设置";
            this.barBtnColor.Id = 21;
            this.barBtnColor.Name = "barBtnColor";
            this.barBtnColor.Size = new System.Drawing.Size(0, 20);
             
            // 
            // barBtnStockPicker
            // 
            this.barBtnStockPicker.Hint = "公式选股";
            this.barBtnStockPicker.Id = 16;
            this.barBtnStockPicker.Name = "barBtnStockPicker";
            this.barBtnStockPicker.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnMergeQuotesType
            // 
            this.barBtnMergeQuotesType.Hint = "板块计算";
            this.barBtnMergeQuotesType.Id = 17;
            this.barBtnMergeQuotesType.Name = "barBtnMergeQuotesType";
            this.barBtnMergeQuotesType.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnTop
            // 
            this.barBtnTop.Hint = "置顶";
            this.barBtnTop.Id = 18;
            this.barBtnTop.Name = "barBtnTop";
            this.barBtnTop.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnSaveDefLayout
            // 
            this.barBtnSaveDefLayout.Hint = "保存为默认布局";
            this.barBtnSaveDefLayout.Id = 2;
            this.barBtnSaveDefLayout.Name = "barBtnSaveDefLayout";
            this.barBtnSaveDefLayout.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnResoreDefLayout
            // 
            this.barBtnResoreDefLayout.Hint = "恢复默认布局";
            this.barBtnResoreDefLayout.Id = 2;
            this.barBtnResoreDefLayout.Name = "barBtnResoreDefLayout";
            this.barBtnResoreDefLayout.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnShowCover
            // 
            this.barBtnShowCover.Hint = "快速下单";
            this.barBtnShowCover.Id = 4;
            this.barBtnShowCover.Name = "barBtnShowCover";
            this.barBtnShowCover.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnShowPlaceOrder
            // 
            this.barBtnShowPlaceOrder.Hint = "交易师";
            this.barBtnShowPlaceOrder.Id = 11;
            this.barBtnShowPlaceOrder.Name = "barBtnShowPlaceOrder";
            this.barBtnShowPlaceOrder.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnAddToBatchOrder
            // 
            this.barBtnAddToBatchOrder.Hint = "批量下单";
            this.barBtnAddToBatchOrder.Id = 5;
            this.barBtnAddToBatchOrder.Name = "barBtnAddToBatchOrder";
            this.barBtnAddToBatchOrder.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnShowKline  
            // 
            this.barBtnShowKline.Hint = "显示K线";
            this.barBtnShowKline.Id = 6;
            this.barBtnShowKline.Name = "barBtnShowKline";
            this.barBtnShowKline.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnShowTimeSale
            // 
            this.barBtnShowTimeSale.Hint = "显示分时";
            this.barBtnShowTimeSale.Id = 7;
            this.barBtnShowTimeSale.Name = "barBtnShowTimeSale";
            this.barBtnShowTimeSale.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnExportCSVFile
            // 
            this.barBtnExportCSVFile.Hint = "保存数据到文件";
            this.barBtnExportCSVFile.Id = 18;
            this.barBtnExportCSVFile.Name = "barBtnExportCSVFile";
            this.barBtnExportCSVFile.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnZoomWindow
            // 
            this.barBtnZoomWindow.Hint = "弹出窗口";
            this.barBtnZoomWindow.Id = 19;
            this.barBtnZoomWindow.Name = "barBtnZoomWindow";
            this.barBtnZoomWindow.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnGroupID
            // 
            this.barBtnGroupID.ActAsDropDown = true;
            this.barBtnGroupID.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.DropDown;
            this.barBtnGroupID.Hint = "联动分组";
            this.barBtnGroupID.Id = 8;
            this.barBtnGroupID.Name = "barBtnGroupID";
            this.barBtnGroupID.Size = new System.Drawing.Size(0, 20);
            // 
            // barBtnDatePeriod 
            // 
            this.barBtnDatePeriod.Hint = "阶段统计";
            this.barBtnDatePeriod.Id = 12;
            this.barBtnDatePeriod.Name = "barBtnDatePeriod";
            this.barBtnDatePeriod.Size = new System.Drawing.Size(0, 20);
            // 
            // barItemProgress
            // 
            this.barItemProgress.Border = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.barItemProgress.Id = 14;
            this.barItemProgress.Name = "barItemProgress";
            this.barItemProgress.Size = new System.Drawing.Size(0, 20);
            // barRight
            // 
            this.barRight.BarName = "Custom 3";
            this.barRight.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
            this.barRight.DockCol = 1;
            this.barRight.DockRow = 0;
            this.barRight.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
            this.barRight.HideWhenMerging = DevExpress.Utils.DefaultBoolean.False;
            this.barRight.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barButtonMax),
            new DevExpress.XtraBars.LinkPersistInfo(this.barBtnExLeft)});
            this.barRight.Offset = 10000;
            this.barRight.OptionsBar.AllowQuickCustomization = false;
            this.barRight.OptionsBar.DisableClose = true;
            this.barRight.OptionsBar.DrawDragBorder = false;
            this.barRight.OptionsBar.RotateWhenVertical = false;
            this.barRight.Text = "Custom 3";
            // 
            // barButtonMax
            // 
            this.barButtonMax.Alignment = DevExpress.XtraBars.BarItemLinkAlignment.Right;
            this.barButtonMax.Hint = "最大化";
            this.barButtonMax.Id = 10;
            this.barButtonMax.Name = "barButtonMax";
            this.barButtonMax.Size = new System.Drawing.Size(0, 18);
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager;
            this.barDockControlTop.Size = new System.Drawing.Size(800, 29);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 600);
            this.barDockControlBottom.Manager = this.barManager;
            this.barDockControlBottom.Size = new System.Drawing.Size(800, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 29);
            this.barDockControlLeft.Manager = this.barManager;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 571);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(800, 29);
            this.barDockControlRight.Manager = this.barManager;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 571);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "Add.png");
            this.imageList1.Images.SetKeyName(1, "Light.png");
            this.imageList1.Images.SetKeyName(2, "loading.png");
            this.imageList1.Images.SetKeyName(3, "Out.png");
            this.imageList1.Images.SetKeyName(4, "outbox.png");
            this.imageList1.Images.SetKeyName(5, "Refresh.png");
            this.imageList1.Images.SetKeyName(6, "Resize.png");
            this.imageList1.Images.SetKeyName(7, "Restore.png");
            this.imageList1.Images.SetKeyName(8, "Save.png");
            this.imageList1.Images.SetKeyName(9, "nav_04_32.png");
            this.imageList1.Images.SetKeyName(10, "settings.png");
            // 
            // popupMenu
            // 
            this.popupMenu.Manager = this.barManager;
            this.popupMenu.Name = "popupMenu";
            this.popupMenu.CloseUp += new System.EventHandler(this.PopupMenu_CloseUp);
            // 
            // panelTopLine
            // 
            this.panelTopLine.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(166)))), ((int)(((byte)(166)))), ((int)(((byte)(166)))));
            this.panelTopLine.Dock = DockStyle.Top;
            this.panelTopLine.Location = new System.Drawing.Point(0, 29);
            this.panelTopLine.Name = "panelTopLine";
            this.panelTopLine.Size = new System.Drawing.Size(800, 1);
            this.panelTopLine.TabIndex = 10;
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.tsTypeItem);
            this.panelBottom.Controls.Add(this.buttonDropDownL);
            this.panelBottom.Controls.Add(this.buttonDropDownR);
            this.panelBottom.Controls.Add(this.buttonLeft);
            this.panelBottom.Controls.Add(this.buttonRight);
            this.panelBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelBottom.Location = new System.Drawing.Point(0, 575);
            this.panelBottom.Name = "panelBottom";
            this.panelBottom.Size = new System.Drawing.Size(800, 25);
            this.panelBottom.TabIndex = 15;
            // 
            // buttonDropDownL
            // 
            this.buttonDropDownL.AutoSize = true;
            this.buttonDropDownL.Dock = DockStyle.Left;
            this.buttonDropDownL.FlatAppearance.BorderSize = 0;
            this.buttonDropDownL.FlatStyle = FlatStyle.Flat;
            this.buttonDropDownL.Location = new System.Drawing.Point(0, 0);
            this.buttonDropDownL.Name = "buttonDropDownL";
            this.buttonDropDownL.Size = new System.Drawing.Size(20, 25);
            this.buttonDropDownL.TabIndex = 7;
            this.buttonDropDownL.UseVisualStyleBackColor = true;
            // 
            // buttonDropDownR
            // 
            this.buttonDropDownR.AutoSize = true;
            this.buttonDropDownR.Dock = DockStyle.Right;
            this.buttonDropDownR.FlatAppearance.BorderSize = 0;
            this.buttonDropDownR.FlatStyle = FlatStyle.Flat;
            this.buttonDropDownR.Location = new System.Drawing.Point(726, 0);
            this.buttonDropDownR.Name = "buttonDropDownR";
            this.buttonDropDownR.Size = new System.Drawing.Size(20, 25);
            this.buttonDropDownR.TabIndex = 4;
            this.buttonDropDownR.UseVisualStyleBackColor = true;
            // 
            // buttonLeft
            // 
            this.buttonLeft.AutoSize = true;
            this.buttonLeft.Dock = DockStyle.Right;
            this.buttonLeft.FlatAppearance.BorderSize = 0;
            this.buttonLeft.FlatStyle = FlatStyle.Flat;
            this.buttonLeft.ForeColor = System.Drawing.Color.Black;
            this.buttonLeft.Location = new System.Drawing.Point(746, 0);
            this.buttonLeft.Name = "buttonLeft";
            this.buttonLeft.Size = new System.Drawing.Size(27, 25);
            this.buttonLeft.TabIndex = 5;
            this.buttonLeft.Text = "<";
            this.buttonLeft.UseVisualStyleBackColor = true;
            // 
            // buttonRight
            // 
            this.buttonRight.AutoSize = true;
            this.buttonRight.Dock = DockStyle.Right;
            this.buttonRight.FlatAppearance.BorderSize = 0;
            this.buttonRight.FlatStyle = FlatStyle.Flat;
            this.buttonRight.ForeColor = System.Drawing.Color.Black;
            this.buttonRight.Location = new System.Drawing.Point(773, 0);
            this.buttonRight.Name = "buttonRight";
            this.buttonRight.Size = new System.Drawing.Size(27, 25);
            this.buttonRight.TabIndex = 6;
            this.buttonRight.Text = ">";
            this.buttonRight.UseVisualStyleBackColor = true;
            // 
            // barBtnExLeft
            // 
            this.barBtnExLeft.Id = 15;
            this.barBtnExLeft.Name = "barBtnExLeft";
            this.barBtnExLeft.Size = new System.Drawing.Size(0, 20);
            this.barBtnExLeft.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;
            // 
            // FuturesQuotes
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.panelTopLine);
            this.Controls.Add(this.devDgQuote);
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.Name = "FuturesQuotes";
            this.Size = new System.Drawing.Size(800, 600);
            ((System.ComponentModel.ISupportInitialize)(this.devDgQuote)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.mainView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu)).EndInit();
            this.panelBottom.ResumeLayout(false);
            this.panelBottom.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        /// <summary>
        /// 注册行数据创建的鼠标事件的响应
        /// </summary> 
        private void AttachMouseEvent()
        {
            devDgQuote.MouseDown              += this.DevDgQuote_MouseDown;
            devDgQuote.MouseDoubleClick       += this.DevDgQuote_MouseDoubleClick;
            devDgQuote.MouseMove              += this.DevDgQuote_MouseMove;
            devDgQuote.DragOver               += this.DevDgQuote_DragOver;
            devDgQuote.DragDrop               += this.DevDgQuote_DragDrop; 
           
            //替代mainView_RowClick(鼠标只有点击实体钻编辑框才会触发RowClick事件)
            mainView.MouseUp                  += this.MainView_MouseUp; 
        }
 

        private int GetDragObject(object sender, System.Windows.Forms.IDataObject data)
        {
            var arrayDropObect = data.GetData(typeof(object[])) as object[];
            if (arrayDropObect == null || !sender.Equals(devDgQuote)) return -2;

            if (!(arrayDropObect[0] is int)) return -1;

            return (int)arrayDropObect[0];
        }
         

        /// <summary>
        /// 清除拖拉线
        /// </summary>
        private void ClearDragRowStatus()
        { 
            mainView.RefreshRow(rowFlagHandle);
            rowFlagHandle = -1;
        }

        /// <summary>
        /// 画行拖拉线
        /// </summary> 
        /// <param name="e"></param>
        private void DrawCellDragLine(DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            if (e.RowHandle == rowFlagHandle)
            {
                int height = isFrontToBack ? e.Bounds.Bottom : e.Bounds.Top;
                e.Graphics.DrawLine(System.Drawing.Pens.White, e.Bounds.Left, height, e.Bounds.Right, height);
            }
        }

        #endregion
    }
}
