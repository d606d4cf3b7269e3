// Stand-in for the terminal's host shell: the main window that keeps pages as tabs, and IModuleService opening a control
// in a window or a modal dialog.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using BriviVik.Common.Interface;
using TBControls.ExtendToolBar;

namespace BriviVik.Common.Interface
{
    public class FormOptions
    {
        public FormOptions(string title)
        {
            Title = title;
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

    public interface IModuleService
    {
        DialogResult DialogUserControl(Control control, FormOptions options);

        void ShowUserControl(Control control, FormOptions options);
    }
}

namespace BriviVik.Common
{
    /// <summary>宿主主窗口：每页一个标签</summary>
    public class CMainForm : Form
    {
        private readonly TabControl pages = new TabControl { Dock = DockStyle.Fill };

        public CMainForm()
        {
            Text = "行情报价";
            Size = new Size(1280, 760);
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(pages);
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

    public static class AppHelper
    {
        public static CMainForm CMainForm { get; set; }
    }

    /// <summary>打开控件的窗口与对话框</summary>
    [Export(typeof(IModuleService))]
    public class ModuleService : IModuleService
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

        public void ShowUserControl(Control control, FormOptions options)
        {
            var form = CreateForm(control, options);
            if (options.ShowDialog)
            {
                form.ShowDialog(options.Owner);
            }
            else
            {
                form.Show(options.Owner);
            }
        }
    }
}

namespace BriviVik.Modules.Model
{
    /// <summary>宿主的模块项：标题、参数与工作区设置</summary>
    public class ModuleItem
    {
        public string ModuleTitle { get; set; }

        public string Parameters { get; set; }

        public string SettingsXml { get; set; }

        public ModuleItem Clone() => (ModuleItem)MemberwiseClone();
    }
}

namespace BriviVik.Common.Interface
{
    /// <summary>参与工作区保存与恢复的模块</summary>
    public interface IWorkspacePart
    {
        bool WorkspaceIsChanged { get; }

        string GetWorkspaceSetting(string workspaceName);

        void LoadWorkspaceSetting(string settingsXml);

        void SaveWorkspaceSetting(string workspaceName);
    }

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
    public class BaseUserControl : UserControl
    {
        private bool isMaximize;
        private Form hookedForm;

        public event EventHandler IsMaximizeChanged;

        public ModuleItem ModuleItemInfo { get; set; } = new ModuleItem();

        public object ViewModel { get; set; }

        public string WorkspaceName { get; set; }

        public bool WorkspaceIsLoaded { get; set; }

        public string Title { get; set; }

        public bool UseThemeChanged { get; set; }

        public bool IsCleared { get; private set; }

        public Form Form => FindForm();

        /// <summary>在宿主主窗口的页中</summary>
        public bool InPage => FindForm() is CMainForm;

        public ModuleDocument Document => InPage ? new ModuleDocument(this) : null;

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

        public bool IsMaximize
        {
            get => isMaximize;
            set
            {
                isMaximize = value;
                IsMaximizeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>权限检查：账户须有进入行情的权限</summary>
        public bool CheckPrivilege() => TBPlus.Services.Authen.AuthenService.Instance.HasModulePrivilege(GetType().Name);

        public virtual void Cleanup()
        {
            IsCleared = true;
            if (hookedForm != null)
            {
                hookedForm.KeyPress -= Form_KeyPress;
                hookedForm.KeyUp -= Form_KeyUp;
            }
        }

        public virtual void OnActived(EventArgs e)
        {
        }

        public virtual void SetTheme(ThemeType themeType)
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
            var form = new Form { Text = title, Size = new Size(320, 100), StartPosition = FormStartPosition.CenterParent, ControlBox = false };
            form.Controls.Add(new Label { Text = caption, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            form.Show(FindForm());
            return form;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            BeginInvoke((Action)HookForm);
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

    public enum PriceChangeStatus
    {
        NoChanged,
        Up,
        Down,
    }

    /// <summary>快照订阅：每个订阅 id 一组合约，再次订阅替换之前的</summary>
    public static class SubscribeHelper
    {
        private static readonly Dictionary<int, List<long>> subscriptions = new Dictionary<int, List<long>>();

        public static void SubscribeMarketData(List<tbnative.NativeCodeID> codeIds, int id)
        {
            var ids = codeIds.Select(x => x.id).Distinct().ToList();
            lock (subscriptions)
            {
                UnSubscribeQuote(id);
                subscriptions[id] = ids;
                foreach (var i in ids)
                {
                    BriviVik.Modules.Services.Futures.DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(i);
                }
                tbnative.NativeQuoteSource.Subscribe(ids);
            }
        }

        public static void UnSubscribeQuote(int id)
        {
            lock (subscriptions)
            {
                if (subscriptions.TryGetValue(id, out var ids))
                {
                    subscriptions.Remove(id);
                    var stillUsed = new HashSet<long>(subscriptions.Values.SelectMany(x => x));
                    tbnative.NativeQuoteSource.Unsubscribe(ids.Where(x => !stillUsed.Contains(x)));
                }
            }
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
