// Stand-in for the terminal's host shell: the main window that keeps pages as tabs, and IModuleService opening a control
// in a window or a modal dialog; module pages by module item (ModuleFactories) with their workspace files, the custom
// page's panes, the marks dialog, the privilege prompt.
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System;
using BriviVik.Common.Interface;
using BriviVik.Modules.Common.View.Common;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using TBControls.ExtendToolBar;
using tbnative;

namespace BriviVik.Common.Interface
{
    public class FormOptions
    {
        public FormOptions(string title)
        {
            Title = title;
        }

        public FormOptions(string title, Size formSize, bool showDialog = true, IWin32Window owner = null) : this(title)
        {
            FormSize = formSize;
            ShowDialog = showDialog;
            Owner = owner;
        }

        public string Title { get; }

        public bool ShowDialog { get; set; }

        public Size FormSize { get; set; }

        public Size MininumSize { get; set; }

        public bool NoResize { get; set; }

        public IWin32Window Owner { get; set; }

        public bool PressEscKeyToClose { get; set; }

        public bool ShowInTaskbar { get; set; } = true;

        public bool ShowMaximizeBox { get; set; } = true;

        public bool ShowMinimizeBox { get; set; } = true;

        public FormStartPosition StartPosition { get; set; } = FormStartPosition.CenterParent;
    }

    public partial interface IModuleService
    {
        DialogResult DialogUserControl(Control control, FormOptions options);

        Form ShowUserControl(Control control, FormOptions options);

        void ShowCompositionCalcForm(Control owner, List<NativeCodeID> codeIds);

        Form ShowConfirmPlaceOrder(object viewModel, PlaceOrderPane pane, out IConfirmPlaceOrder confirmControl);

        DialogResult ShowContractTree(Control owner, ref List<NativeCodeID> codeIds);

        List<T> GetModuleList<T>(string workspaceName) where T : Control;

        TBPlus.Services.Model.Authen.PrivilegeQryResult QryPermissionAndPrompt(NativePrivilegeType type);

        void ShowQuotesMarksClear(List<long> codeIds);

        void ShowPlaceOrder(Form owner, NativeCodeID codeId, bool x3);

        void ShowModePlaceOrderWindow(Control owner, List<NativeCodeID> codeIds, List<TBUtils.Common.NativeTradeAccountID> accounts, TBPlus.Modules.Entities.StrategyCreator.CPatternItem item, bool x5);


        void ShowKChartUserControl(TBPlus.Modules.Entities.TradeUnit.TradeUnitModel unit, TBPlus.Modules.Entities.TradeUnit.eTradeQuoteType quoteType);

    }

    /// <summary>下单确认面板</summary>
    public interface IConfirmPlaceOrder
    {
    }

    /// <summary>参与工作区保存与恢复的模块</summary>
    public interface IWorkspacePart
    {
        bool WorkspaceIsChanged { get; }

        string GetWorkspaceSetting(string workspaceName);

        void LoadWorkspaceSetting(string settingsXml);

        void SaveWorkspaceSetting(string workspaceName);
    }
}

namespace BriviVik.Common
{
    /// <summary>宿主主窗口：每页一个标签</summary>
    public partial class CMainForm : Form
    {
        private readonly TabControl pages = new TabControl { Dock = DockStyle.Fill };

        public CMainForm()
        {
            Text = "行情报价";
            Size = new Size(1280, 760);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(pages);
            ModuleFactories[ModuleItemConstant.CustomPage.ModuleName] = () => new TableLayoutPanel { RowCount = 1 };
            DevExpress.Mvvm.Messenger.Default.Register<ModuleItem>(this, TBUtils.Common.MessageIDs.AddModulePane, AddModulePane);
            FormClosing += (s, e) =>
            {
                // 页面交给宿主的设置（ModuleItemInfo.SettingsXml）与已存的不同时也要存
                if (PageControls.Where(x => x.Created).OfType<IWorkspacePart>().Any(x => x.WorkspaceIsChanged || x is BriviVik.Modules.Common.Forms.BaseUserControl m && IsUnsaved(m)))
                {
                    SaveWorkspace(this, false);
                }
            };
        }

