/*
 * Builds the quote template editor, with the template list on the left and, on the right, the
 * current template's predefined columns, applied columns and index groups in three grids. When the
 * template row changes, ShowCurrent rebinds the three right grids to that template's lists. It
 * also makes them read-only when the template cannot be operated on. Button actions go through
 * Run, which resolves the current template, can first ask the view model to confirm it may be
 * changed, and shows any ApplicationException as a warning. On Load the template whose Id matches
 * selectId becomes current, and confirming the dialog hands off to ViewModel.Save.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.ViewModel.Future;
using DalnoTia.Modules.Quote.ViewModel.Templates;
using TBUtils.Common;

namespace DalnoTia.Modules.Quote.View.Future
{
    /// <summary>
    /// 报价模板设置：左边模板列表（系统模板只读），右边选中模板的可选列、应用列与指标组
    /// </summary>
    public class SystemTemplateMgrView : UserControl
    {
        private readonly DataGridView gvTemplates = KChartTemplateMgrView2.NewGrid("gvTemplates", false);
        private readonly DataGridView gvPredefined = KChartTemplateMgrView2.NewGrid("gvPredefined", false);
        private readonly DataGridView gvApplied = KChartTemplateMgrView2.NewGrid("gvApplied", false);
        private readonly DataGridView gvGroups = KChartTemplateMgrView2.NewGrid("gvGroups", false);

        public SystemTemplateMgrViewModel ViewModel { get; }

        public SystemTemplateMgrView(SystemTemplateMgrViewModel viewModel, Guid selectId)
        {
            ViewModel = viewModel ?? throw new ArgumentNullException(nameof(viewModel));
            Size = new Size(900, 520);

            foreach (var grid in new[] { gvTemplates, gvPredefined, gvApplied, gvGroups })
            {
                grid.AutoGenerateColumns = false;
                // A checkbox cell otherwise stays in edit state until it loses focus. Committing
                // as soon as it is dirty pushes each tick straight into the bound item and raises
                // CellValueChanged at once.
                grid.CurrentCellDirtyStateChanged += (s, e) =>
                {
                    if (grid.IsCurrentCellDirty)
                    {
                        grid.CommitEdit(DataGridViewDataErrorContexts.Commit);
                    }
                };
            }
            // AutoGenerateColumns is off, so only the columns added here appear, and each one
            // reads the property named in DataPropertyName.
            gvTemplates.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "模板名称", DataPropertyName = nameof(SystemTemplateViewItem.CacheName) });
            gvTemplates.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "类型", DataPropertyName = nameof(SystemTemplateViewItem.Owner), ReadOnly = true });
            gvTemplates.DataSource = ViewModel.Items;
            gvTemplates.SetRowToReadonlyIfSYSTemplate<SystemTemplateItem>();
            KChartTemplateMgrView2.ShowOwnerDescription(gvTemplates, 1);
            gvPredefined.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "应用", DataPropertyName = nameof(PredefinedColumn.Applied), FillWeight = 30 });
            gvPredefined.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "行情列", DataPropertyName = nameof(PredefinedColumn.Name), ReadOnly = true });
            gvApplied.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "应用列（标题可改）", DataPropertyName = nameof(AppliedColumn.Name) });
            gvGroups.Columns.Add(new DataGridViewCheckBoxColumn { HeaderText = "应用", DataPropertyName = nameof(QuoteIndexGroupItem.Applied), FillWeight = 30 });
            gvGroups.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = "指标组 / 公式 / 输出", DataPropertyName = nameof(QuoteIndexGroupItem.Desc), ReadOnly = true });

            var left = KChartTemplateMgrView2.WithButtons(gvTemplates, ("新建", OnAdd), ("复制", OnCopy), ("删除", OnRemove));
            left.Dock = DockStyle.Left;
            left.Width = 260;
            var right = new TableLayoutPanel { Dock = DockStyle.Fill, ColumnCount = 3, RowCount = 1 };
            for (int i = 0; i < 3; i++)
            {
                right.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.3F));
            }
            right.Controls.Add(gvPredefined, 0, 0);
            right.Controls.Add(KChartTemplateMgrView2.WithButtons(gvApplied, ("上移", OnMoveUp), ("下移", OnMoveDown), ("移除", OnUnapply)), 1, 0);
            right.Controls.Add(KChartTemplateMgrView2.WithButtons(gvGroups, ("添加分组", OnAddGroup), ("删除分组", OnRemoveGroup)), 2, 0);
            // Controls added later are docked first, so the left panel takes its 260 pixels before
            // the right table fills what remains.
            Controls.Add(right);
            Controls.Add(left);

            // While the control is being disposed, selection changes are ignored, so the right
            // grids are not rebound during teardown.
            gvTemplates.SelectionChanged += (s, e) =>
            {
                if (!Disposing)
                {
                    ShowCurrent();
                }
            };
            // Only cell changes in real rows reach the template, since e.RowIndex is -1 for the
            // header. The row index maps directly into Current.AppliedColumns because gvApplied is
            // bound to that list.
            gvApplied.CellValueChanged += (s, e) =>
            {
                if (Current != null && e.RowIndex >= 0)
                {
                    Current.ChangedApplied(Current.AppliedColumns[e.RowIndex]);
                }
            };
            // ShowCurrent is called after the selection attempt so the right grids are filled even
            // when no SelectionChanged occurs. That happens when selectId matches no item or the
            // matching row was already current.
            Load += (s, e) =>
            {
                var selected = ViewModel.Items.FirstOrDefault(x => x.Id == selectId);
                if (selected != null)
                {
                    Select(selected);
                }
                ShowCurrent();
            };
            this.SaveWhenOk("报价模板设置", ViewModel.Save);
        }

        /// <summary>
        /// Null when no row is current or the current row is not bound to a SystemTemplateViewItem.
        /// </summary>
        private SystemTemplateViewItem Current => gvTemplates.CurrentRow?.DataBoundItem as SystemTemplateViewItem;

        private void Select(SystemTemplateViewItem item)
        {
            // The index in ViewModel.Items is also the grid row index because gvTemplates is bound
            // to that list. An item not in the list (index -1) leaves the selection unchanged.
            int index = ViewModel.Items.IndexOf(item);
            if (index >= 0)
            {
                // Moving the current cell changes the current row, which raises SelectionChanged
                // and so reaches ShowCurrent.
                gvTemplates.CurrentCell = gvTemplates.Rows[index].Cells[0];
            }
        }

        /// <summary>
        /// 右边三个表换成当前模板的；系统模板只读
        /// </summary>
        private void ShowCurrent()
        {
            var current = Current;
            gvPredefined.DataSource = current?.PredefinedColumns;
            gvApplied.DataSource = current?.AppliedColumns;
            gvGroups.DataSource = current?.AppliedGroups;
            // With no current template all three grids become read-only, because nothing is bound
            // to edit.
            bool readOnly = current == null || !current.CanOperate;
            gvPredefined.ReadOnly = gvApplied.ReadOnly = gvGroups.ReadOnly = readOnly;
        }

        /// <summary>
        /// 执行对当前模板的操作；系统模板或校验不通过时提示原因
        /// </summary>
        private void Run(Action<SystemTemplateViewItem> action, bool needOperate = true)
        {
            var current = Current;
            if (current == null)
            {
                return;
            }
            try
            {
                // When needOperate is false the EnsureCanOperate check is skipped and the action
                // runs on any template. Only ApplicationException is turned into a message; other
                // exceptions propagate.
                if (needOperate)
                {
                    ViewModel.EnsureCanOperate(current);
                }
                action(current);
            }
            catch (ApplicationException ex)
            {
                ClientMessage.ShowMessage("报价模板设置", tbnative.ENotifyMsgType.CommonDialog, tbnative.ENotifyMsgLevel.NMLWarning, ex.Message);
            }
        }

        private AppliedColumn CurrentApplied => gvApplied.CurrentRow?.DataBoundItem as AppliedColumn;

        /// <summary>
        /// Skips Run because adding needs no current template; the new item becomes current.
        /// </summary>
        private void OnAdd() => Select(ViewModel.AddItem());

        /// <summary>
        /// Passes false so templates that cannot be operated on can still be copied; the copy
        /// becomes the current row.
        /// </summary>
        private void OnCopy() => Run(x => Select(ViewModel.CopyItem(x)), false);

        private void OnRemove() => Run(x => ViewModel.RemoveItem(x));

        private void OnMoveUp() => Run(x =>
        {
            if (CurrentApplied != null)
            {
                // The returned index is where the column now sits. Moving the current cell there
                // keeps the same column selected for repeated clicks.
                int index = x.MoveUpApplied(CurrentApplied);
                gvApplied.CurrentCell = gvApplied.Rows[index].Cells[0];
            }
        });

        private void OnMoveDown() => Run(x =>
        {
            if (CurrentApplied != null)
            {
                int index = x.MoveDownApplied(CurrentApplied);
                gvApplied.CurrentCell = gvApplied.Rows[index].Cells[0];
            }
        });

        private void OnUnapply() => Run(x =>
        {
            if (CurrentApplied != null)
            {
                x.Unapply(CurrentApplied);
            }
        });

        private void OnAddGroup() => Run(x => x.AddGroup());

        private void OnRemoveGroup() => Run(x =>
        {
            // The group is removed by its SettingGroup, not by the grid row object.
            if (gvGroups.CurrentRow?.DataBoundItem is QuoteIndexGroupItem row)
            {
                x.RemoveGroup(row.SettingGroup);
            }
        });
    }
}
