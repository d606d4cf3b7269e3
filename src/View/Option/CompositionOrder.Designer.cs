namespace DalnoTia.Modules.Quote.View.Option
{
    partial class CompositionOrder
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region 组件设计器生成的代码

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.gridCompositionOrder = new DevExpress.XtraGrid.GridControl();
            this.gvCompositionOrder = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.gridColumnDel = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemButtonEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
            this.gcAnalysis = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemCheckEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.gcDirect = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcName = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcOrderNumber = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcPriceType = new DevExpress.XtraGrid.Columns.GridColumn();
            this.repositoryItemComboBox1 = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
            this.gcPrice = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcBuyPrice = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcSellPrice = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcImpliedVolatility = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcDelta = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcGamma = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcVega = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcTheta = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcUBigPoint = new DevExpress.XtraGrid.Columns.GridColumn();
            this.panelInfo = new TBControls.PanelEx();
            this.comboBoxTradeAccList = new DevExpress.XtraEditors.CheckedComboBoxEdit();
            this.btnOrder = new System.Windows.Forms.Button();
            this.repositoryItemSpinEdit1 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.repositoryItemSpinEdit2 = new DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridCompositionOrder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvCompositionOrder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).BeginInit();
            this.panelInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxTradeAccList.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit2)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Controls.Add(this.gridCompositionOrder, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.panelInfo, 0, 1);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.Size = new System.Drawing.Size(828, 357);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // gridCompositionOrder
            // 
            this.gridCompositionOrder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridCompositionOrder.Location = new System.Drawing.Point(0, 0);
            this.gridCompositionOrder.MainView = this.gvCompositionOrder;
            this.gridCompositionOrder.Margin = new System.Windows.Forms.Padding(0);
            this.gridCompositionOrder.Name = "gridCompositionOrder";
            this.gridCompositionOrder.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.repositoryItemButtonEdit1,
            this.repositoryItemCheckEdit1,
            this.repositoryItemComboBox1,
            this.repositoryItemSpinEdit1,
            this.repositoryItemSpinEdit2});
            this.gridCompositionOrder.Size = new System.Drawing.Size(828, 297);
            this.gridCompositionOrder.TabIndex = 0;
            this.gridCompositionOrder.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvCompositionOrder});
            // 
            // gvCompositionOrder
            // 
            this.gvCompositionOrder.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.gridColumnDel,
            this.gcAnalysis,
            this.gcDirect,
            this.gcName,
            this.gcOrderNumber,
            this.gcPriceType,
            this.gcPrice,
            this.gcBuyPrice,
            this.gcSellPrice,
            this.gcImpliedVolatility,
            this.gcDelta,
            this.gcGamma,
            this.gcVega,
            this.gcTheta,
            this.gcUBigPoint});
            this.gvCompositionOrder.GridControl = this.gridCompositionOrder;
            this.gvCompositionOrder.Name = "gvCompositionOrder";
            // 
            // gridColumnDel
            // 
            this.gridColumnDel.AppearanceCell.Options.UseTextOptions = true;
            this.gridColumnDel.AppearanceCell.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumnDel.AppearanceHeader.Options.UseTextOptions = true;
            this.gridColumnDel.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.gridColumnDel.Caption = "删";
            this.gridColumnDel.ColumnEdit = this.repositoryItemButtonEdit1;
            this.gridColumnDel.Name = "gridColumnDel";
            this.gridColumnDel.OptionsColumn.AllowEdit = false;
            this.gridColumnDel.OptionsColumn.AllowMove = false;
            this.gridColumnDel.OptionsColumn.AllowSize = false;
            this.gridColumnDel.OptionsColumn.ReadOnly = true;
            this.gridColumnDel.Visible = true;
            this.gridColumnDel.VisibleIndex = 0;
            this.gridColumnDel.Width = 26;
            // 
            // repositoryItemButtonEdit1
            // 
            this.repositoryItemButtonEdit1.AutoHeight = false;
            this.repositoryItemButtonEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.repositoryItemButtonEdit1.Name = "repositoryItemButtonEdit1";
            // 
            // gcAnalysis
            // 
            this.gcAnalysis.Caption = "分析";
            this.gcAnalysis.ColumnEdit = this.repositoryItemCheckEdit1;
            this.gcAnalysis.FieldName = "IsAnalysis";
            this.gcAnalysis.Name = "gcAnalysis";
            this.gcAnalysis.Visible = true;
            this.gcAnalysis.VisibleIndex = 1;
            this.gcAnalysis.Width = 30;
            // 
            // repositoryItemCheckEdit1
            // 
            this.repositoryItemCheckEdit1.AutoHeight = false;
            this.repositoryItemCheckEdit1.Name = "repositoryItemCheckEdit1";
            // 
            // gcDirect
            // 
            this.gcDirect.Caption = "买卖";
            this.gcDirect.FieldName = "Direct";
            this.gcDirect.Name = "gcDirect";
            this.gcDirect.OptionsColumn.AllowEdit = false;
            this.gcDirect.OptionsColumn.ReadOnly = true;
            this.gcDirect.Visible = true;
            this.gcDirect.Width = 35;
            this.gcDirect.VisibleIndex = 2;
            // 
            // gcName
            // 
            this.gcName.Caption = "名称";
            this.gcName.FieldName = "Name";
            this.gcName.Name = "gcName";
            this.gcName.OptionsColumn.AllowEdit = false;
            this.gcName.OptionsColumn.ReadOnly = true;
            this.gcName.Visible = true;
            this.gcName.VisibleIndex = 3;
            this.gcName.Width = 160;
            // 
            // gcOrderNumber
            // 
            this.gcOrderNumber.Caption = "手数";
            this.gcOrderNumber.ColumnEdit = this.repositoryItemSpinEdit2;
            this.gcOrderNumber.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowForFocusedCell;
            this.gcOrderNumber.FieldName = "OrderNumber";
            this.gcOrderNumber.Name = "gcOrderNumber";
            this.gcPrice.OptionsColumn.AllowEdit = true;
            this.gcPrice.OptionsColumn.ReadOnly = false;
            this.gcOrderNumber.Visible = true;
            this.gcOrderNumber.VisibleIndex = 4;
            // 
            // gcPriceType
            // 
            this.gcPriceType.Caption = "价格类型";
            this.gcPriceType.ColumnEdit = this.repositoryItemComboBox1;
            this.gcPriceType.FieldName = "PriceType";
            this.gcPriceType.Name = "gcPriceType";
            this.gcPriceType.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowForFocusedCell;
            this.gcPriceType.Visible = true;
            this.gcPriceType.VisibleIndex = 5;
            // 
            // repositoryItemComboBox1
            // 
            this.repositoryItemComboBox1.AutoHeight = false;
            this.repositoryItemComboBox1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.repositoryItemComboBox1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemComboBox1.DropDownItemHeight = 20;
            this.repositoryItemComboBox1.Name = "repositoryItemComboBox1";
            // 
            // gcPrice
            // 
            this.gcPrice.Caption = "价格";
            this.gcPrice.ColumnEdit = this.repositoryItemSpinEdit1;
            this.gcPrice.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowForFocusedCell;
            this.gcPrice.FieldName = "Price";
            this.gcPrice.Name = "gcPrice";
            this.gcPrice.OptionsColumn.AllowEdit = false;
            this.gcPrice.OptionsColumn.ReadOnly = true;
            this.gcPrice.Visible = true;
            this.gcPrice.VisibleIndex = 6;
            // 
            // gcBuyPrice
            // 
            this.gcBuyPrice.Caption = "买价";
            this.gcBuyPrice.FieldName = "BuyPrice";
            this.gcBuyPrice.Name = "gcBuyPrice";
            this.gcBuyPrice.OptionsColumn.AllowEdit = false;
            this.gcBuyPrice.OptionsColumn.ReadOnly = true;
            this.gcBuyPrice.Visible = true;
            this.gcBuyPrice.VisibleIndex = 7;
            // 
            // gcSellPrice
            // 
            this.gcSellPrice.Caption = "卖价";
            this.gcSellPrice.FieldName = "SellPrice";
            this.gcSellPrice.Name = "gcSellPrice";
            this.gcSellPrice.OptionsColumn.AllowEdit = false;
            this.gcSellPrice.OptionsColumn.ReadOnly = true;
            this.gcSellPrice.Visible = true;
            this.gcSellPrice.VisibleIndex = 8;
            // 
            // gcImpliedVolatility
            // 
            this.gcImpliedVolatility.Caption = "隐波率";
            this.gcImpliedVolatility.FieldName = "ImVolatility";
            this.gcImpliedVolatility.Name = "gcImpliedVolatility";
            this.gcImpliedVolatility.OptionsColumn.AllowEdit = false;
            this.gcImpliedVolatility.OptionsColumn.ReadOnly = true;
            this.gcImpliedVolatility.Visible = true;
            this.gcImpliedVolatility.VisibleIndex = 9;
            // 
            // gcDelta
            // 
            this.gcDelta.Caption = "Delta";
            this.gcDelta.FieldName = "Delta";
            this.gcDelta.Name = "gcDelta";
            this.gcDelta.OptionsColumn.AllowEdit = false;
            this.gcDelta.OptionsColumn.ReadOnly = true;
            this.gcDelta.Visible = true;
            this.gcDelta.VisibleIndex = 10;
            // 
            // gcGamma
            // 
            this.gcGamma.Caption = "Gamma";
            this.gcGamma.FieldName = "Gamma";
            this.gcGamma.Name = "gcGamma";
            this.gcGamma.OptionsColumn.AllowEdit = false;
            this.gcGamma.OptionsColumn.ReadOnly = true;
            this.gcGamma.Visible = true;
            this.gcGamma.VisibleIndex = 11;
            // 
            // gcVega
            // 
            this.gcVega.Caption = "Vega";
            this.gcVega.FieldName = "Vega";
            this.gcVega.Name = "gcVega";
            this.gcVega.OptionsColumn.AllowEdit = false;
            this.gcVega.OptionsColumn.ReadOnly = true;
            this.gcVega.Visible = true;
            this.gcVega.VisibleIndex = 13;
            // 
            // gcTheta
            // 
            this.gcTheta.Caption = "Theta";
            this.gcTheta.FieldName = "Theta";
            this.gcTheta.Name = "gcTheta";
            this.gcTheta.OptionsColumn.AllowEdit = false;
            this.gcTheta.OptionsColumn.ReadOnly = true;
            this.gcTheta.Visible = true;
            this.gcTheta.VisibleIndex = 12;
            // 
            // gcUBigPoint
            // 
            this.gcUBigPoint.Caption = "合约乘数";
            this.gcUBigPoint.FieldName = "UBigPoint";
            this.gcUBigPoint.Name = "gcUBigPoint";
            this.gcUBigPoint.OptionsColumn.AllowEdit = false;
            this.gcUBigPoint.OptionsColumn.ReadOnly = true;
            this.gcUBigPoint.Visible = true;
            this.gcUBigPoint.VisibleIndex = 14;
            // 
            // panelInfo
            // 
            this.panelInfo.Controls.Add(this.comboBoxTradeAccList);
            this.panelInfo.Controls.Add(this.btnOrder);
            this.panelInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelInfo.Location = new System.Drawing.Point(0, 297);
            this.panelInfo.Margin = new System.Windows.Forms.Padding(0);
            this.panelInfo.Name = "panelInfo";
            this.panelInfo.Size = new System.Drawing.Size(828, 60);
            this.panelInfo.TabIndex = 1;
            // 
            // comboBoxTradeAccList
            // 
            this.comboBoxTradeAccList.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxTradeAccList.Location = new System.Drawing.Point(580, 6);
            this.comboBoxTradeAccList.Name = "comboBoxTradeAccList";
            this.comboBoxTradeAccList.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxTradeAccList.Properties.DisplayMember = "TradeId";
            this.comboBoxTradeAccList.Properties.EditValueType = DevExpress.XtraEditors.Repository.EditValueTypeCollection.List;
            this.comboBoxTradeAccList.Properties.PopupFormMinSize = new System.Drawing.Size(0, 400);
            this.comboBoxTradeAccList.Properties.SelectAllItemCaption = "全部";
            this.comboBoxTradeAccList.Properties.ShowButtons = false;
            this.comboBoxTradeAccList.Properties.ShowPopupCloseButton = false;
            this.comboBoxTradeAccList.Size = new System.Drawing.Size(153, 20);
            this.comboBoxTradeAccList.TabIndex = 104;
            // 
            // btnOrder
            // 
            this.btnOrder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOrder.BackColor = System.Drawing.Color.FromArgb(255, 51, 0);
            this.btnOrder.FlatAppearance.BorderSize = 0;
            this.btnOrder.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnOrder.ForeColor = System.Drawing.Color.White;
            this.btnOrder.Location = new System.Drawing.Point(745, 6);
            this.btnOrder.Margin = new System.Windows.Forms.Padding(5, 5, 5, 11);
            this.btnOrder.Name = "btnOrder";
            this.btnOrder.Size = new System.Drawing.Size(75, 25);
            this.btnOrder.TabIndex = 2;
            this.btnOrder.Text = "一键下单";
            this.btnOrder.UseVisualStyleBackColor = false;
            // 
            // repositoryItemSpinEdit1
            // 
            this.repositoryItemSpinEdit1.AutoHeight = false;
            this.repositoryItemSpinEdit1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.repositoryItemSpinEdit1.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEdit1.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.repositoryItemSpinEdit1.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.repositoryItemSpinEdit1.Name = "repositoryItemSpinEdit1";
            // 
            // repositoryItemSpinEdit2
            // 
            this.repositoryItemSpinEdit2.AutoHeight = false;
            this.repositoryItemSpinEdit2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.repositoryItemSpinEdit2.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.repositoryItemSpinEdit2.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.repositoryItemSpinEdit2.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.repositoryItemSpinEdit2.Name = "repositoryItemSpinEdit2";
            // 
            // CompositionOrder
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "CompositionOrder";
            this.Size = new System.Drawing.Size(828, 357);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridCompositionOrder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvCompositionOrder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemButtonEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemCheckEdit1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemComboBox1)).EndInit();
            this.panelInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxTradeAccList.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.repositoryItemSpinEdit1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private DevExpress.XtraGrid.GridControl gridCompositionOrder;
        private DevExpress.XtraGrid.Views.Grid.GridView gvCompositionOrder;
        private System.Windows.Forms.Panel panelInfo;
        private System.Windows.Forms.Button btnOrder;
        private DevExpress.XtraGrid.Columns.GridColumn gridColumnDel;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn gcAnalysis;
        private DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit repositoryItemCheckEdit1;
        private DevExpress.XtraGrid.Columns.GridColumn gcDirect;
        private DevExpress.XtraGrid.Columns.GridColumn gcName;
        private DevExpress.XtraGrid.Columns.GridColumn gcOrderNumber;
        private DevExpress.XtraGrid.Columns.GridColumn gcPriceType;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
        private DevExpress.XtraGrid.Columns.GridColumn gcPrice;
        private DevExpress.XtraGrid.Columns.GridColumn gcBuyPrice;
        private DevExpress.XtraGrid.Columns.GridColumn gcSellPrice;
        private DevExpress.XtraGrid.Columns.GridColumn gcImpliedVolatility;
        private DevExpress.XtraGrid.Columns.GridColumn gcDelta;
        private DevExpress.XtraGrid.Columns.GridColumn gcGamma;
        private DevExpress.XtraGrid.Columns.GridColumn gcVega;
        private DevExpress.XtraGrid.Columns.GridColumn gcTheta;
        private DevExpress.XtraGrid.Columns.GridColumn gcUBigPoint;
        private DevExpress.XtraEditors.CheckedComboBoxEdit comboBoxTradeAccList;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit2;
    }
}