        /// <summary>模块名 → 建出模块控件（启动时登记）</summary>
        public static Dictionary<string, Func<Control>> ModuleFactories { get; } = new Dictionary<string, Func<Control>>();

        /// <summary>各页（及自定义页中各窗格）的模块控件</summary>
        public IEnumerable<Control> PageControls => pages.TabPages.Cast<TabPage>().SelectMany(p => p.Controls.Cast<Control>())
            .SelectMany(c => c is TableLayoutPanel panel ? panel.Controls.Cast<Control>() : new[] { c });

        /// <summary>页面布局锁定</summary>
        public bool IsLocked { get; private set; }

        public Form CurrentPageForm => this;

        public void SwithLockStatus(bool isLocked) => IsLocked = isLocked;

        /// <summary>工作区文件：用户数据根下 Workspace\模块名.xml</summary>
        private static string WorkspaceFile(ModuleItem item) => System.IO.Path.Combine(BriviVik.Base.CommonWorkDatas.Root, "Workspace", item.ModuleName + ".xml");

        /// <summary>模块的设置与它已存的工作区文件不同</summary>
        private static bool IsUnsaved(BriviVik.Modules.Common.Forms.BaseUserControl module) => module.ModuleItemInfo != null
            && (module.ModuleItemInfo.SettingsXml ?? string.Empty) != (System.IO.File.Exists(WorkspaceFile(module.ModuleItemInfo)) ? System.IO.File.ReadAllText(WorkspaceFile(module.ModuleItemInfo)) : string.Empty);

        /// <summary>按模块项建控件；带着设置的模块项交给控件，否则载入保存过的工作区设置</summary>
        private Control CreateModule(ModuleItem item)
        {
            if (!ModuleFactories.TryGetValue(item.ModuleName, out var factory))
            {
                return null;
            }
            var control = factory();
            if (control is BriviVik.Modules.Common.Forms.BaseUserControl module && module.ModuleItemInfo != null)
            {
                if (item.SettingsXml != null)
                {
                    module.ModuleItemInfo = item;
                }
                else if (System.IO.File.Exists(WorkspaceFile(module.ModuleItemInfo)))
                {
                    module.ModuleItemInfo.SettingsXml = System.IO.File.ReadAllText(WorkspaceFile(module.ModuleItemInfo));
                }
            }
            return control;
        }

        /// <summary>打开模块页（已打开时切到该页）</summary>
        public void OpenPage(ModuleItem item, bool isMessageBoxEnabled = true, bool isSwitchLockStatus = false)
        {
            var page = pages.TabPages.Cast<TabPage>().FirstOrDefault(x => Equals(x.Tag, item.ModuleName));
            if (page != null)
            {
                pages.SelectedTab = page;
                return;
            }
            var control = CreateModule(item);
            if (control == null)
            {
                if (isMessageBoxEnabled)
                {
                    MessageBox.Show(this, "没有模块：" + item.ModuleTitle, "提示");
                }
                return;
            }
            OpenPage(control, item.ModuleTitle);
            pages.SelectedTab.Tag = item.ModuleName;
        }

