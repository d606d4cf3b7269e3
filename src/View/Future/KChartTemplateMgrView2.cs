/*
 * Builds a two-pane editor. The templates grid is bound to ViewModel.Items, while the relations
 * grid is filled by hand from ViewModel.GetRelations for the current template. Every selection
 * change rebuilds the relations grid, and the buttons call the view model's add, copy and remove
 * methods before reselecting or refreshing. Nothing is saved until the hosting form closes with
 * OK. The static helpers are internal so other manager views can build the same grid-plus-buttons
 * layout.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Controls;
using BriviVik.Modules.Model.Templates;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services.Layouts;
using DalnoTia.Modules.Quote.ViewModel.Future;
using DalnoTia.Modules.Quote.ViewModel.Templates;
using TBUtils.Common;

namespace DalnoTia.Modules.Quote.View.Future
{
    /// <summary>
    /// K线模板设置：左边模板列表（系统模板只读），右边选中模板的关联
    /// </summary>
    public class KChartTemplateMgrView2 : UserControl
    {
        /// <summary>
        /// Template rows stay editable so names can be changed; relation rows are display only.
        /// </summary>
        private readonly DataGridView gvTemplates = NewGrid("gvTemplates", false);
        private readonly DataGridView gvRelations = NewGrid("gvRelations", true);

        public KChartTemplateMgrViewModel ViewModel { get; }

        public KChartTemplateMgrView2(KChartTemplateMgrViewModel viewModel, Guid selectId)
        {
            ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            Size = new Size(760, 460);

            // Turned off before binding, so only the two columns defined below appear instead of
            // one per property.
            gvTemplates.AutoGenerateColumns = false;
            gvTemplates.Columns.Add(new DataGridViewTextBoxColumn { Name = "colName", HeaderText = "模板名称", DataPropertyName = nameof(KChartTemplateViewItem.CacheName) });
            gvTemplates.Columns.Add(new DataGridViewTextBoxColumn { Name = "colOwner", HeaderText = "类型", DataPropertyName = nameof(KChartTemplateViewItem.Owner), ReadOnly = true });
            gvTemplates.DataSource = ViewModel.Items;
            gvTemplates.SetRowToReadonlyIfSYSTemplate<KChartTemplateItem>();
            // Index 1 is the owner column added above; reordering the columns requires changing
            // this index.
            ShowOwnerDescription(gvTemplates, 1);
            // The relations grid is unbound, and RefreshRelations adds its cells in this column
            // order.
            gvRelations.Columns.Add("colCategory", "品种大类");
            gvRelations.Columns.Add("colExchange", "交易所");
            gvRelations.Columns.Add("colClassify", "品种分类");

            var split = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 2, RowCount = 1 };
            split.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            split.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            // Each pane puts its grid above a row of buttons, and each button runs the paired
            // action.
            split.Controls.Add(WithButtons(gvTemplates, ("新建", OnAdd), ("复制", OnCopy), ("删除", OnRemove)), 0, 0);
            split.Controls.Add(WithButtons(gvRelations, ("添加关联", OnAddRelation), ("删除关联", OnRemoveRelation)), 1, 0);
            Controls.Add(split);

            gvTemplates.SelectionChanged += (s, e) =>
            {
                // Selection can change while the control is being disposed; refreshing then is
                // skipped.
                if (!Disposing)
                {
                    RefreshRelations();
                }
            };
            // Deferred to Load so the bound grid already has its rows. If selectId matches
            // nothing, the default current row stays, and RefreshRelations shows that row's
            // relations either way.
            Load += (s, e) =>
            {
                var selected = ViewModel.Items.FirstOrDefault(x => x.Id == selectId);
                if (selected != null)
                {
                    Select(selected);
                }
                RefreshRelations();
            };
            // The save runs only when the dialog closes with OK, and a failure keeps the dialog
            // open.
            this.SaveWhenOk("K线模板设置", ViewModel.Save);
        }

        internal static DataGridView NewGrid(string name, bool readOnly)
        {
            return new DataGridView
            {
                Name = name,
                Dock = DockStyle.Fill,
                ReadOnly = readOnly,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                MultiSelect = false,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill,
            };
        }

        /// <summary>
        /// 表格在上，按钮排在下方
        /// </summary>
        internal static Control WithButtons(DataGridView grid, params (string Text, Action Click)[] buttons)
        {
            var panel = new Panel { Dock = DockStyle.Fill };
            panel.Controls.Add(grid);
            // The Fill grid is added before the bottom-docked buttons, so docking gives the
            // buttons their strip first and the grid fills what remains.
            panel.Controls.Add(NewButtons(buttons));
            return panel;
        }

        /// <summary>
        /// 模板的出处列显示中文说明
        /// </summary>
        internal static void ShowOwnerDescription(DataGridView grid, int ownerColumn)
        {
            grid.CellFormatting += (s, e) =>
            {
                // Only TemplateOwner values are replaced, and setting FormattingApplied makes the
                // grid show the label as is.
                if (e.ColumnIndex == ownerColumn && e.Value is TemplateOwner owner)
                {
                    e.Value = SystemLayoutGenUtil.GetOwnerDescription(owner);
                    e.FormattingApplied = true;
                }
            };
        }

        internal static FlowLayoutPanel NewButtons(params (string Text, Action Click)[] buttons)
        {
            var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
            // Deconstruction gives fresh variables on each pass, so each button's handler calls
            // its own action.
            foreach (var (text, click) in buttons)
            {
                var button = new Button { Text = text, AutoSize = true };
                button.Click += (s, e) => click();
                panel.Controls.Add(button);
            }
            return panel;
        }

        /// <summary>
        /// Null when there is no current row or its bound object is not a view item.
        /// </summary>
        private KChartTemplateViewItem Current => gvTemplates.CurrentRow?.DataBoundItem as KChartTemplateViewItem;

        private void Select(KChartTemplateViewItem item)
        {
            // Relies on row order matching Items order, which holds because the grid is bound to
            // that list.
            int index = ViewModel.Items.IndexOf(item);
            if (index >= 0)
            {
                gvTemplates.CurrentCell = gvTemplates.Rows[index].Cells[0];
            }
        }

        private void RefreshRelations()
        {
            // Cleared first, so having no current template leaves the grid empty.
            gvRelations.Rows.Clear();
            var current = Current;
            if (current == null)
            {
                return;
            }
            foreach (var relation in ViewModel.GetRelations(current))
            {
                // Falls back to ClassifyID when ClassifyName is null; for example, a relation with
                // id "C1" and no name shows "C1".
                gvRelations.Rows.Add(relation.Category, relation.Exchange, relation.ClassifyName ?? relation.ClassifyID);
                // The Tag keeps the relation object so removal needs no lookup by text.
                gvRelations.Rows[gvRelations.Rows.Count - 1].Tag = relation;
            }
        }

        /// <summary>
        /// AddItem returns the new item, and selecting it moves the current row, which refreshes
        /// the relations.
        /// </summary>
        private void OnAdd() => Select(ViewModel.AddItem());

        private void OnCopy()
        {
            if (Current != null)
            {
                Select(ViewModel.CopyItem(Current));
            }
        }

        private void OnRemove()
        {
            if (Current == null)
            {
                return;
            }
            try
            {
                // RemoveItem may refuse with an ApplicationException, which is shown as a warning
                // and leaves the list unchanged.
                ViewModel.RemoveItem(Current);
                // Refreshes explicitly so the relations grid matches whatever row is current after
                // the removal.
                RefreshRelations();
            }
            catch (ApplicationException ex)
            {
                ClientMessage.ShowMessage("K线模板设置", tbnative.ENotifyMsgType.CommonDialog, tbnative.ENotifyMsgLevel.NMLWarning, ex.Message);
            }
        }

        /// <summary>
        /// 选品种大类、交易所、分类后关联到当前模板（系统模板也可以）
        /// </summary>
        private void OnAddRelation()
        {
            var current = Current;
            if (current == null)
            {
                return;
            }
            // Relations are added only if the dialog closes with OK, using the choices in its view
            // model.
            var uc = new AddKChartRelationUC();
            if (uc.CreateAndShowDialog("添加K线模板关联") == DialogResult.OK)
            {
                ViewModel.AddRelations(current, uc.ViewModel);
                RefreshRelations();
            }
        }

        private void OnRemoveRelation()
        {
            // Does nothing when no relation row is current or the row carries no relation.
            if (gvRelations.CurrentRow?.Tag is KChartRelationItem relation)
            {
                ViewModel.RemoveRelation(relation);
                RefreshRelations();
            }
        }
    }
}
