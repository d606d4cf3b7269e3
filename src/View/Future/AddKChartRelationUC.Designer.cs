namespace DalnoTia.Modules.Quote.View.Future
{
    partial class AddKChartRelationUC
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btCancel = new System.Windows.Forms.Button();
            this.btOK = new System.Windows.Forms.Button();
            this.gvCategorys = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colCategory = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcCategorys = new DevExpress.XtraGrid.GridControl();
            this.gcExchanges = new DevExpress.XtraGrid.GridControl();
            this.gvExchanges = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colExchange = new DevExpress.XtraGrid.Columns.GridColumn();
            this.gcClassify = new DevExpress.XtraGrid.GridControl();
            this.gvClassify = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colClassify = new DevExpress.XtraGrid.Columns.GridColumn();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gvCategorys)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcCategorys)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcExchanges)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvExchanges)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcClassify)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvClassify)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.btCancel, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.btOK, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 332);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(542, 30);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // btCancel
            // 
            this.btCancel.Location = new System.Drawing.Point(274, 3);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new System.Drawing.Size(75, 23);
            this.btCancel.TabIndex = 1;
            this.btCancel.Text = "取消(&C)";
            this.btCancel.UseVisualStyleBackColor = true;
            // 
            // btOK
            // 
            this.btOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btOK.Location = new System.Drawing.Point(193, 3);
            this.btOK.Name = "btOK";
            this.btOK.Size = new System.Drawing.Size(75, 23);
            this.btOK.TabIndex = 0;
            this.btOK.Text = "确定(&O)";
            this.btOK.UseVisualStyleBackColor = true;
            // 
            // gvCategorys
            // 
            this.gvCategorys.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colCategory});
            this.gvCategorys.GridControl = this.gcCategorys;
            this.gvCategorys.Name = "gvCategorys";
            this.gvCategorys.OptionsBehavior.Editable = false;
            this.gvCategorys.OptionsBehavior.ReadOnly = true;
            this.gvCategorys.OptionsDetail.EnableMasterViewMode = false;
            this.gvCategorys.OptionsSelection.MultiSelect = true;
            this.gvCategorys.OptionsView.ShowGroupPanel = false;
            // 
            // colCategory
            // 
            this.colCategory.Caption = "商品大类";
            this.colCategory.FieldName = "Name";
            this.colCategory.Name = "colCategory";
            this.colCategory.OptionsColumn.AllowEdit = false;
            this.colCategory.OptionsColumn.AllowMove = false;
            this.colCategory.OptionsColumn.AllowShowHide = false;
            this.colCategory.OptionsColumn.ReadOnly = true;
            this.colCategory.Visible = true;
            this.colCategory.VisibleIndex = 0;
            // 
            // gcCategorys
            // 
            this.gcCategorys.Dock = System.Windows.Forms.DockStyle.Left;
            this.gcCategorys.Location = new System.Drawing.Point(0, 0);
            this.gcCategorys.MainView = this.gvCategorys;
            this.gcCategorys.Name = "gcCategorys";
            this.gcCategorys.Size = new System.Drawing.Size(154, 332);
            this.gcCategorys.TabIndex = 1;
            this.gcCategorys.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvCategorys});
            // 
            // gcExchanges
            // 
            this.gcExchanges.Dock = System.Windows.Forms.DockStyle.Left;
            this.gcExchanges.Location = new System.Drawing.Point(154, 0);
            this.gcExchanges.MainView = this.gvExchanges;
            this.gcExchanges.Name = "gcExchanges";
            this.gcExchanges.Size = new System.Drawing.Size(206, 332);
            this.gcExchanges.TabIndex = 2;
            this.gcExchanges.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvExchanges});
            // 
            // gvExchanges
            // 
            this.gvExchanges.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colExchange});
            this.gvExchanges.GridControl = this.gcExchanges;
            this.gvExchanges.Name = "gvExchanges";
            this.gvExchanges.OptionsBehavior.Editable = false;
            this.gvExchanges.OptionsBehavior.ReadOnly = true;
            this.gvExchanges.OptionsDetail.EnableMasterViewMode = false;
            this.gvExchanges.OptionsSelection.MultiSelect = true;
            this.gvExchanges.OptionsView.ShowGroupPanel = false;
            // 
            // colExchange
            // 
            this.colExchange.Caption = "交易所";
            this.colExchange.FieldName = "Name";
            this.colExchange.Name = "colExchange";
            this.colExchange.OptionsColumn.AllowEdit = false;
            this.colExchange.OptionsColumn.AllowMove = false;
            this.colExchange.OptionsColumn.AllowShowHide = false;
            this.colExchange.OptionsColumn.ReadOnly = true;
            this.colExchange.Visible = true;
            this.colExchange.VisibleIndex = 0;
            // 
            // gcClassify
            // 
            this.gcClassify.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gcClassify.Location = new System.Drawing.Point(360, 0);
            this.gcClassify.MainView = this.gvClassify;
            this.gcClassify.Name = "gcClassify";
            this.gcClassify.Size = new System.Drawing.Size(182, 332);
            this.gcClassify.TabIndex = 3;
            this.gcClassify.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gvClassify});
            // 
            // gvClassify
            // 
            this.gvClassify.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colClassify});
            this.gvClassify.GridControl = this.gcClassify;
            this.gvClassify.Name = "gvClassify";
            this.gvClassify.OptionsBehavior.Editable = false;
            this.gvClassify.OptionsBehavior.ReadOnly = true;
            this.gvClassify.OptionsDetail.EnableMasterViewMode = false;
            this.gvClassify.OptionsSelection.MultiSelect = true;
            this.gvClassify.OptionsView.ShowGroupPanel = false;
            // 
            // colClassify
            // 
            this.colClassify.Caption = "分类";
            this.colClassify.FieldName = "Name";
            this.colClassify.Name = "colClassify";
            this.colClassify.OptionsColumn.AllowEdit = false;
            this.colClassify.OptionsColumn.AllowMove = false;
            this.colClassify.OptionsColumn.AllowShowHide = false;
            this.colClassify.OptionsColumn.ReadOnly = true;
            this.colClassify.Visible = true;
            this.colClassify.VisibleIndex = 0;
            // 
            // AddKChartRelationUC
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.gcClassify);
            this.Controls.Add(this.gcExchanges);
            this.Controls.Add(this.gcCategorys);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "AddKChartRelationUC";
            this.Size = new System.Drawing.Size(542, 362);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gvCategorys)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcCategorys)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcExchanges)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvExchanges)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gcClassify)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gvClassify)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.Button btOK;
        private DevExpress.XtraGrid.Views.Grid.GridView gvCategorys;
        private DevExpress.XtraGrid.Columns.GridColumn colCategory;
        private DevExpress.XtraGrid.GridControl gcCategorys;
        private DevExpress.XtraGrid.GridControl gcExchanges;
        private DevExpress.XtraGrid.Views.Grid.GridView gvExchanges;
        private DevExpress.XtraGrid.Columns.GridColumn colExchange;
        private DevExpress.XtraGrid.GridControl gcClassify;
        private DevExpress.XtraGrid.Views.Grid.GridView gvClassify;
        private DevExpress.XtraGrid.Columns.GridColumn colClassify;
    }
}