        /// <summary>在当前页（自定义页）加一个模块窗格</summary>
        private void AddModulePane(ModuleItem item)
        {
            var panel = pages.SelectedTab?.Controls.OfType<TableLayoutPanel>().FirstOrDefault();
            var control = panel == null ? null : CreateModule(item);
            if (control == null)
            {
                return;
            }
            panel.ColumnCount = panel.Controls.Count + 1;
            panel.ColumnStyles.Clear();
            for (int i = 0; i < panel.ColumnCount; i++)
            {
                panel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / panel.ColumnCount));
            }
            control.Dock = DockStyle.Fill;
            panel.Controls.Add(control, panel.ColumnCount - 1, 0);
        }

        /// <summary>保存窗体中各模块的工作区设置（没有显示过的页不动，保留其已存的设置）</summary>
        public void SaveWorkspace(Form form, bool x2)
        {
            foreach (var module in PageControls.OfType<BriviVik.Modules.Common.Forms.BaseUserControl>().Where(x => x is IWorkspacePart && x.Created && x.ModuleItemInfo != null && x.FindForm() == form))
            {
                ((IWorkspacePart)module).SaveWorkspaceSetting(module.WorkspaceName);
                var file = WorkspaceFile(module.ModuleItemInfo);
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
                System.IO.File.WriteAllText(file, module.ModuleItemInfo.SettingsXml ?? string.Empty);
            }
        }


        /// <summary>加一页（或切到已有的同名页）</summary>
        public void OpenPage(Control control, string title)
        {
            foreach (TabPage page in pages.TabPages)
            {
                if (page.Text == title)
                {
                    pages.SelectedTab = page;
                    return;
                }
            }
            var tab = new TabPage(title);
            control.Dock = DockStyle.Fill;
            tab.Controls.Add(control);
            pages.TabPages.Add(tab);
            pages.SelectedTab = tab;
        }
    }

    public static partial class AppHelper
    {
        public static CMainForm CMainForm { get; set; }

        /// <summary>本终端是否为 TBSmart 版（账户设置的 Edition）</summary>
        public static bool IsTBSmart => TBPlus.Services.Authen.AuthenService.Instance.Edition == "TBSmart";

        public static BriviVik.Services.Authen.BrokerInfo BrokerInfo => BriviVik.Services.Authen.ImageConsts.BrokerInfo;

        public static TBNativeAPI TBNativeAPI { get; } = new TBNativeAPI();

        /// <summary>以合约名称作窗口名</summary>
        public static string GetFormName(List<TBPlus.Services.Model.GoodsProperty.GoodsKey> codeIds) => string.Join(",", codeIds.Select(x => TBNativeAPI.GetCodeName(x.nCodeID)));
    }

    /// <summary>行情客户端的合约信息</summary>
    public class TBNativeAPI
    {
        public string GetCodeName(NativeCodeID codeId) => NativeQuoteSource.GetProperty(codeId.id)?.symbolName ?? codeId.code;
    }

    /// <summary>打开控件的窗口与对话框</summary>
    [Export(typeof(IModuleService))]
    public partial class ModuleService : IModuleService
    {
        /// <summary>测试设置：代替用户关闭对话框，返回对话框结果</summary>
        public static Func<Form, DialogResult> DialogHandler;

        private static Form CreateForm(Control control, FormOptions options)
        {
            var form = new Form
            {
                Text = options.Title ?? control.Text,
                ClientSize = options.FormSize.IsEmpty ? control.Size : options.FormSize,
                MaximizeBox = options.ShowMaximizeBox,
                MinimizeBox = options.ShowMinimizeBox,
                ShowInTaskbar = options.ShowInTaskbar,
                StartPosition = options.StartPosition,
                KeyPreview = options.PressEscKeyToClose,
            };
            if (!options.MininumSize.IsEmpty)
            {
                form.MinimumSize = options.MininumSize;
            }
            if (options.NoResize)
            {
                form.FormBorderStyle = FormBorderStyle.FixedDialog;
            }
            if (options.PressEscKeyToClose)
            {
                form.KeyDown += (s, e) =>
                {
                    if (e.KeyCode == Keys.Escape)
                    {
                        form.Close();
                    }
                };
            }
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            return form;
        }

        public DialogResult DialogUserControl(Control control, FormOptions options)
        {
            using (var form = CreateForm(control, options))
            {
                if (DialogHandler != null)
                {
                    form.Show();
                    var result = DialogHandler(form);
                    form.Controls.Remove(control);
                    return result;
                }
                var dialogResult = options.Owner != null ? form.ShowDialog(options.Owner) : form.ShowDialog();
                form.Controls.Remove(control);
                return dialogResult;
            }
        }

        /// <summary>宿主登记的组合计算器：由合约建出计算器控件</summary>
        public static Func<List<NativeCodeID>, Control> CompositionCalcFactory;

        public void ShowCompositionCalcForm(Control owner, List<NativeCodeID> codeIds)
        {
            var calc = CompositionCalcFactory?.Invoke(codeIds);
            if (calc != null)
            {
                ShowUserControl(calc, new FormOptions("组合计算") { FormSize = new Size(1200, 500), Owner = owner?.FindForm() });
            }
        }

        /// <summary>合约树（期权板块，可勾选）：确定后给出勾选板块的合约</summary>
        public DialogResult ShowContractTree(Control owner, ref List<NativeCodeID> codeIds)
        {
            var view = new QuotesTypesView(true, true, null, QuotesTypeHelper.OptionSecDataID, null, false, true, true) { Text = "合约树" };
            var result = DialogUserControl(view, new FormOptions(view.Text) { FormSize = view.Size, Owner = owner?.FindForm() });
            if (result == DialogResult.OK)
            {
                codeIds = view.CheckedQuotesTypes.SelectMany(QuotesTypeHelper.GetCodeIDs).ToList();
            }
            return result;
        }

        /// <summary>下单确认窗口：列出视图模型的 RspPlaceOrderList，确认时执行其 SendPlaceOrderCmd</summary>
        public Form ShowConfirmPlaceOrder(object viewModel, PlaceOrderPane pane, out IConfirmPlaceOrder confirmControl)
        {
            var view = new ConfirmPlaceOrderView(viewModel);
            confirmControl = view;
            var form = CreateForm(view, new FormOptions("确认下单") { FormSize = new Size(620, 320) });
            form.Shown += (s, e) =>
            {
                if (DialogHandler != null)
                {
                    form.DialogResult = DialogHandler(form);
                }
            };
            return form;
        }

        public void SaveWorkspace(Form form, bool x2) => AppHelper.CMainForm?.SaveWorkspace(form, x2);

        public List<T> GetModuleList<T>(string workspaceName) where T : Control => AppHelper.CMainForm?.PageControls.OfType<T>().ToList() ?? new List<T>();

        /// <summary>查权限；没有时提示</summary>
        public TBPlus.Services.Model.Authen.PrivilegeQryResult QryPermissionAndPrompt(NativePrivilegeType type)
        {
            var result = new TBPlus.Services.Model.Authen.PrivilegeQryResult { Enable = TBPlus.Services.Authen.AuthenService.Instance.HasRight(type) };
            if (!result.Enable)
            {
                TBUtils.Common.ClientMessage.ShowMessage("提示", ENotifyMsgType.MsgBox, ENotifyMsgLevel.Warning, "当前账户没有此功能的权限。");
            }
            return result;
        }

        /// <summary>批量标记：选标记位并填内容</summary>
        public void ShowQuotesMarks(List<long> codeIds)
        {
            var view = new UserControl { Size = new Size(320, 110) };
            var slot = new NumericUpDown { Minimum = 1, Maximum = 10, Value = 1, Location = new Point(12, 12), Name = "slot" };
            var text = new TextBox { Text = "*", Location = new Point(12, 44), Width = 290, Name = "text" };
            var ok = new Button { Text = "确定", DialogResult = DialogResult.OK, Location = new Point(226, 76) };
            ok.Click += (s, e) => view.ParentForm.DialogResult = DialogResult.OK;
            view.Controls.AddRange(new Control[] { slot, text, ok });
            if (DialogUserControl(view, new FormOptions($"标记（{codeIds.Count} 个合约）") { FormSize = view.Size, PressEscKeyToClose = true }) == DialogResult.OK)
            {
                codeIds.ForEach(id => TBControls.Core.CodeCommentManager.SetMark(id, (int)slot.Value, text.Text));
            }
        }

        /// <summary>清除合约的全部标记</summary>
        public void ShowQuotesMarksClear(List<long> codeIds)
        {
            codeIds.ForEach(id => Enumerable.Range(1, 10).ToList().ForEach(i => TBControls.Core.CodeCommentManager.SetMark(id, i, string.Empty)));
        }

        public void ShowPlaceOrder(Form owner, NativeCodeID codeId, bool x3) => ShowPlaceOrder(owner, codeId);

        public void ShowModePlaceOrderWindow(Control owner, List<NativeCodeID> codeIds, List<TBUtils.Common.NativeTradeAccountID> accounts, TBPlus.Modules.Entities.StrategyCreator.CPatternItem item, bool x5)
        {
            ShowModePlaceOrderWindow(owner, codeIds, accounts, item);
        }

        /// <summary>K线页：交易单元的选中合约在宿主主窗口开一页 K 线图</summary>
        public void ShowKChartUserControl(TBPlus.Modules.Entities.TradeUnit.TradeUnitModel unit, TBPlus.Modules.Entities.TradeUnit.eTradeQuoteType quoteType)
        {
            var goods = unit.Goods.FirstOrDefault(x => x.Selected) ?? unit.Goods.FirstOrDefault();
            var chart = new BriviVik.Modules.KChart.Views.Chart.SuperChart(true, goods?.GoodsSetting.DataRangeSetting.DataRange.GoodsKey.ConvertToCodeID() ?? default(NativeCodeID), null) { Dock = DockStyle.Fill };
            AppHelper.CMainForm?.OpenPage(chart, unit.UnitName);
        }

        /// <summary>所属板块：列出合约所在的各级板块与自定义板块</summary>
        public void ShowRelatedQuotesType(long codeId, bool closeWhenNotFound)
        {
            var codeIdValue = NativeQuoteSource.GetProperty(codeId)?.codeId;
            var types = codeIdValue == null ? new List<Modules.Model.QuotesType>()
                : QuotesTypeHelper.GetQuotesTypesByCodeIDs(new List<NativeCodeID> { codeIdValue.Value }, null)[0].QuotesTypes;
            if (types.Count == 0 && closeWhenNotFound)
            {
                return;
            }
            var list = new ListBox { Name = "types", Size = new Size(320, 360) };
            list.Items.AddRange(types.Select(x => (object)x.FullTitle).ToArray());
            DialogUserControl(list, new FormOptions("所属板块 " + codeIdValue?.code) { FormSize = list.Size, PressEscKeyToClose = true });
        }


        /// <summary>在窗口里打开控件（ShowDialog 时模态；DialogHandler 设置时由它关闭对话框），返回窗口</summary>
        public Form ShowUserControl(Control control, FormOptions options)
        {
            var form = CreateForm(control, options);
            if (options.ShowDialog && DialogHandler != null)
            {
                form.Show();
                form.DialogResult = DialogHandler(form);
                form.Hide();
            }
            else if (options.ShowDialog)
            {
                form.ShowDialog(options.Owner);
            }
            else
            {
                form.Show(options.Owner);
            }
            return form;
        }
    }
}

