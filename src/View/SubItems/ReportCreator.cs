/*
 * Builds a settings dialog panel where the user lists formulas and sets trading, term, data-range
 * and chart-data options for a goods key. The constructor resolves the view model from the service
 * locator and resets it with the key. On first load, each group of inputs is bound through its own
 * BindingSource to a nested view-model object, and the view model gets two callbacks for
 * refreshing and positioning the formula grid. Grid events and menu clicks run view-model
 * commands. OK and Cancel set the host form's DialogResult, and Cleanup disposes the sources and
 * closes the view model.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.Forms;
using TBPlus.Modules.Entities.StockUnit;
using TBPlus.Services.Model.GoodsProperty;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using Microsoft.Practices.ServiceLocation;

namespace DalnoTia.Modules.Quote.View.SubItems
{
    public class ReportCreator : BaseUserControl
    {
        /// <summary>
        /// Set once in the constructor and cleared by Cleanup; several handlers return early when
        /// it is null so events arriving after cleanup do nothing.
        /// </summary>
        public ReportCreatorViewModel ViewModel { get; private set; }

        /// <summary>
        /// Guards OnLoad so BindData runs once; binding the same control property a second time
        /// through DataBindings.Add would throw.
        /// </summary>
        private bool m_loaded = false;
        /// <summary>
        /// Each BindingSource wraps one view-model object so its controls share a single currency
        /// position; all six are disposed in Cleanup, not in Dispose.
        /// </summary>
        private BindingSource m_bsTactic = new BindingSource();
        private BindingSource m_bsTerm = new BindingSource();
        private BindingSource m_bsRange = new BindingSource();
        private BindingSource m_bsChartData = new BindingSource();
        private BindingSource m_bsTrade = new BindingSource();
        private BindingSource m_bsUnitTrade = new BindingSource();

        /// <summary>
        /// InitializeComponent must run first so the controls exist before auto-sizing, and Reset
        /// is called before any binding so the bound objects already hold this goods key's values.
        /// </summary>
        public ReportCreator(GoodsKey goodsKey)
        {
            InitializeComponent();

            ControlAppearance.ControlAutoSize(this, true, false, true, false);

            ViewModel = ServiceLocator.Current.GetInstance<ReportCreatorViewModel>();
            ViewModel.Reset(goodsKey);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            if (m_loaded)
                return;

            // The grid is prepared before BindData assigns its DataSource.
            ClientHelper.InitGridView(dgvTactic, false, false);

            BindData();

            m_loaded = true;
        }

        /// <summary>
        /// Clears ViewModel after Close, so the null checks in the handlers turn later events into
        /// no-ops.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();

            m_bsTactic.Dispose();
            m_bsTerm.Dispose();
            m_bsRange.Dispose();
            m_bsChartData.Dispose();
            m_bsTrade.Dispose();
            m_bsUnitTrade.Dispose();

            if (ViewModel != null)
            {
                ViewModel.Close();
                ViewModel = null;
            }
        }

        /// <summary>
        /// Editable properties use OnPropertyChanged so every change reaches the view model
        /// immediately, not only on validation; Enabled and Text bindings use Never, so they flow
        /// one way from source to control. Some Enabled flags follow another control's Checked
        /// state instead of a model property.
        /// </summary>
        private void BindData()
        {
            m_bsTactic.DataSource = ViewModel.TacticsOnCreateUnitViewModel.Tactics;
            // Turned off before DataSource is assigned so only the two designer columns (Code and
            // ParamDesc) appear.
            dgvTactic.AutoGenerateColumns = false;
            dgvTactic.DataSource = m_bsTactic;

            // The view model drives the grid through these delegates: one re-reads the list and
            // one moves the current row.
            ViewModel.TacticsOnCreateUnitViewModel.RefreshTacticAction = RefreshTacticItems;
            ViewModel.TacticsOnCreateUnitViewModel.SetCurrentTacticAction = SetCurrentTactic;

            m_bsTerm.DataSource = ViewModel.DataRangeSettingViewModel.GoodsDataRangeSettingViewModel.GoodsTermSettingViewModel;
            cmbTerm.DataSource = ViewModel.DataRangeSettingViewModel.GoodsDataRangeSettingViewModel.GoodsTermSettingViewModel.Terms;
            // SelectedValue works because the designer sets ValueMember to "Key" and DisplayMember
            // to "Value" on the bound list's items.
            cmbTerm.DataBindings.Add("SelectedValue", m_bsTerm, "CurrentTerm", false, DataSourceUpdateMode.OnPropertyChanged);
            nudNValue.DataBindings.Add("Value", m_bsTerm, "CurrentNValue", false, DataSourceUpdateMode.OnPropertyChanged);
            nudNValue.DataBindings.Add("Enabled", m_bsTerm, "EnableNValue", false, DataSourceUpdateMode.Never);

            m_bsRange.DataSource = ViewModel.DataRangeSettingViewModel.GoodsDataRangeSettingViewModel.GoodsRangeSettingViewModel.DataRangeSetting;
            nudSample.DataBindings.Add("Value", m_bsRange, "SampleValue", false, DataSourceUpdateMode.OnPropertyChanged);
            // rbSample is not bound itself; it sits in the same panel as rbDate, so the two stay
            // mutually exclusive and rbSample is checked whenever IsRangeDate is false.
            nudSample.DataBindings.Add("Enabled", rbSample, "Checked", false, DataSourceUpdateMode.Never);
            rbDate.DataBindings.Add("Checked", m_bsRange, "IsRangeDate", false, DataSourceUpdateMode.OnPropertyChanged);
            dtpStartDate.DataBindings.Add("Value", m_bsRange, "SampleStartDate", false, DataSourceUpdateMode.OnPropertyChanged);
            dtpStartDate.DataBindings.Add("Enabled", rbDate, "Checked", false, DataSourceUpdateMode.Never);
            ckbEnableEnd.DataBindings.Add("Checked", m_bsRange, "EnableSampleEndDate", false, DataSourceUpdateMode.OnPropertyChanged);
            ckbEnableEnd.DataBindings.Add("Enabled", rbDate, "Checked", false, DataSourceUpdateMode.Never);
            dtpEndDate.DataBindings.Add("Value", m_bsRange, "SampleEndDate", false, DataSourceUpdateMode.OnPropertyChanged);
            // The end-date picker's Enabled state comes from the model's IsEndDate rather than
            // directly from the checkbox, so the model decides how the start-date mode and the end
            // flag combine.
            dtpEndDate.DataBindings.Add("Enabled", m_bsRange, "IsEndDate", false, DataSourceUpdateMode.Never);

            m_bsChartData.DataSource = ViewModel.DataRangeSettingViewModel.KChartGoodsDataSetting;
            // Only this radio button is bound; its partner starts checked in the designer and is
            // unchecked by radio grouping when FormerRights becomes true.
            rbPreFormerRights.DataBindings.Add("Checked", m_bsChartData, "FormerRights", false, DataSourceUpdateMode.OnPropertyChanged);
            cmbKChartDataRange.DataSource = ViewModel.DataRangeSettingViewModel.KChartDataRanges;
            cmbKChartDataRange.DataBindings.Add("SelectedValue", m_bsChartData, "eKChartDataRange", false, DataSourceUpdateMode.OnPropertyChanged);
            ckbCCStart.DataBindings.Add("Checked", m_bsChartData, "EnableCC", false, DataSourceUpdateMode.OnPropertyChanged);

            rbKCutTradeTime.DataBindings.Add("Checked", m_bsChartData, "EnableKCutTradeTime", false, DataSourceUpdateMode.OnPropertyChanged);
            // The flag combo and show-end checkbox inside tlpKCutTradeTime are usable only while
            // trade-time cutting is selected.
            tlpKCutTradeTime.DataBindings.Add("Enabled", rbKCutTradeTime, "Checked", false, DataSourceUpdateMode.Never);

            cmbKCutTradeTimeFlag.DataSource = ViewModel.DataRangeSettingViewModel.KCutTradeTimeFlags;
            // The combo index is set before the SelectedIndexChanged handler is attached, so this
            // initial assignment does not write back to the model.
            ResetRadioButtons();

            cmbKCutTradeTimeFlag.SelectedIndexChanged += CmbKCutTradeTimeFlag_SelectedIndexChanged;
            ckbKCutShowEndTime.DataBindings.Add("Checked", m_bsChartData, "EnableKCutShowEndTime", false, DataSourceUpdateMode.OnPropertyChanged);

            m_bsTrade.DataSource = ViewModel.GoodsTradeSetting;
            cmbServiceCharge.DataSource = ViewModel.ServiceCharges;
            cmbServiceCharge.DataBindings.Add("SelectedValue", m_bsTrade, "CommissionFlag", false, DataSourceUpdateMode.OnPropertyChanged);
            nudServiceChargeValue.DataBindings.Add("Value", m_bsTrade, "CommissionOpen", false, DataSourceUpdateMode.OnPropertyChanged);
            nudCommissionCloseValue.DataBindings.Add("Value", m_bsTrade, "CommissionClose", false, DataSourceUpdateMode.OnPropertyChanged);
            nudCommissionCloseTodayValue.DataBindings.Add("Value", m_bsTrade, "CommissionCloseToday", false, DataSourceUpdateMode.OnPropertyChanged);
            // All three description labels show the same ServiceChargeDesc text, so changing the
            // fee mode relabels the open, close and close-today units together.
            lbServiceChargeDesc.DataBindings.Add("Text", m_bsTrade, "ServiceChargeDesc", false, DataSourceUpdateMode.Never);
            lbCommissionCloseDesc.DataBindings.Add("Text", m_bsTrade, "ServiceChargeDesc", false, DataSourceUpdateMode.Never);
            lbCommissionCloseTodayDesc.DataBindings.Add("Text", m_bsTrade, "ServiceChargeDesc", false, DataSourceUpdateMode.Never);

            cmbSlipPoint.DataSource = ViewModel.SlipPointTypes;
            cmbSlipPoint.DataBindings.Add("SelectedValue", m_bsTrade, "SlipPointMode", false, DataSourceUpdateMode.OnPropertyChanged);
            nudSlipPointValue.DataBindings.Add("Value", m_bsTrade, "SlipPointValue", false, DataSourceUpdateMode.OnPropertyChanged);
            lbSlipPointModeDesc.DataBindings.Add("Text", m_bsTrade, "SlipPointModeDesc", false, DataSourceUpdateMode.Never);

            m_bsUnitTrade.DataSource = ViewModel.UnitTradeSetting;

            // Raised before binding because the default Maximum of 100 would reject a larger
            // IniMargin value coming from the model.
            numIniMargin.Maximum = decimal.MaxValue;
            numIniMargin.DataBindings.Add("Value", m_bsUnitTrade, "IniMargin", false, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Uses the enum's numeric value as the item index, which requires the list items to be in
        /// enum order; for example a flag of 2 selects the third item.
        /// </summary>
        private void ResetRadioButtons()
        {
            cmbKCutTradeTimeFlag.SelectedIndex = (int)ViewModel.DataRangeSettingViewModel.KChartGoodsDataSetting.KCutTradeTimeFlag;

            RefreshShowEndEnable();
        }

        /// <summary>
        /// The show-end checkbox is enabled only for items after the first: index 0 disables it,
        /// and index 1 or higher enables it. The tooltip is then refreshed with the view model's
        /// text for the current flag.
        /// </summary>
        private void RefreshShowEndEnable()
        {
            ckbKCutShowEndTime.Enabled = cmbKCutTradeTimeFlag.SelectedIndex > 0;
            if (ViewModel != null)
            {
                toolTip1.SetToolTip(cmbKCutTradeTimeFlag, ViewModel.DataRangeSettingViewModel.GetKCutTradeTimeFlagTip());
            }
        }

        /// <summary>
        /// Ignores index -1, which occurs when the list is empty or the selection is cleared, and
        /// ignores events after Cleanup. Otherwise it writes the index back as the enum; for
        /// example index 1 becomes (EKCutTradeTimeFlag)1.
        /// </summary>
        private void CmbKCutTradeTimeFlag_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ViewModel == null || cmbKCutTradeTimeFlag.SelectedIndex < 0)
            {
                return;
            }

            ViewModel.DataRangeSettingViewModel.KChartGoodsDataSetting.KCutTradeTimeFlag = (EKCutTradeTimeFlag)cmbKCutTradeTimeFlag.SelectedIndex;

            RefreshShowEndEnable();
        }

        /// <summary>
        /// Makes the grid re-read the Tactics list after the view model changes it, because a plain
        /// list raises no change events.
        /// </summary>
        private void RefreshTacticItems()
        {
            m_bsTactic.CurrencyManager.Refresh();
        }

        /// <summary>
        /// Out-of-range indices, including -1 on an empty grid, are ignored. Setting CurrentCell
        /// raises CurrentCellChanged, which in turn updates the model's CurrentTactic.
        /// </summary>
        private void SetCurrentTactic(int nRowIndex)
        {
            if (nRowIndex >= 0 && nRowIndex < dgvTactic.RowCount)
            {
                dgvTactic.CurrentCell = dgvTactic.Rows[nRowIndex].Cells[0];
            }
        }

        private void btAddTactic_Click(object sender, EventArgs e)
        {
            if (ViewModel == null)
                return;
            ViewModel.AddFormulaCommand.Execute(null);
        }

        /// <summary>
        /// Refuses to close while the formula list is empty. Otherwise it copies the mode radio
        /// into IsBatchLayer, because that radio is not data-bound, and then sets the host form's
        /// DialogResult.
        /// </summary>
        private void btOK_Click(object sender, EventArgs e)
        {
            if (ViewModel.TacticsOnCreateUnitViewModel.Tactics.Count == 0)
            {
                MessageBox.Show("至少需要添加一个公式！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            ViewModel.IsBatchLayer = rbBatchLayer.Checked;

            this.FindForm().DialogResult = DialogResult.OK;
        }

        private void btCancel_Click(object sender, EventArgs e)
        {
            this.FindForm().DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Rebuilds SelectedTactics from scratch on every change. Rows whose index falls outside
        /// Tactics are skipped, and because the designer sets MultiSelect to false the list holds
        /// at most one item.
        /// </summary>
        private void dgvTactic_SelectionChanged(object sender, EventArgs e)
        {
            ViewModel.TacticsOnCreateUnitViewModel.SelectedTactics.Clear();
            foreach (var selectedItem in dgvTactic.SelectedRows)
            {
                if (!(selectedItem is DataGridViewRow))
                    continue;

                var selectedIndex = (selectedItem as DataGridViewRow).Index;
                if (selectedIndex < 0 || selectedIndex >= ViewModel.TacticsOnCreateUnitViewModel.Tactics.Count)
                    continue;

                ViewModel.TacticsOnCreateUnitViewModel.SelectedTactics.Add(ViewModel.TacticsOnCreateUnitViewModel.Tactics[selectedIndex]);
            }
        }

        private void dgvTactic_CurrentCellChanged(object sender, EventArgs e)
        {
            // The as-cast leaves CurrentTactic null when the binding source has no current item.
            ViewModel.TacticsOnCreateUnitViewModel.CurrentTactic = m_bsTactic.Current as StockFormularModel;
        }

        private void dgvTactic_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // Double-clicking any cell runs the same command as the parameter-settings menu item.
            tsmiParamSetting_Click(sender, e);
        }

        private void tsmiAddTactic_Click(object sender, EventArgs e)
        {
            ViewModel.TacticsOnCreateUnitViewModel.AppendTactticCommand.Execute(null);
        }

        private void tsmiParamSetting_Click(object sender, EventArgs e)
        {
            ViewModel.TacticsOnCreateUnitViewModel.ParamSettingCommand.Execute(null);
        }

        /// <summary>
        /// Also wired to the Delete button's Click in InitializeComponent, so both paths run the
        /// same delete command.
        /// </summary>
        private void tsmiRemoveTactic_Click(object sender, EventArgs e)
        {
            ViewModel.TacticsOnCreateUnitViewModel.DeleteTacticCommand.Execute(null);
        }

        private void tsmiTacticMoveUp_Click(object sender, EventArgs e)
        {
            ViewModel.TacticsOnCreateUnitViewModel.MoveUpCommand.Execute(null);
        }

        private void tsmiTacticMoveDown_Click(object sender, EventArgs e)
        {
            ViewModel.TacticsOnCreateUnitViewModel.MoveDownCommand.Execute(null);
        }

        private IContainer components = null;
        private ToolStripMenuItem tsmiParamSetting;
        private ToolStripMenuItem tsmiRemoveTactic;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem tsmiTacticMoveUp;
        private ToolStripMenuItem tsmiTacticMoveDown;
        private TableLayoutPanel tableLayoutPanel4;
        private TableLayoutPanel tableLayoutPanel1;
        private Button btOK;
        private Button btCancel;
        private Button btAddTactic;
        private ContextMenuStrip cmsTactic;
        private ToolStripMenuItem tsmiAddTactic;
        private DataGridView dgvTactic;
        private DataGridViewTextBoxColumn ColumnTacticCode;
        private DataGridViewTextBoxColumn ColumnParams;
        private GroupBox groupBox1;
        private Button btDelTactic;
        private GroupBox gbMode;
        private RadioButton rbBatchLayer;
        private RadioButton rbBatchUnit;
        private GroupBox groupBox2;
        private TableLayoutPanel tlpEnableService;
        private Label label2;
        private ComboBox cmbServiceCharge;
        private Label lbServiceChargeDesc;
        private NumericUpDown nudServiceChargeValue;
        private ComboBox cmbSlipPoint;
        private NumericUpDown nudSlipPointValue;
        private Label lbSlipPointModeDesc;
        private Label label9;
        private Label label3;
        private Label label10;
        private NumericUpDown numIniMargin;
        private Label label34;
        private TableLayoutPanel tableLayoutPanel5;
        private Label label4;
        private Label label8;
        private Label label5;
        private Label label6;
        private Label label7;
        private Label label11;
        private ComboBox cmbTerm;
        private NumericUpDown nudNValue;
        private TableLayoutPanel tableLayoutPanel6;
        private CheckBox ckbEnableEnd;
        private RadioButton rbSample;
        private RadioButton rbDate;
        private NumericUpDown nudSample;
        private DateTimePicker dtpStartDate;
        private DateTimePicker dtpEndDate;
        private TableLayoutPanel tableLayoutPanel7;
        private TableLayoutPanel tlpKCutTradeTime;
        private CheckBox ckbKCutShowEndTime;
        private ComboBox cmbKCutTradeTimeFlag;
        private RadioButton rbKCutNormalTime;
        private RadioButton rbKCutTradeTime;
        private RadioButton rbNoFormerRights;
        private RadioButton rbPreFormerRights;
        private ComboBox cmbKChartDataRange;
        private Label label12;
        private CheckBox ckbCCStart;
        private ToolTip toolTip1;
        private Label label1;
        private Label label13;
        private Label label14;
        private NumericUpDown nudCommissionCloseValue;
        private NumericUpDown nudCommissionCloseTodayValue;
        private Label lbCommissionCloseDesc;
        private Label lbCommissionCloseTodayDesc;

        /// <summary>
        /// Disposes only the designer container; the binding sources and view model are released
        /// separately through Cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out every control inside SuspendLayout and BeginInit blocks so that
        /// property changes do not trigger layout or value validation midway. The designer ranges
        /// bound the values the model can push: N value 1 to 86400, sample count 1 to 99999999 with
        /// a default of 1000, and fees up to 1000000000 with two decimals.
        /// </summary>
        private void InitializeComponent()
        {
            this.tsmiParamSetting = new ToolStripMenuItem();
            this.tsmiRemoveTactic = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsmiTacticMoveUp = new ToolStripMenuItem();
            this.tsmiTacticMoveDown = new ToolStripMenuItem();
            this.tsmiAddTactic = new ToolStripMenuItem();
            this.cmsTactic = new ContextMenuStrip();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.btAddTactic = new Button();
            this.tableLayoutPanel4 = new TableLayoutPanel();
            this.dgvTactic = new DataGridView();
            this.ColumnTacticCode = new DataGridViewTextBoxColumn();
            this.ColumnParams = new DataGridViewTextBoxColumn();
            this.gbMode = new GroupBox();
            this.rbBatchUnit = new RadioButton();
            this.rbBatchLayer = new RadioButton();
            this.groupBox2 = new GroupBox();
            this.tlpEnableService = new TableLayoutPanel();
            this.label2 = new Label();
            this.cmbServiceCharge = new ComboBox();
            this.label3 = new Label();
            this.nudServiceChargeValue = new NumericUpDown();
            this.lbServiceChargeDesc = new Label();
            this.label1 = new Label();
            this.label13 = new Label();
            this.label14 = new Label();
            this.nudCommissionCloseValue = new NumericUpDown();
            this.nudCommissionCloseTodayValue = new NumericUpDown();
            this.lbCommissionCloseDesc = new Label();
            this.lbCommissionCloseTodayDesc = new Label();
            this.label10 = new Label();
            this.label9 = new Label();
            this.cmbSlipPoint = new ComboBox();
            this.nudSlipPointValue = new NumericUpDown();
            this.lbSlipPointModeDesc = new Label();
            this.label34 = new Label();
            this.numIniMargin = new NumericUpDown();
            this.groupBox1 = new GroupBox();
            this.tableLayoutPanel5 = new TableLayoutPanel();
            this.label4 = new Label();
            this.label8 = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.label7 = new Label();
            this.label11 = new Label();
            this.cmbTerm = new ComboBox();
            this.nudNValue = new NumericUpDown();
            this.tableLayoutPanel6 = new TableLayoutPanel();
            this.ckbEnableEnd = new CheckBox();
            this.rbSample = new RadioButton();
            this.rbDate = new RadioButton();
            this.nudSample = new NumericUpDown();
            this.dtpStartDate = new DateTimePicker();
            this.dtpEndDate = new DateTimePicker();
            this.tableLayoutPanel7 = new TableLayoutPanel();
            this.tlpKCutTradeTime = new TableLayoutPanel();
            this.ckbKCutShowEndTime = new CheckBox();
            this.cmbKCutTradeTimeFlag = new ComboBox();
            this.rbKCutNormalTime = new RadioButton();
            this.rbKCutTradeTime = new RadioButton();
            this.rbNoFormerRights = new RadioButton();
            this.rbPreFormerRights = new RadioButton();
            this.cmbKChartDataRange = new ComboBox();
            this.label12 = new Label();
            this.ckbCCStart = new CheckBox();
            this.btCancel = new Button();
            this.btOK = new Button();
            this.btDelTactic = new Button();
            this.toolTip1 = new ToolTip();
            this.cmsTactic.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            ((ISupportInitialize)(this.dgvTactic)).BeginInit();
            this.gbMode.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tlpEnableService.SuspendLayout();
            ((ISupportInitialize)(this.nudServiceChargeValue)).BeginInit();
            ((ISupportInitialize)(this.nudCommissionCloseValue)).BeginInit();
            ((ISupportInitialize)(this.nudCommissionCloseTodayValue)).BeginInit();
            ((ISupportInitialize)(this.nudSlipPointValue)).BeginInit();
            ((ISupportInitialize)(this.numIniMargin)).BeginInit();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel5.SuspendLayout();
            ((ISupportInitialize)(this.nudNValue)).BeginInit();
            this.tableLayoutPanel6.SuspendLayout();
            ((ISupportInitialize)(this.nudSample)).BeginInit();
            this.tableLayoutPanel7.SuspendLayout();
            this.tlpKCutTradeTime.SuspendLayout();
            this.SuspendLayout();
            // 
            // tsmiParamSetting
            // 
            this.tsmiParamSetting.Name = "tsmiParamSetting";
            this.tsmiParamSetting.Size = new Size(124, 22);
            this.tsmiParamSetting.Text = "参数设置";
            this.tsmiParamSetting.Click += new EventHandler(this.tsmiParamSetting_Click);
            // 
            // tsmiRemoveTactic
            // 
            this.tsmiRemoveTactic.Name = "tsmiRemoveTactic";
            this.tsmiRemoveTactic.Size = new Size(124, 22);
            this.tsmiRemoveTactic.Text = "删除公式";
            this.tsmiRemoveTactic.Click += new EventHandler(this.tsmiRemoveTactic_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new Size(121, 6);
            // 
            // tsmiTacticMoveUp
            // 
            this.tsmiTacticMoveUp.Name = "tsmiTacticMoveUp";
            this.tsmiTacticMoveUp.Size = new Size(124, 22);
            this.tsmiTacticMoveUp.Text = "上移";
            this.tsmiTacticMoveUp.Click += new EventHandler(this.tsmiTacticMoveUp_Click);
            // 
            // tsmiTacticMoveDown
            // 
            this.tsmiTacticMoveDown.Name = "tsmiTacticMoveDown";
            this.tsmiTacticMoveDown.Size = new Size(124, 22);
            this.tsmiTacticMoveDown.Text = "下移";
            this.tsmiTacticMoveDown.Click += new EventHandler(this.tsmiTacticMoveDown_Click);
            // 
            // tsmiAddTactic
            // 
            this.tsmiAddTactic.Name = "tsmiAddTactic";
            this.tsmiAddTactic.Size = new Size(124, 22);
            this.tsmiAddTactic.Text = "添加公式";
            this.tsmiAddTactic.Click += new EventHandler(this.tsmiAddTactic_Click);
            // 
            // cmsTactic
            // 
            this.cmsTactic.Items.AddRange(new ToolStripItem[] {
                this.tsmiAddTactic,
                this.tsmiParamSetting,
                this.tsmiRemoveTactic,
                this.toolStripSeparator1,
                this.tsmiTacticMoveUp,
                this.tsmiTacticMoveDown});
            this.cmsTactic.Name = "cmsTactic";
            this.cmsTactic.Size = new Size(125, 120);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 4;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel1.Controls.Add(this.btAddTactic, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel4, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btCancel, 3, 1);
            this.tableLayoutPanel1.Controls.Add(this.btOK, 2, 1);
            this.tableLayoutPanel1.Controls.Add(this.btDelTactic, 1, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.Size = new Size(743, 430);
            this.tableLayoutPanel1.TabIndex = 1;
            // 
            // btAddTactic
            // 
            this.btAddTactic.Location = new Point(3, 397);
            this.btAddTactic.Margin = new Padding(3, 3, 7, 3);
            this.btAddTactic.Name = "btAddTactic";
            this.btAddTactic.Size = new Size(77, 25);
            this.btAddTactic.TabIndex = 2;
            this.btAddTactic.Text = "添加";
            this.btAddTactic.UseVisualStyleBackColor = true;
            this.btAddTactic.Click += new EventHandler(this.btAddTactic_Click);
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 2;
            this.tableLayoutPanel1.SetColumnSpan(this.tableLayoutPanel4, 4);
            this.tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel4.Controls.Add(this.dgvTactic, 0, 2);
            this.tableLayoutPanel4.Controls.Add(this.gbMode, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.groupBox2, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.groupBox1, 1, 1);
            this.tableLayoutPanel4.Dock = DockStyle.Fill;
            this.tableLayoutPanel4.Location = new Point(0, 0);
            this.tableLayoutPanel4.Margin = new Padding(0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 3;
            this.tableLayoutPanel4.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel4.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel4.Size = new Size(743, 394);
            this.tableLayoutPanel4.TabIndex = 4;
            // 
            // dgvTactic
            // 
            this.dgvTactic.Columns.AddRange(new DataGridViewColumn[] {
                this.ColumnTacticCode,
                this.ColumnParams});
            this.dgvTactic.ContextMenuStrip = this.cmsTactic;
            this.dgvTactic.Dock = DockStyle.Fill;
            this.dgvTactic.EnableHeadersVisualStyles = false;
            this.dgvTactic.Location = new Point(3, 220);
            this.dgvTactic.MultiSelect = false;
            this.dgvTactic.Name = "dgvTactic";
            this.dgvTactic.ReadOnly = true;
            this.dgvTactic.RowHeadersWidth = 20;
            this.dgvTactic.RowHeadersWidthSizeMode = DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            this.dgvTactic.RowTemplate.Height = 23;
            this.dgvTactic.ScrollBars = ScrollBars.Vertical;
            this.dgvTactic.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dgvTactic.Size = new Size(365, 171);
            this.dgvTactic.TabIndex = 3;
            this.dgvTactic.CellDoubleClick += new DataGridViewCellEventHandler(this.dgvTactic_CellDoubleClick);
            this.dgvTactic.CurrentCellChanged += new EventHandler(this.dgvTactic_CurrentCellChanged);
            this.dgvTactic.SelectionChanged += new EventHandler(this.dgvTactic_SelectionChanged);
            // 
            // ColumnTacticCode
            // 
            this.ColumnTacticCode.DataPropertyName = "Code";
            this.ColumnTacticCode.HeaderText = "公式名称";
            this.ColumnTacticCode.Name = "ColumnTacticCode";
            this.ColumnTacticCode.ReadOnly = true;
            this.ColumnTacticCode.Width = 145;
            // 
            // ColumnParams
            // 
            this.ColumnParams.DataPropertyName = "ParamDesc";
            this.ColumnParams.HeaderText = "参数列表";
            this.ColumnParams.Name = "ColumnParams";
            this.ColumnParams.ReadOnly = true;
            this.ColumnParams.Width = 145;
            // 
            // gbMode
            // 
            this.gbMode.Controls.Add(this.rbBatchUnit);
            this.gbMode.Controls.Add(this.rbBatchLayer);
            this.gbMode.Dock = DockStyle.Top;
            this.gbMode.Location = new Point(379, 3);
            this.gbMode.Margin = new Padding(8, 3, 8, 3);
            this.gbMode.Name = "gbMode";
            this.gbMode.Size = new Size(356, 56);
            this.gbMode.TabIndex = 6;
            this.gbMode.TabStop = false;
            this.gbMode.Text = "数据源方式";
            // 
            // rbBatchUnit
            // 
            this.rbBatchUnit.AutoSize = true;
            this.rbBatchUnit.Checked = true;
            this.rbBatchUnit.Location = new Point(9, 26);
            this.rbBatchUnit.Name = "rbBatchUnit";
            this.rbBatchUnit.Size = new Size(47, 16);
            this.rbBatchUnit.TabIndex = 0;
            this.rbBatchUnit.TabStop = true;
            this.rbBatchUnit.Text = "批量";
            this.rbBatchUnit.UseVisualStyleBackColor = true;
            // 
            // rbBatchLayer
            // 
            this.rbBatchLayer.AutoSize = true;
            this.rbBatchLayer.Location = new Point(74, 26);
            this.rbBatchLayer.Name = "rbBatchLayer";
            this.rbBatchLayer.Size = new Size(47, 16);
            this.rbBatchLayer.TabIndex = 1;
            this.rbBatchLayer.TabStop = true;
            this.rbBatchLayer.Text = "叠加";
            this.rbBatchLayer.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tlpEnableService);
            this.groupBox2.Location = new Point(3, 3);
            this.groupBox2.Name = "groupBox2";
            this.tableLayoutPanel4.SetRowSpan(this.groupBox2, 2);
            this.groupBox2.Size = new Size(365, 211);
            this.groupBox2.TabIndex = 7;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "交易设置";
            // 
            // tlpEnableService
            // 
            this.tlpEnableService.ColumnCount = 6;
            this.tlpEnableService.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 24F));
            this.tlpEnableService.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 9F));
            this.tlpEnableService.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 24F));
            this.tlpEnableService.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 9F));
            this.tlpEnableService.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 24F));
            this.tlpEnableService.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 10F));
            this.tlpEnableService.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tlpEnableService.Controls.Add(this.label2, 0, 1);
            this.tlpEnableService.Controls.Add(this.cmbServiceCharge, 1, 1);
            this.tlpEnableService.Controls.Add(this.label3, 0, 0);
            this.tlpEnableService.Controls.Add(this.nudServiceChargeValue, 0, 3);
            this.tlpEnableService.Controls.Add(this.lbServiceChargeDesc, 1, 3);
            this.tlpEnableService.Controls.Add(this.label1, 0, 2);
            this.tlpEnableService.Controls.Add(this.label13, 2, 2);
            this.tlpEnableService.Controls.Add(this.label14, 4, 2);
            this.tlpEnableService.Controls.Add(this.nudCommissionCloseValue, 2, 3);
            this.tlpEnableService.Controls.Add(this.nudCommissionCloseTodayValue, 4, 3);
            this.tlpEnableService.Controls.Add(this.lbCommissionCloseDesc, 3, 3);
            this.tlpEnableService.Controls.Add(this.lbCommissionCloseTodayDesc, 5, 3);
            this.tlpEnableService.Controls.Add(this.label10, 0, 4);
            this.tlpEnableService.Controls.Add(this.label9, 0, 5);
            this.tlpEnableService.Controls.Add(this.cmbSlipPoint, 1, 5);
            this.tlpEnableService.Controls.Add(this.nudSlipPointValue, 4, 5);
            this.tlpEnableService.Controls.Add(this.lbSlipPointModeDesc, 5, 5);
            this.tlpEnableService.Controls.Add(this.label34, 0, 6);
            this.tlpEnableService.Controls.Add(this.numIniMargin, 1, 6);
            this.tlpEnableService.Dock = DockStyle.Fill;
            this.tlpEnableService.Location = new Point(3, 17);
            this.tlpEnableService.Margin = new Padding(0, 0, 0, 2);
            this.tlpEnableService.Name = "tlpEnableService";
            this.tlpEnableService.RowCount = 7;
            this.tlpEnableService.RowStyles.Add(new RowStyle(SizeType.Percent, 14.28572F));
            this.tlpEnableService.RowStyles.Add(new RowStyle(SizeType.Percent, 14.28572F));
            this.tlpEnableService.RowStyles.Add(new RowStyle(SizeType.Percent, 14.28572F));
            this.tlpEnableService.RowStyles.Add(new RowStyle(SizeType.Percent, 14.28572F));
            this.tlpEnableService.RowStyles.Add(new RowStyle(SizeType.Percent, 14.28572F));
            this.tlpEnableService.RowStyles.Add(new RowStyle(SizeType.Percent, 14.28572F));
            this.tlpEnableService.RowStyles.Add(new RowStyle(SizeType.Percent, 14.28572F));
            this.tlpEnableService.Size = new Size(359, 191);
            this.tlpEnableService.TabIndex = 5;
            // 
            // label2
            // 
            this.label2.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label2.AutoSize = true;
            this.label2.Location = new Point(3, 30);
            this.label2.Margin = new Padding(3);
            this.label2.Name = "label2";
            this.label2.Size = new Size(65, 21);
            this.label2.TabIndex = 7;
            this.label2.Text = "费率方式：";
            this.label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // cmbServiceCharge
            // 
            this.tlpEnableService.SetColumnSpan(this.cmbServiceCharge, 4);
            this.cmbServiceCharge.DisplayMember = "Value";
            this.cmbServiceCharge.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbServiceCharge.FormattingEnabled = true;
            this.cmbServiceCharge.Location = new Point(89, 30);
            this.cmbServiceCharge.Name = "cmbServiceCharge";
            this.cmbServiceCharge.Size = new Size(194, 20);
            this.cmbServiceCharge.TabIndex = 0;
            this.cmbServiceCharge.ValueMember = "Key";
            // 
            // label3
            // 
            this.label3.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label3.AutoSize = true;
            this.tlpEnableService.SetColumnSpan(this.label3, 2);
            this.label3.Location = new Point(3, 3);
            this.label3.Margin = new Padding(3);
            this.label3.Name = "label3";
            this.label3.Size = new Size(77, 21);
            this.label3.TabIndex = 22;
            this.label3.Text = "手续费设置：";
            this.label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // nudServiceChargeValue
            // 
            this.nudServiceChargeValue.DecimalPlaces = 2;
            this.nudServiceChargeValue.Location = new Point(3, 84);
            this.nudServiceChargeValue.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
            this.nudServiceChargeValue.Name = "nudServiceChargeValue";
            this.nudServiceChargeValue.Size = new Size(71, 21);
            this.nudServiceChargeValue.TabIndex = 1;
            this.nudServiceChargeValue.TextAlign = HorizontalAlignment.Right;
            // 
            // lbServiceChargeDesc
            // 
            this.lbServiceChargeDesc.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.lbServiceChargeDesc.AutoSize = true;
            this.lbServiceChargeDesc.Location = new Point(86, 81);
            this.lbServiceChargeDesc.Margin = new Padding(0);
            this.lbServiceChargeDesc.Name = "lbServiceChargeDesc";
            this.lbServiceChargeDesc.Size = new Size(17, 27);
            this.lbServiceChargeDesc.TabIndex = 13;
            this.lbServiceChargeDesc.Text = "%%";
            this.lbServiceChargeDesc.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label1.AutoSize = true;
            this.label1.Location = new Point(3, 57);
            this.label1.Margin = new Padding(3);
            this.label1.Name = "label1";
            this.label1.Size = new Size(65, 21);
            this.label1.TabIndex = 24;
            this.label1.Text = "开仓手续费";
            this.label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label13
            // 
            this.label13.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label13.AutoSize = true;
            this.label13.Location = new Point(121, 57);
            this.label13.Margin = new Padding(3);
            this.label13.Name = "label13";
            this.label13.Size = new Size(65, 21);
            this.label13.TabIndex = 25;
            this.label13.Text = "平仓手续费";
            this.label13.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label14
            // 
            this.label14.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label14.AutoSize = true;
            this.label14.Location = new Point(239, 57);
            this.label14.Margin = new Padding(3);
            this.label14.Name = "label14";
            this.label14.Size = new Size(65, 21);
            this.label14.TabIndex = 26;
            this.label14.Text = "平今手续费";
            this.label14.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // nudCommissionCloseValue
            // 
            this.nudCommissionCloseValue.DecimalPlaces = 2;
            this.nudCommissionCloseValue.Location = new Point(121, 84);
            this.nudCommissionCloseValue.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
            this.nudCommissionCloseValue.Name = "nudCommissionCloseValue";
            this.nudCommissionCloseValue.Size = new Size(71, 21);
            this.nudCommissionCloseValue.TabIndex = 27;
            this.nudCommissionCloseValue.TextAlign = HorizontalAlignment.Right;
            // 
            // nudCommissionCloseTodayValue
            // 
            this.nudCommissionCloseTodayValue.DecimalPlaces = 2;
            this.nudCommissionCloseTodayValue.Location = new Point(239, 84);
            this.nudCommissionCloseTodayValue.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
            this.nudCommissionCloseTodayValue.Name = "nudCommissionCloseTodayValue";
            this.nudCommissionCloseTodayValue.Size = new Size(71, 21);
            this.nudCommissionCloseTodayValue.TabIndex = 28;
            this.nudCommissionCloseTodayValue.TextAlign = HorizontalAlignment.Right;
            // 
            // lbCommissionCloseDesc
            // 
            this.lbCommissionCloseDesc.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.lbCommissionCloseDesc.AutoSize = true;
            this.lbCommissionCloseDesc.Location = new Point(204, 81);
            this.lbCommissionCloseDesc.Margin = new Padding(0);
            this.lbCommissionCloseDesc.Name = "lbCommissionCloseDesc";
            this.lbCommissionCloseDesc.Size = new Size(17, 27);
            this.lbCommissionCloseDesc.TabIndex = 29;
            this.lbCommissionCloseDesc.Text = "%%";
            this.lbCommissionCloseDesc.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // lbCommissionCloseTodayDesc
            // 
            this.lbCommissionCloseTodayDesc.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.lbCommissionCloseTodayDesc.AutoSize = true;
            this.lbCommissionCloseTodayDesc.Location = new Point(322, 81);
            this.lbCommissionCloseTodayDesc.Margin = new Padding(0);
            this.lbCommissionCloseTodayDesc.Name = "lbCommissionCloseTodayDesc";
            this.lbCommissionCloseTodayDesc.Size = new Size(17, 27);
            this.lbCommissionCloseTodayDesc.TabIndex = 30;
            this.lbCommissionCloseTodayDesc.Text = "%%";
            this.lbCommissionCloseTodayDesc.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label10
            // 
            this.label10.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label10.AutoSize = true;
            this.label10.Location = new Point(3, 111);
            this.label10.Margin = new Padding(3);
            this.label10.Name = "label10";
            this.label10.Size = new Size(65, 21);
            this.label10.TabIndex = 23;
            this.label10.Text = "滑点设置：";
            this.label10.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label9
            // 
            this.label9.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label9.AutoSize = true;
            this.label9.Location = new Point(3, 138);
            this.label9.Margin = new Padding(3);
            this.label9.Name = "label9";
            this.label9.Size = new Size(65, 21);
            this.label9.TabIndex = 19;
            this.label9.Text = "收费方向：";
            this.label9.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // cmbSlipPoint
            // 
            this.tlpEnableService.SetColumnSpan(this.cmbSlipPoint, 3);
            this.cmbSlipPoint.DisplayMember = "Value";
            this.cmbSlipPoint.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSlipPoint.FormattingEnabled = true;
            this.cmbSlipPoint.Location = new Point(89, 138);
            this.cmbSlipPoint.Name = "cmbSlipPoint";
            this.cmbSlipPoint.Size = new Size(138, 20);
            this.cmbSlipPoint.TabIndex = 16;
            this.cmbSlipPoint.ValueMember = "Key";
            // 
            // nudSlipPointValue
            // 
            this.nudSlipPointValue.Location = new Point(239, 138);
            this.nudSlipPointValue.Maximum = new decimal(new int[] { 99999999, 0, 0, 0 });
            this.nudSlipPointValue.Name = "nudSlipPointValue";
            this.nudSlipPointValue.Size = new Size(68, 21);
            this.nudSlipPointValue.TabIndex = 17;
            this.nudSlipPointValue.TextAlign = HorizontalAlignment.Right;
            // 
            // lbSlipPointModeDesc
            // 
            this.lbSlipPointModeDesc.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.lbSlipPointModeDesc.AutoSize = true;
            this.lbSlipPointModeDesc.Location = new Point(322, 135);
            this.lbSlipPointModeDesc.Margin = new Padding(0);
            this.lbSlipPointModeDesc.Name = "lbSlipPointModeDesc";
            this.lbSlipPointModeDesc.Size = new Size(17, 27);
            this.lbSlipPointModeDesc.TabIndex = 18;
            this.lbSlipPointModeDesc.Text = "元";
            this.lbSlipPointModeDesc.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label34
            // 
            this.label34.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label34.AutoSize = true;
            this.label34.Location = new Point(3, 165);
            this.label34.Margin = new Padding(3);
            this.label34.Name = "label34";
            this.label34.Size = new Size(65, 23);
            this.label34.TabIndex = 22;
            this.label34.Text = "初始资金：";
            this.label34.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // numIniMargin
            // 
            this.tlpEnableService.SetColumnSpan(this.numIniMargin, 5);
            this.numIniMargin.Location = new Point(89, 165);
            this.numIniMargin.Name = "numIniMargin";
            this.numIniMargin.Size = new Size(159, 21);
            this.numIniMargin.TabIndex = 23;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.tableLayoutPanel5);
            this.groupBox1.Dock = DockStyle.Left;
            this.groupBox1.Location = new Point(379, 65);
            this.groupBox1.Margin = new Padding(8, 3, 8, 3);
            this.groupBox1.Name = "groupBox1";
            this.tableLayoutPanel4.SetRowSpan(this.groupBox1, 2);
            this.groupBox1.Size = new Size(356, 326);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "周期范围";
            // 
            // tableLayoutPanel5
            // 
            this.tableLayoutPanel5.ColumnCount = 6;
            this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel5.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel5.Controls.Add(this.label4, 0, 7);
            this.tableLayoutPanel5.Controls.Add(this.label8, 4, 0);
            this.tableLayoutPanel5.Controls.Add(this.label5, 0, 0);
            this.tableLayoutPanel5.Controls.Add(this.label6, 0, 1);
            this.tableLayoutPanel5.Controls.Add(this.label7, 0, 3);
            this.tableLayoutPanel5.Controls.Add(this.label11, 0, 5);
            this.tableLayoutPanel5.Controls.Add(this.cmbTerm, 1, 0);
            this.tableLayoutPanel5.Controls.Add(this.nudNValue, 5, 0);
            this.tableLayoutPanel5.Controls.Add(this.tableLayoutPanel6, 1, 1);
            this.tableLayoutPanel5.Controls.Add(this.tableLayoutPanel7, 3, 4);
            this.tableLayoutPanel5.Controls.Add(this.rbNoFormerRights, 0, 4);
            this.tableLayoutPanel5.Controls.Add(this.rbPreFormerRights, 2, 4);
            this.tableLayoutPanel5.Controls.Add(this.cmbKChartDataRange, 0, 6);
            this.tableLayoutPanel5.Controls.Add(this.label12, 3, 3);
            this.tableLayoutPanel5.Controls.Add(this.ckbCCStart, 2, 7);
            this.tableLayoutPanel5.Dock = DockStyle.Fill;
            this.tableLayoutPanel5.Location = new Point(3, 17);
            this.tableLayoutPanel5.Margin = new Padding(0);
            this.tableLayoutPanel5.Name = "tableLayoutPanel5";
            this.tableLayoutPanel5.RowCount = 9;
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Absolute, 26F));
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Absolute, 100F));
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel5.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel5.Size = new Size(350, 306);
            this.tableLayoutPanel5.TabIndex = 1;
            // 
            // label4
            // 
            this.label4.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label4.AutoSize = true;
            this.label4.Location = new Point(3, 237);
            this.label4.Margin = new Padding(3, 2, 3, 2);
            this.label4.Name = "label4";
            this.label4.Size = new Size(65, 28);
            this.label4.TabIndex = 12;
            this.label4.Text = "  CC数据：";
            this.label4.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label8
            // 
            this.label8.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label8.AutoSize = true;
            this.label8.Location = new Point(180, 0);
            this.label8.Margin = new Padding(3, 0, 0, 0);
            this.label8.Name = "label8";
            this.label8.Size = new Size(41, 27);
            this.label8.TabIndex = 6;
            this.label8.Text = " N值：";
            this.label8.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label5.AutoSize = true;
            this.label5.Location = new Point(3, 0);
            this.label5.Name = "label5";
            this.label5.Size = new Size(65, 27);
            this.label5.TabIndex = 1;
            this.label5.Text = "周期设置：";
            this.label5.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label6.AutoSize = true;
            this.label6.Location = new Point(3, 27);
            this.label6.Name = "label6";
            this.label6.Size = new Size(65, 26);
            this.label6.TabIndex = 2;
            this.label6.Text = "范围设置：";
            this.label6.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label7
            // 
            this.label7.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label7.AutoSize = true;
            this.label7.Location = new Point(3, 153);
            this.label7.Name = "label7";
            this.label7.Size = new Size(65, 12);
            this.label7.TabIndex = 3;
            this.label7.Text = "复权方式：";
            this.label7.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label11
            // 
            this.label11.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label11.AutoSize = true;
            this.label11.Location = new Point(3, 195);
            this.label11.Margin = new Padding(3, 6, 3, 2);
            this.label11.Name = "label11";
            this.label11.Size = new Size(65, 12);
            this.label11.TabIndex = 4;
            this.label11.Text = "数据范围：";
            this.label11.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // cmbTerm
            // 
            this.tableLayoutPanel5.SetColumnSpan(this.cmbTerm, 3);
            this.cmbTerm.DisplayMember = "Value";
            this.cmbTerm.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbTerm.FormattingEnabled = true;
            this.cmbTerm.Location = new Point(74, 3);
            this.cmbTerm.Name = "cmbTerm";
            this.cmbTerm.Size = new Size(100, 20);
            this.cmbTerm.TabIndex = 0;
            this.cmbTerm.ValueMember = "Key";
            // 
            // nudNValue
            // 
            this.nudNValue.Location = new Point(224, 3);
            this.nudNValue.Maximum = new decimal(new int[] { 86400, 0, 0, 0 });
            this.nudNValue.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudNValue.Name = "nudNValue";
            this.nudNValue.Size = new Size(64, 21);
            this.nudNValue.TabIndex = 1;
            this.nudNValue.TextAlign = HorizontalAlignment.Right;
            this.nudNValue.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // tableLayoutPanel6
            // 
            this.tableLayoutPanel6.ColumnCount = 2;
            this.tableLayoutPanel5.SetColumnSpan(this.tableLayoutPanel6, 5);
            this.tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle());
            this.tableLayoutPanel6.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel6.Controls.Add(this.ckbEnableEnd, 0, 2);
            this.tableLayoutPanel6.Controls.Add(this.rbSample, 0, 0);
            this.tableLayoutPanel6.Controls.Add(this.rbDate, 0, 1);
            this.tableLayoutPanel6.Controls.Add(this.nudSample, 1, 0);
            this.tableLayoutPanel6.Controls.Add(this.dtpStartDate, 1, 1);
            this.tableLayoutPanel6.Controls.Add(this.dtpEndDate, 1, 3);
            this.tableLayoutPanel6.Dock = DockStyle.Fill;
            this.tableLayoutPanel6.Location = new Point(71, 27);
            this.tableLayoutPanel6.Margin = new Padding(0);
            this.tableLayoutPanel6.Name = "tableLayoutPanel6";
            this.tableLayoutPanel6.RowCount = 4;
            this.tableLayoutPanel5.SetRowSpan(this.tableLayoutPanel6, 2);
            this.tableLayoutPanel6.RowStyles.Add(new RowStyle(SizeType.Absolute, 27F));
            this.tableLayoutPanel6.RowStyles.Add(new RowStyle(SizeType.Absolute, 27F));
            this.tableLayoutPanel6.RowStyles.Add(new RowStyle(SizeType.Absolute, 27F));
            this.tableLayoutPanel6.RowStyles.Add(new RowStyle(SizeType.Absolute, 27F));
            this.tableLayoutPanel6.Size = new Size(279, 126);
            this.tableLayoutPanel6.TabIndex = 11;
            // 
            // ckbEnableEnd
            // 
            this.ckbEnableEnd.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.ckbEnableEnd.AutoSize = true;
            this.tableLayoutPanel6.SetColumnSpan(this.ckbEnableEnd, 2);
            this.ckbEnableEnd.Location = new Point(23, 57);
            this.ckbEnableEnd.Margin = new Padding(23, 3, 3, 3);
            this.ckbEnableEnd.Name = "ckbEnableEnd";
            this.ckbEnableEnd.Size = new Size(144, 21);
            this.ckbEnableEnd.TabIndex = 4;
            this.ckbEnableEnd.Text = "结束日期(不更新行情)";
            this.ckbEnableEnd.UseVisualStyleBackColor = true;
            // 
            // rbSample
            // 
            this.rbSample.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.rbSample.AutoSize = true;
            this.rbSample.Checked = true;
            this.rbSample.Location = new Point(3, 3);
            this.rbSample.Name = "rbSample";
            this.rbSample.Size = new Size(59, 21);
            this.rbSample.TabIndex = 0;
            this.rbSample.TabStop = true;
            this.rbSample.Text = "样本数";
            this.rbSample.UseVisualStyleBackColor = true;
            // 
            // rbDate
            // 
            this.rbDate.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.rbDate.AutoSize = true;
            this.rbDate.Location = new Point(3, 30);
            this.rbDate.Name = "rbDate";
            this.rbDate.Size = new Size(71, 21);
            this.rbDate.TabIndex = 2;
            this.rbDate.Text = "起始日期";
            this.rbDate.UseVisualStyleBackColor = true;
            // 
            // nudSample
            // 
            this.nudSample.Location = new Point(80, 3);
            this.nudSample.Maximum = new decimal(new int[] { 99999999, 0, 0, 0 });
            this.nudSample.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.nudSample.Name = "nudSample";
            this.nudSample.Size = new Size(160, 21);
            this.nudSample.TabIndex = 1;
            this.nudSample.TextAlign = HorizontalAlignment.Right;
            this.nudSample.Value = new decimal(new int[] { 1000, 0, 0, 0 });
            // 
            // dtpStartDate
            // 
            this.dtpStartDate.CustomFormat = "yyyy/MM/dd HH:mm:ss";
            this.dtpStartDate.Format = DateTimePickerFormat.Custom;
            this.dtpStartDate.Location = new Point(80, 30);
            this.dtpStartDate.Name = "dtpStartDate";
            this.dtpStartDate.Size = new Size(160, 21);
            this.dtpStartDate.TabIndex = 3;
            // 
            // dtpEndDate
            // 
            this.dtpEndDate.CustomFormat = "yyyy/MM/dd HH:mm:ss";
            this.dtpEndDate.Format = DateTimePickerFormat.Custom;
            this.dtpEndDate.Location = new Point(80, 84);
            this.dtpEndDate.Name = "dtpEndDate";
            this.dtpEndDate.Size = new Size(160, 21);
            this.dtpEndDate.TabIndex = 5;
            // 
            // tableLayoutPanel7
            // 
            this.tableLayoutPanel7.ColumnCount = 1;
            this.tableLayoutPanel5.SetColumnSpan(this.tableLayoutPanel7, 3);
            this.tableLayoutPanel7.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel7.Controls.Add(this.tlpKCutTradeTime, 0, 2);
            this.tableLayoutPanel7.Controls.Add(this.rbKCutNormalTime, 0, 0);
            this.tableLayoutPanel7.Controls.Add(this.rbKCutTradeTime, 0, 1);
            this.tableLayoutPanel7.Dock = DockStyle.Fill;
            this.tableLayoutPanel7.Location = new Point(180, 165);
            this.tableLayoutPanel7.Margin = new Padding(30, 0, 0, 0);
            this.tableLayoutPanel7.Name = "tableLayoutPanel7";
            this.tableLayoutPanel7.RowCount = 3;
            this.tableLayoutPanel5.SetRowSpan(this.tableLayoutPanel7, 5);
            this.tableLayoutPanel7.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel7.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel7.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel7.Size = new Size(170, 141);
            this.tableLayoutPanel7.TabIndex = 16;
            // 
            // tlpKCutTradeTime
            // 
            this.tlpKCutTradeTime.ColumnCount = 1;
            this.tlpKCutTradeTime.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tlpKCutTradeTime.Controls.Add(this.ckbKCutShowEndTime, 0, 1);
            this.tlpKCutTradeTime.Controls.Add(this.cmbKCutTradeTimeFlag, 0, 0);
            this.tlpKCutTradeTime.Dock = DockStyle.Fill;
            this.tlpKCutTradeTime.Location = new Point(20, 44);
            this.tlpKCutTradeTime.Margin = new Padding(20, 0, 0, 0);
            this.tlpKCutTradeTime.Name = "tlpKCutTradeTime";
            this.tlpKCutTradeTime.RowCount = 2;
            this.tlpKCutTradeTime.RowStyles.Add(new RowStyle());
            this.tlpKCutTradeTime.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tlpKCutTradeTime.Size = new Size(150, 97);
            this.tlpKCutTradeTime.TabIndex = 12;
            // 
            // ckbKCutShowEndTime
            // 
            this.ckbKCutShowEndTime.AutoSize = true;
            this.ckbKCutShowEndTime.Location = new Point(13, 29);
            this.ckbKCutShowEndTime.Margin = new Padding(13, 3, 3, 3);
            this.ckbKCutShowEndTime.Name = "ckbKCutShowEndTime";
            this.ckbKCutShowEndTime.Size = new Size(96, 16);
            this.ckbKCutShowEndTime.TabIndex = 3;
            this.ckbKCutShowEndTime.Text = "应用结束时间";
            this.ckbKCutShowEndTime.UseVisualStyleBackColor = true;
            // 
            // cmbKCutTradeTimeFlag
            // 
            this.cmbKCutTradeTimeFlag.DisplayMember = "Value";
            this.cmbKCutTradeTimeFlag.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbKCutTradeTimeFlag.FormattingEnabled = true;
            this.cmbKCutTradeTimeFlag.Location = new Point(3, 3);
            this.cmbKCutTradeTimeFlag.Name = "cmbKCutTradeTimeFlag";
            this.cmbKCutTradeTimeFlag.Size = new Size(120, 20);
            this.cmbKCutTradeTimeFlag.TabIndex = 4;
            this.cmbKCutTradeTimeFlag.ValueMember = "Key";
            // 
            // rbKCutNormalTime
            // 
            this.rbKCutNormalTime.AutoSize = true;
            this.rbKCutNormalTime.Checked = true;
            this.rbKCutNormalTime.Location = new Point(3, 3);
            this.rbKCutNormalTime.Name = "rbKCutNormalTime";
            this.rbKCutNormalTime.Size = new Size(71, 16);
            this.rbKCutNormalTime.TabIndex = 0;
            this.rbKCutNormalTime.TabStop = true;
            this.rbKCutNormalTime.Text = "自然时间";
            this.rbKCutNormalTime.UseVisualStyleBackColor = true;
            // 
            // rbKCutTradeTime
            // 
            this.rbKCutTradeTime.AutoSize = true;
            this.rbKCutTradeTime.Location = new Point(3, 25);
            this.rbKCutTradeTime.Name = "rbKCutTradeTime";
            this.rbKCutTradeTime.Size = new Size(71, 16);
            this.rbKCutTradeTime.TabIndex = 1;
            this.rbKCutTradeTime.Text = "交易时间";
            this.rbKCutTradeTime.UseVisualStyleBackColor = true;
            // 
            // rbNoFormerRights
            // 
            this.rbNoFormerRights.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.rbNoFormerRights.AutoSize = true;
            this.rbNoFormerRights.Checked = true;
            this.tableLayoutPanel5.SetColumnSpan(this.rbNoFormerRights, 2);
            this.rbNoFormerRights.Location = new Point(23, 170);
            this.rbNoFormerRights.Margin = new Padding(23, 5, 3, 3);
            this.rbNoFormerRights.Name = "rbNoFormerRights";
            this.rbNoFormerRights.Size = new Size(59, 16);
            this.rbNoFormerRights.TabIndex = 2;
            this.rbNoFormerRights.TabStop = true;
            this.rbNoFormerRights.Text = "不复权";
            this.rbNoFormerRights.UseVisualStyleBackColor = true;
            // 
            // rbPreFormerRights
            // 
            this.rbPreFormerRights.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.rbPreFormerRights.AutoSize = true;
            this.rbPreFormerRights.Location = new Point(88, 170);
            this.rbPreFormerRights.Margin = new Padding(3, 5, 3, 3);
            this.rbPreFormerRights.Name = "rbPreFormerRights";
            this.rbPreFormerRights.Size = new Size(59, 16);
            this.rbPreFormerRights.TabIndex = 3;
            this.rbPreFormerRights.Text = "后复权";
            this.rbPreFormerRights.UseVisualStyleBackColor = true;
            // 
            // cmbKChartDataRange
            // 
            this.tableLayoutPanel5.SetColumnSpan(this.cmbKChartDataRange, 3);
            this.cmbKChartDataRange.DisplayMember = "Value";
            this.cmbKChartDataRange.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbKChartDataRange.FormattingEnabled = true;
            this.cmbKChartDataRange.Location = new Point(23, 212);
            this.cmbKChartDataRange.Margin = new Padding(23, 3, 3, 3);
            this.cmbKChartDataRange.Name = "cmbKChartDataRange";
            this.cmbKChartDataRange.Size = new Size(118, 20);
            this.cmbKChartDataRange.TabIndex = 4;
            this.cmbKChartDataRange.ValueMember = "Key";
            // 
            // label12
            // 
            this.label12.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.label12.AutoSize = true;
            this.tableLayoutPanel5.SetColumnSpan(this.label12, 3);
            this.label12.Location = new Point(163, 153);
            this.label12.Margin = new Padding(13, 0, 3, 0);
            this.label12.Name = "label12";
            this.label12.Size = new Size(65, 12);
            this.label12.TabIndex = 15;
            this.label12.Text = "分割方式：";
            this.label12.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // ckbCCStart
            // 
            this.ckbCCStart.AutoSize = true;
            this.ckbCCStart.Location = new Point(88, 243);
            this.ckbCCStart.Margin = new Padding(3, 8, 3, 8);
            this.ckbCCStart.Name = "ckbCCStart";
            this.ckbCCStart.Size = new Size(48, 16);
            this.ckbCCStart.TabIndex = 13;
            this.ckbCCStart.Text = "启用";
            this.ckbCCStart.UseVisualStyleBackColor = true;
            // 
            // btCancel
            // 
            this.btCancel.Location = new Point(659, 397);
            this.btCancel.Margin = new Padding(0, 3, 7, 8);
            this.btCancel.Name = "btCancel";
            this.btCancel.Size = new Size(77, 25);
            this.btCancel.TabIndex = 1;
            this.btCancel.Text = "取消(&C)";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new EventHandler(this.btCancel_Click);
            // 
            // btOK
            // 
            this.btOK.Location = new Point(574, 397);
            this.btOK.Margin = new Padding(3, 3, 8, 3);
            this.btOK.Name = "btOK";
            this.btOK.Size = new Size(77, 25);
            this.btOK.TabIndex = 0;
            this.btOK.Text = "确定(&O)";
            this.btOK.UseVisualStyleBackColor = true;
            this.btOK.Click += new EventHandler(this.btOK_Click);
            // 
            // btDelTactic
            // 
            this.btDelTactic.Location = new Point(90, 397);
            this.btDelTactic.Name = "btDelTactic";
            this.btDelTactic.Size = new Size(77, 25);
            this.btDelTactic.TabIndex = 5;
            this.btDelTactic.Text = "删除";
            this.btDelTactic.UseVisualStyleBackColor = true;
            this.btDelTactic.Click += new EventHandler(this.tsmiRemoveTactic_Click);
            // 
            // ReportCreator
            // 
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ReportCreator";
            this.Size = new Size(743, 430);
            this.cmsTactic.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            ((ISupportInitialize)(this.dgvTactic)).EndInit();
            this.gbMode.ResumeLayout(false);
            this.gbMode.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.tlpEnableService.ResumeLayout(false);
            this.tlpEnableService.PerformLayout();
            ((ISupportInitialize)(this.nudServiceChargeValue)).EndInit();
            ((ISupportInitialize)(this.nudCommissionCloseValue)).EndInit();
            ((ISupportInitialize)(this.nudCommissionCloseTodayValue)).EndInit();
            ((ISupportInitialize)(this.nudSlipPointValue)).EndInit();
            ((ISupportInitialize)(this.numIniMargin)).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.tableLayoutPanel5.ResumeLayout(false);
            this.tableLayoutPanel5.PerformLayout();
            ((ISupportInitialize)(this.nudNValue)).EndInit();
            this.tableLayoutPanel6.ResumeLayout(false);
            this.tableLayoutPanel6.PerformLayout();
            ((ISupportInitialize)(this.nudSample)).EndInit();
            this.tableLayoutPanel7.ResumeLayout(false);
            this.tableLayoutPanel7.PerformLayout();
            this.tlpKCutTradeTime.ResumeLayout(false);
            this.tlpKCutTradeTime.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