namespace BriviVik.Common
{
    /// <summary>下单确认面板：委托列表、账户信息、确认与取消按钮（按属性名绑到视图模型）</summary>
    public class ConfirmPlaceOrderView : UserControl, IConfirmPlaceOrder
    {
        public ConfirmPlaceOrderView(object viewModel)
        {
            var props = TypeDescriptor.GetProperties(viewModel);
            var grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, AutoGenerateColumns = false, RowHeadersVisible = false };
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "TradeId", HeaderText = "账户" });
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Code", HeaderText = "合约" });
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "ShowPlacePrice", HeaderText = "价格" });
            grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Quantity", HeaderText = "数量" });
            grid.DataSource = props["RspPlaceOrderList"]?.GetValue(viewModel);
            var info = new Label { Dock = DockStyle.Top, Height = 24, Text = props["SelectedTradeInfo"]?.GetValue(viewModel) as string };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            var cancel = new Button { Text = "取消", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "确认下单", Name = "btnConfirm" };
            ok.Click += (s, e) => (props["SendPlaceOrderCmd"]?.GetValue(viewModel) as System.Windows.Input.ICommand)?.Execute(null);
            cancel.Click += (s, e) => ParentForm.DialogResult = DialogResult.Cancel;
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            Controls.Add(grid);
            Controls.Add(info);
            Controls.Add(buttons);
        }
    }
}

namespace BriviVik.Modules.Model
{
    /// <summary>宿主的模块项：名称、标题、参数与工作区设置</summary>
    public class ModuleItem
    {
        public ModuleItem()
        {
        }

        public ModuleItem(string moduleName, string moduleTitle)
        {
            ModuleName = moduleName;
            ModuleTitle = moduleTitle;
        }

        public string ModuleName { get; set; }

        public string ModuleTitle { get; set; }

        public object Parameters { get; set; }

        public string SettingsXml { get; set; }

        public ModuleItem Clone() => (ModuleItem)MemberwiseClone();
    }
}

namespace BriviVik.Common.Interface
{
    /// <summary>按序号创建控件（多K线）</summary>
    public interface IControlFactory
    {
        UserControl Create(int index);
    }
}

namespace BriviVik.Modules.Common.Forms
{
    using BriviVik.Common;
    using BriviVik.Modules.Model;

    /// <summary>可按 Esc 关闭的窗口</summary>
    public class BaseForm : Form
    {
        public BaseForm()
        {
            KeyPreview = true;
            KeyDown += (s, e) =>
            {
                if (PressEscKeyToClose && e.KeyCode == Keys.Escape)
                {
                    Close();
                }
            };
        }

        public bool PressEscKeyToClose { get; set; } = true;
    }

    /// <summary>页所在的文档：标题与文档管理器</summary>
    public class ModuleDocument
    {
        private readonly BaseUserControl owner;

        internal ModuleDocument(BaseUserControl owner)
        {
            this.owner = owner;
            Manager = new DocumentManager(owner);
        }

        public DocumentManager Manager { get; }

        public string Caption
        {
            get => owner.Parent?.Text;
            set
            {
                if (owner.Parent is TabPage page)
                {
                    page.Text = value;
                }
            }
        }
    }

    public class DocumentManager
    {
        private readonly Control owner;

        internal DocumentManager(Control owner)
        {
            this.owner = owner;
        }

        public ContainerControl ContainerControl => owner.FindForm();
    }

    /// <summary>
    /// 宿主页的基类：模块项、工作区、主题、最大化、窗体按键转发（最外层的页收到窗体的按键后交给 OnFormKeyDown 等）。
    /// </summary>
    public partial class BaseUserControl
    {
        private bool isMaximize;
        private Form hookedForm;

        public event EventHandler IsMaximizeChanged;

        public object ViewModel { get; set; }

        public string Title { get; set; }

        public ModuleDocument Document => FindForm() == null ? null : new ModuleDocument(this);

        /// <summary>最外层的页控件</summary>
        public BaseUserControl OutermostBaseUC
        {
            get
            {
                BaseUserControl outer = this;
                for (var p = Parent; p != null; p = p.Parent)
                {
                    if (p is BaseUserControl b)
                    {
                        outer = b;
                    }
                }
                return outer;
            }
        }

        public bool IsVisible => Visible && IsHandleCreated && (FindForm()?.Visible ?? false);

        /// <summary>找出各层子控件中的 T</summary>
        public void GetChildControls<T>(ref List<T> found) where T : Control
        {
            var list = found;
            void Collect(Control parent)
            {
                foreach (Control c in parent.Controls)
                {
                    if (c is T t)
                    {
                        list.Add(t);
                    }
                    Collect(c);
                }
            }
            Collect(this);
        }

        public bool IsMaximize
        {
            get => isMaximize;
            set
            {
                if (isMaximize == value)
                {
                    return;
                }
                isMaximize = value;
                IsMaximizeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>权限检查：账户须有进入行情的权限</summary>
        public bool CheckPrivilege() => TBPlus.Services.Authen.AuthenService.Instance.HasModulePrivilege(GetType().Name);

        public virtual void OnActived(EventArgs e)
        {
        }

        public virtual int GetPageCode() => SysGlobals.CurrentPageCode;

        public virtual void ZoomWindow(bool isFull = false)
        {
            ShowZoomForm();
        }

        public virtual void OnFormKeyDown(KeyEventArgs e)
        {
        }

        public virtual void OnFormKeyPress(KeyPressEventArgs e)
        {
        }

        public virtual void OnFormKeyUp(KeyEventArgs e)
        {
        }

        /// <summary>在界面线程上执行（句柄未建或已销毁时不执行）</summary>
        public void TryBeginInvoke(Action action)
        {
            if (IsDisposed)
            {
                return;
            }
            if (!IsHandleCreated)
            {
                action();
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        /// <summary>最大化或还原：在主窗口页中切换主窗口的最大化</summary>
        public void MaximizeOrRestore(Control control = null)
        {
            var form = (control ?? this).FindForm();
            if (form != null)
            {
                form.WindowState = form.WindowState == FormWindowState.Maximized ? FormWindowState.Normal : FormWindowState.Maximized;
                IsMaximize = form.WindowState == FormWindowState.Maximized;
            }
        }

        /// <summary>把本控件弹到一个独立窗口里</summary>
        public Form ShowZoomForm()
        {
            var parent = Parent;
            var form = new BaseForm { Text = Title ?? ModuleItemInfo?.ModuleTitle, Size = Size };
            Dock = DockStyle.Fill;
            form.Controls.Add(this);
            form.FormClosing += (s, e) =>
            {
                form.Controls.Remove(this);
                parent?.Controls.Add(this);
            };
            form.Show(parent?.FindForm());
            return form;
        }

        /// <summary>等待窗：关闭（Dispose）时消失</summary>
        public IDisposable ShowWaitForm(bool showDialog, string title, string caption)
        {
            return System.Windows.Forms.Controls.WaitFormExtensions.ShowWaitForm(this, showDialog, title, caption);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            BeginInvoke((Action)HookForm);
        }

        private void UnhookForm()
        {
            if (hookedForm != null)
            {
                hookedForm.KeyPress -= Form_KeyPress;
                hookedForm.KeyUp -= Form_KeyUp;
                hookedForm = null;
            }
        }

        /// <summary>最外层页接收所在窗体的按键</summary>
        private void HookForm()
        {
            var form = FindForm();
            if (form == null || form == hookedForm || OutermostBaseUC != this)
            {
                return;
            }
            hookedForm = form;
            form.KeyPreview = true;
            form.KeyPress += Form_KeyPress;
            form.KeyUp += Form_KeyUp;
        }

        private bool IsActivePage => hookedForm != null && ContainsFocus;

        private void Form_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (IsActivePage)
            {
                OnFormKeyPress(e);
            }
        }

        private void Form_KeyUp(object sender, KeyEventArgs e)
        {
            if (IsActivePage)
            {
                OnFormKeyUp(e);
            }
        }

        /// <summary>按下的键先交给页（在子控件自己处理之前）</summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            const int WM_KEYDOWN = 0x100, WM_SYSKEYDOWN = 0x104;
            if ((msg.Msg == WM_KEYDOWN || msg.Msg == WM_SYSKEYDOWN) && OutermostBaseUC == this)
            {
                var e = new KeyEventArgs(keyData);
                OnFormKeyDown(e);
                if (e.Handled)
                {
                    return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }

    public class ToolBarHelper
    {
        public LabelBarItem CreateLabelBarItem(string caption, Image image = null)
        {
            return new LabelBarItem(caption) { Image = image };
        }

        public ButtonBarItem CreateButtonBarItem(string caption, Image image, EventHandler<BarItemClickEventArgs> click, string hint = null, bool beginGroup = false)
        {
            var item = new ButtonBarItem(caption) { Image = image, Hint = hint ?? caption };
            if (click != null)
            {
                item.ToolItem.Click += (s, e) => click(item, new BarItemClickEventArgs(item));
            }
            return item;
        }

        public DropDownBarItem CreateDropDownBarItem(string caption, Image image, ToolStripItem[] items, Padding padding, EventHandler<BarItemClickEventArgs> click, string hint = null)
        {
            var item = new DropDownBarItem(caption) { Image = image, Hint = hint ?? caption };
            item.ToolItem.Padding = padding;
            if (click != null)
            {
                item.ToolItem.Click += (s, e) => click(item, new BarItemClickEventArgs(item));
            }
            return item;
        }
    }
}

namespace BriviVik.Services.Authen
{
    using TBPlus.Services.Authen;

    /// <summary>登录账户的经纪商信息（账户设置）</summary>
    public class BrokerInfo
    {
        public TBPlus.Modules.Interfaces.BrokerType Type => AuthenService.Instance.BrokerType;

        /// <summary>智能选股版</summary>
        public bool IsSmartStk() => AuthenService.Instance.IsOn("SmartStk");

        /// <summary>经纪商关闭了通用功能</summary>
        public bool BrokerCommFuncDisabled() => AuthenService.Instance.IsOn("CommFuncDisabled");
    }

    public static class ImageConsts
    {
        public static BrokerInfo BrokerInfo { get; } = new BrokerInfo();
    }
}

