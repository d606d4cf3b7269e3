// Stand-in for the terminal's BriviVik.Modules.Common: view-model base, layout base and the board-tree picker control;
// message dialogs and the strategy report job over the formula engine stand-in.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Model;

namespace BriviVik.Modules.Common.ViewModels
{
    /// <summary>
    /// Provides the shared UI layer that modules build on. A view-model base stores property values
    /// by member name and raises PropertyChanged only when a value changes. A board tree control
    /// builds its nodes lazily, on first load or first query, and passes checks down to child
    /// nodes. Dialog helpers host controls through the IModuleService resolved from ServiceLocator;
    /// when FileNameHandler is set, it replaces the file dialog entirely. The goods search dialog
    /// lists up to 50 contracts from NativeQuoteSource.Contracts that match by code prefix or by
    /// name, and hands the selection to the caller's inserted handler wrapped in GoodsItem objects.
    /// JobService returns an error message for a contract with no history; otherwise it runs the
    /// chosen formulas with a bar count of 250, stores each output under the key "code|output
    /// name", and appends the result to Reports under a lock.
    /// </summary>
    public class ViewModelCore : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsCleaned { get; private set; }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Cleanup()
        {
            IsCleaned = true;
        }
    }

    /// <summary>数据范围设置的视图模型</summary>
    [System.ComponentModel.Composition.Export(typeof(DataRangeSettingViewModel))]
    [System.ComponentModel.Composition.PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class DataRangeSettingViewModel
    {
        public TBPlus.Modules.Entities.TradeUnit.DataRangeSetting DataRangeSetting { get; private set; }

        public TBPlus.Modules.Entities.TradeUnit.KChartGoodsDataSetting KChartGoodsDataSetting { get; private set; }

        public void Init(TBPlus.Modules.Entities.TradeUnit.DataRangeSetting dataRangeSetting, TBPlus.Modules.Entities.TradeUnit.KChartGoodsDataSetting kChartGoodsDataSetting)
        {
            DataRangeSetting = dataRangeSetting;
            KChartGoodsDataSetting = kChartGoodsDataSetting;
            GoodsDataRangeSettingViewModel.GoodsRangeSettingViewModel.DataRangeSetting = dataRangeSetting;
        }

        public GoodsDataRangeSettingViewModel GoodsDataRangeSettingViewModel { get; } = new GoodsDataRangeSettingViewModel();

        public List<KeyValuePair<Enum, string>> KChartDataRanges { get; } = TBUtils.Common.NormalCommon.ToList(typeof(TBPlus.Modules.Entities.TradeUnit.EKChartDataRange));

        public List<KeyValuePair<Enum, string>> KCutTradeTimeFlags { get; } = TBUtils.Common.NormalCommon.ToList(typeof(TBPlus.Modules.Entities.StockUnit.EKCutTradeTimeFlag));

        public string GetKCutTradeTimeFlagTip() => KCutTradeTimeFlags[(int)KChartGoodsDataSetting.KCutTradeTimeFlag].Value;
    }

    /// <summary>周期与样本范围</summary>
    public class GoodsDataRangeSettingViewModel
    {
        public GoodsTermSettingViewModel GoodsTermSettingViewModel { get; } = new GoodsTermSettingViewModel();

        public GoodsRangeSettingViewModel GoodsRangeSettingViewModel { get; } = new GoodsRangeSettingViewModel();
    }

    public enum EGoodsTerm
    {
        [Description("分钟")] Minute,
        [Description("日线")] Day,
    }

    /// <summary>K线周期：种类与 N 值（分钟线可设 N）</summary>
    public class GoodsTermSettingViewModel
    {
        public List<KeyValuePair<Enum, string>> Terms { get; } = TBUtils.Common.NormalCommon.ToList(typeof(EGoodsTerm));

        public Enum CurrentTerm { get; set; } = EGoodsTerm.Day;

        public decimal CurrentNValue { get; set; } = 1;

        public bool EnableNValue => EGoodsTerm.Minute.Equals(CurrentTerm);
    }

    public class GoodsRangeSettingViewModel
    {
        public TBPlus.Modules.Entities.TradeUnit.DataRangeSetting DataRangeSetting { get; set; }
    }

    /// <summary>文档页的视图模型</summary>
    public class DocumentModuleViewModel : ViewModelCore
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public void Close() => Cleanup();

        protected T GetProperty<T>(System.Linq.Expressions.Expression<Func<T>> property)
        {
            return properties.TryGetValue(((System.Linq.Expressions.MemberExpression)property.Body).Member.Name, out var value) ? (T)value : default(T);
        }

        /// <summary>值有变化时保存并发出属性变化通知</summary>
        protected void SetProperty<T>(System.Linq.Expressions.Expression<Func<T>> property, T value)
        {
            var name = ((System.Linq.Expressions.MemberExpression)property.Body).Member.Name;
            if (properties.TryGetValue(name, out var old) && Equals(old, value))
            {
                return;
            }
            properties[name] = value;
            RaisePropertyChanged(name);
        }
    }

    /// <summary>可接收联动消息的视图模型</summary>
    public class BaseGangedViewModel : ViewModelCore
    {
        public List<IGangedViewModel> SubGangedViewModelList { get; } = new List<IGangedViewModel>();

        public virtual void ReceiveGangedMsg(tbnative.FutureBiz.GangedMsg gangedMsg)
        {
        }
    }
}

namespace BriviVik.Modules.Common.Model
{
    /// <summary>自定义字段分类（CustomField1～3）</summary>
    public class QuoteFieldName
    {
        private static readonly string[] Names = { "分类一", "分类二", "分类三" };

        public int FieldID { get; set; }

        public string Name { get; set; }

        public bool IsEdit { get; set; }

        public static string GetFieldName(IConvertible field) => Convert.ToInt32(field) is int fieldId && fieldId >= 1 && fieldId <= Names.Length ? Names[fieldId - 1] : string.Empty;

        public static List<QuoteFieldName> GetQuoteFieldNameList() => Enumerable.Range(1, Names.Length).Select(i => new QuoteFieldName { FieldID = i, Name = GetFieldName(i) }).ToList();

        public override string ToString() => Name;
    }

    public abstract class LayoutBase
    {
        [System.Xml.Serialization.XmlAttribute]
        public long Edition { get; set; }

        public abstract string Type { get; set; }

        public void XmlSerializerToFile(string filePath)
        {
            Serializer.XmlSerializerToFile(this, filePath);
        }
    }
}

namespace BriviVik.Modules.Common.View.Common
{
    /// <summary>
    /// 板块树：行情源的板块（一级、二级、三级）与自定义板块，可勾选。
    /// </summary>
    public class QuotesTypesView : UserControl
    {
        private readonly TreeView tree = new TreeView { Dock = DockStyle.Fill, ShowNodeToolTips = true };
        private readonly bool leafOnly;
        private bool loaded;
        // 所选节点：Mono 在模态对话框关闭后清掉 tree.SelectedNode，Windows 不清，故自己记下
        private TreeNode selectedNode;

        private readonly string nativeRootId;
        private readonly bool showNative = true;
        private readonly bool showCustom;

        /// <summary>
        /// 可只列某个一级板块（hglNativeSecDataID，如期权 O）之下的板块。参数名照调用方；各调用方的用法是：第二个参数为真时可勾选，
        /// callBackType 为 false 时不列行情源板块，showNativeQuotes 为真时列出自定义板块。
        /// </summary>
        public QuotesTypesView(bool leafOnly, bool showCustomType, bool? callBackType, string hglNativeSecDataID, string excludedQuotesType, bool showNativeQuotes, bool showNolatinQuotes, bool showNocalcQuotes)
            : this(leafOnly, showCustomType)
        {
            this.showNative = callBackType ?? true;
            this.nativeRootId = hglNativeSecDataID;
            this.showCustom = showNativeQuotes;
        }

        public QuotesTypesView(bool leafOnly, bool checkable)
        {
            this.leafOnly = leafOnly;
            tree.CheckBoxes = checkable;
            tree.AfterSelect += (s, e) => selectedNode = e.Node ?? selectedNode;
            tree.AfterCheck += (s, e) =>
            {
                if (e.Action != TreeViewAction.Unknown)
                {
                    SetChecked(e.Node.Nodes, e.Node.Checked);
                }
            };
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 36 };
            buttons.Controls.Add(new Button { Text = "取消", DialogResult = DialogResult.Cancel });
            buttons.Controls.Add(new Button { Text = "确定", DialogResult = DialogResult.OK });
            foreach (Button b in buttons.Controls)
            {
                b.Click += (s, e) =>
                {
                    if (ParentForm != null)
                    {
                        ParentForm.DialogResult = ((Button)s).DialogResult;
                    }
                };
            }
            Controls.Add(tree);
            Controls.Add(buttons);
            Size = new System.Drawing.Size(360, 480);
        }

        private void EnsureLoaded()
        {
            if (loaded)
            {
                return;
            }
            loaded = true;
            if (showCustom)
            {
                var root = new TreeNode("自定义") { Tag = new QuotesType { Title = "自定义", Type = EQuotesType.CustomQuotes } };
                foreach (var g in SysGlobals.CustomQuoteList.SelectMany(x => x.CustomQuoteItems))
                {
                    root.Nodes.Add(new TreeNode(g.Title) { Tag = new QuotesType { Title = g.Title, CustomQuotesID = g.ID, Type = EQuotesType.CustomQuotes,
                        ParentID = new QuotesType { Title = g.GroupName, CustomGroup = g.GroupName, Type = EQuotesType.CustomQuotes, ParentID = (QuotesType)root.Tag } } });
                }
                tree.Nodes.Add(root);
            }
            foreach (var type in QuotesTypeHelper.GetAllFirstStepQuoteTypes().Where(t => showNative && (nativeRootId == null || t.NativeSecDataID == nativeRootId) && !(showCustom && t.Type == EQuotesType.Custom)))
            {
                var node = CreateNode(type);
                if (node != null)
                {
                    tree.Nodes.Add(node);
                }
            }
            tree.ExpandAll();
        }

        private TreeNode CreateNode(QuotesType type)
        {
            if (NeedSkip(type))
            {
                return null;
            }
            var children = type.GetChildQuotesTypes().Select(CreateNode).Where(x => x != null).ToArray();
            var isLeaf = children.Length == 0;
            var node = new TreeNode(isLeaf ? GetLeafNodeTitle(type) : type.Title, children)
            {
                Tag = type,
                ToolTipText = isLeaf ? GetLeafNodeToolTip(type) : type.FullTitle,
            };
            return node;
        }

        protected override void OnLoad(EventArgs e)
        {
            EnsureLoaded();
            base.OnLoad(e);
        }

        protected virtual bool NeedSkip(QuotesType type) => false;

        protected virtual string GetLeafNodeTitle(QuotesType type) => type.Title;

        protected virtual string GetLeafNodeToolTip(QuotesType type) => type.FullTitle;

        private static IEnumerable<TreeNode> All(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                yield return n;
                foreach (var c in All(n.Nodes))
                {
                    yield return c;
                }
            }
        }

        private static void SetChecked(TreeNodeCollection nodes, bool value)
        {
            foreach (TreeNode n in nodes)
            {
                n.Checked = value;
                SetChecked(n.Nodes, value);
            }
        }

        public void CheckAllQuotesType()
        {
            EnsureLoaded();
            SetChecked(tree.Nodes, true);
        }

        public void CheckQuotesType(IEnumerable<QuotesType> types)
        {
            EnsureLoaded();
            var set = new HashSet<QuotesType>(types ?? Enumerable.Empty<QuotesType>());
            foreach (var n in All(tree.Nodes))
            {
                n.Checked = set.Contains((QuotesType)n.Tag);
            }
        }

        /// <summary>勾选的板块（只含叶子时 leafOnly）</summary>
        public List<QuotesType> CheckedQuotesTypes
        {
            get
            {
                EnsureLoaded();
                return All(tree.Nodes).Where(n => n.Checked && (!leafOnly || n.Nodes.Count == 0)).Select(n => (QuotesType)n.Tag).ToList();
            }
        }

        public QuotesType SelectedQuotesType => (tree.SelectedNode ?? selectedNode)?.Tag as QuotesType;
    }

    /// <summary>板块选择（单选）：选中的板块为结果</summary>
    public class QuotesBlocksUC : QuotesTypesView
    {
        public QuotesBlocksUC(bool leafOnly, bool showCustomType, bool? callBackType, string hglNativeSecDataID, string excludedQuotesType, bool showNativeQuotes, bool showNolatinQuotes, bool showNocalcQuotes)
            : base(leafOnly, false, callBackType, hglNativeSecDataID, excludedQuotesType, showNativeQuotes, showNolatinQuotes, showNocalcQuotes)
        {
            Text = "选择板块";
        }
    }

    /// <summary>合约树（商品选择）：勾选品种板块，给出其中的合约</summary>
    public class ContractTree : QuotesTypesView
    {
        public ContractTree(bool showCustom)
            : base(true, true, null, null, null, showCustom, true, true)
        {
        }

        /// <summary>勾选板块中的合约（不重复）</summary>
        public List<tbnative.NativeCodeID> CheckedCodeIDList => CheckedQuotesTypes.SelectMany(QuotesTypeHelper.GetCodeIDs).GroupBy(x => x.id).Select(x => x.First()).ToList();
    }
}

namespace BriviVik.Modules.Common.ViewModels
{
    using System.Windows.Input;

    /// <summary>可联动的视图模型：所在联动分组及加入、取消分组的命令</summary>
    public interface IGangedViewModel
    {
        IEnumerable<GroupID> GroupIds { get; }

        ICommand SelectGroupCmd { get; }

        ICommand CancelAllGroupCmd { get; }
    }
}

namespace BriviVik.Modules.Common
{
    using BriviVik.Modules.Common.ViewModels;
    using TBControls.ExtendToolBar;

    public static partial class ClientHelper
    {
        /// <summary>联动按钮：点开列出各分组，勾选即加入或退出该分组</summary>
        public static void InitGroupIDControl(DropDownBarItem item, IGangedViewModel viewModel)
        {
            item.ToolItem.Click += (s, e) =>
            {
                var menu = new ContextMenuStrip();
                foreach (GroupID id in Enum.GetValues(typeof(GroupID)))
                {
                    if (id == GroupID.None)
                    {
                        continue;
                    }
                    var mi = new ToolStripMenuItem(id.ToString()) { Checked = viewModel.GroupIds.Contains(id), Tag = id };
                    mi.Click += (o, a) => viewModel.SelectGroupCmd.Execute(((ToolStripMenuItem)o).Tag);
                    menu.Items.Add(mi);
                }
                var cancel = new ToolStripMenuItem("取消联动");
                cancel.Click += (o, a) => viewModel.CancelAllGroupCmd.Execute(null);
                menu.Items.Add(cancel);
                menu.Show(item.ToolItem.Owner, item.DropDownLocation);
            };
        }

        public static void CleanupGangedGroupUC(DropDownBarItem item)
        {
        }
    }
}

namespace BriviVik.Modules.Common
{
    using System.Drawing;
    using BriviVik.Common.Interface;
    using BriviVik.Modules.Entities;
    using Microsoft.Practices.ServiceLocation;
    using tbnative;

    /// <summary>插入商品（键盘精灵）的一项</summary>
    public class GoodsItem
    {
        public InsertGoodsCode CodeID { get; set; }
    }

    public class InsertGoodsCode
    {
        public InsertNativeCode nCodeID { get; set; }
    }

    public class InsertNativeCode
    {
        public NativeCodeID CodeID { get; set; }

        public NativeCodeID GetCodeID() => CodeID;
    }

    /// <summary>键盘精灵：按代码或名称查合约，选中后交给插入回调</summary>
    public class InsertGoodsView : UserControl
    {
        private readonly TextBox input = new TextBox { Dock = DockStyle.Top, Name = "input" };
        private readonly ListBox list = new ListBox { Dock = DockStyle.Fill, Name = "list" };
        private readonly bool optionOnly;

        public InsertGoodsView(string text, bool optionOnly)
        {
            this.optionOnly = optionOnly;
            Size = new Size(300, 360);
            Controls.Add(list);
            Controls.Add(input);
            input.TextChanged += (s, e) => Search();
            input.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter && list.Items.Count > 0)
                {
                    list.SelectedIndex = Math.Max(0, list.SelectedIndex);
                    ParentForm.DialogResult = DialogResult.OK;
                }
            };
            list.DoubleClick += (s, e) => ParentForm.DialogResult = DialogResult.OK;
            input.Text = text;
            Search();
        }

        private void Search()
        {
            var key = input.Text.Trim();
            list.Items.Clear();
            foreach (var p in NativeQuoteSource.Contracts.Where(p => (!optionOnly || p.codeId.category == NativeCategory.OPTIONS)
                && (key.Length == 0 || p.codeId.code.StartsWith(key, StringComparison.OrdinalIgnoreCase) || p.symbolName.Contains(key))).Take(50))
            {
                list.Items.Add(new Tuple<string, NativeCodeID>(p.codeId.code + "  " + p.symbolName, p.codeId));
            }
            list.DisplayMember = "Item1";
        }

        public NativeCodeID? Selected => (list.SelectedItem as Tuple<string, NativeCodeID>)?.Item2;
    }

    public static partial class ClientHelper
    {
        private static List<GoodsItem> ShowInsertGoods(string text, bool optionOnly)
        {
            var view = new InsertGoodsView(text, optionOnly);
            var ok = ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(view, new FormOptions("键盘精灵") { FormSize = view.Size, PressEscKeyToClose = true }) == DialogResult.OK;
            return ok && view.Selected.HasValue ? new List<GoodsItem> { new GoodsItem { CodeID = new InsertGoodsCode { nCodeID = new InsertNativeCode { CodeID = view.Selected.Value } } } } : null;
        }

        /// <summary>选中的公式按缺省参数建出设置（已在 existing 中的代码也给出，由调用方替换）</summary>
        public static List<TBPlus.Modules.Entities.Tactic.CTacticSetting> GetInsertDependedSettings(List<BriviVik.Modules.Model.Quote.CFuncModel> items, List<string> existing)
        {
            return items.Select(x => new TBPlus.Modules.Entities.Tactic.CTacticSetting(x, true)).ToList();
        }

        private static bool IsSearchKey(Keys key) => key >= Keys.A && key <= Keys.Z || key >= Keys.D0 && key <= Keys.D9 || key >= Keys.NumPad0 && key <= Keys.NumPad9;

        private static string KeyText(Keys key) => key >= Keys.NumPad0 && key <= Keys.NumPad9 ? ((char)('0' + key - Keys.NumPad0)).ToString() : ((char)key).ToString().ToLowerInvariant();

        /// <summary>按下字母或数字时打开键盘精灵；返回是否处理了按键</summary>
        public static bool ShowInsertGoodsTactic(KeyEventArgs e, TBPlus.Modules.Entities.Insert.ESearchType type, EventHandler<TBPlus.Modules.Interfaces.Insert.InsertedEventArgs> inserted, bool x4, bool x5, bool x6)
        {
            if (e.Modifiers != Keys.None || !IsSearchKey(e.KeyCode))
            {
                return false;
            }
            var items = ShowInsertGoods(KeyText(e.KeyCode), false);
            if (items != null)
            {
                inserted(null, new TBPlus.Modules.Interfaces.Insert.InsertedEventArgs { InsertGoodsItems = items });
            }
            return true;
        }

        /// <summary>键入字母或数字时打开键盘精灵；返回是否处理了按键</summary>
        public static bool ShowInsertGoodsTactic(KeyPressEventArgs e, TBPlus.Modules.Entities.Insert.ESearchType type, EventHandler<TBPlus.Modules.Interfaces.Insert.InsertedEventArgs> inserted, bool x4, bool x5, bool x6)
        {
            if (!char.IsLetterOrDigit(e.KeyChar))
            {
                return false;
            }
            var items = ShowInsertGoods(e.KeyChar.ToString(), false);
            if (items != null)
            {
                inserted(null, new TBPlus.Modules.Interfaces.Insert.InsertedEventArgs { InsertGoodsItems = items, UseShift = (Control.ModifierKeys & Keys.Shift) != 0 });
            }
            return true;
        }

        /// <summary>表格的样式：整行选择、只读、不可加行</summary>
        public static void InitGridView(DataGridView grid, bool x2, bool x3)
        {
            grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            grid.ReadOnly = true;
            grid.AllowUserToAddRows = false;
            grid.RowHeadersVisible = false;
        }

        /// <summary>测试设置：代替文件对话框，给出文件名</summary>
        public static Func<string, string> FileNameHandler;

        /// <summary>选文件：导入时打开，导出时保存；取消时为空串</summary>
        public static string GetFileDialogFileName(string fileName, string defaultExt, string filter, ExportType type, string title = null)
        {
            if (FileNameHandler != null)
            {
                return FileNameHandler(fileName);
            }
            using (FileDialog dialog = type == ExportType.XML ? (FileDialog)new SaveFileDialog() : new OpenFileDialog())
            {
                dialog.FileName = fileName ?? string.Empty;
                dialog.DefaultExt = defaultExt;
                dialog.Filter = filter;
                dialog.Title = title ?? string.Empty;
                return dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : string.Empty;
            }
        }

        public static void ShowInsertGoodsTactic(TBPlus.Modules.Entities.Insert.ESearchType type, EventHandler<TBPlus.Modules.Interfaces.Insert.InsertedEventArgs> inserted, bool x3, bool x4, bool x5)
        {
            if (type == TBPlus.Modules.Entities.Insert.ESearchType.Tactics)
            {
                // 公式：从公式表中选（可多选）
                var formulas = new CheckedListBox { Name = "formulas", CheckOnClick = true, FormattingEnabled = true, Size = new Size(300, 300) };
                formulas.Items.AddRange(tbnative.CNativeStrategy.All().Select(x => (object)new BriviVik.Modules.Model.Quote.CFuncModel(x)).ToArray());
                formulas.Format += (s, e) => e.Value = ((BriviVik.Modules.Model.Quote.CFuncModel)e.ListItem).Code + " " + ((BriviVik.Modules.Model.Quote.CFuncModel)e.ListItem).Name;
                var host = new UserControl { Size = formulas.Size };
                var ok = new Button { Text = "确定", Dock = DockStyle.Bottom };
                ok.Click += (s, e) => host.ParentForm.DialogResult = DialogResult.OK;
                formulas.Dock = DockStyle.Fill;
                host.Controls.Add(formulas);
                host.Controls.Add(ok);
                if (ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(host, new FormOptions("选择公式") { FormSize = host.Size, PressEscKeyToClose = true }) == DialogResult.OK)
                {
                    inserted(null, new TBPlus.Modules.Interfaces.Insert.InsertedEventArgs { InsertTacticItems = formulas.CheckedItems.Cast<BriviVik.Modules.Model.Quote.CFuncModel>().ToList() });
                }
                return;
            }
            var items = ShowInsertGoods(string.Empty, false);
            if (items != null)
            {
                inserted(null, new TBPlus.Modules.Interfaces.Insert.InsertedEventArgs { InsertGoodsItems = items });
            }
        }

        public static void ShowInsertGoodsTactic(Keys key, ZenleTec.Modules.Entities.Insert.ESearchType type, EventHandler<ZenleTec.Modules.Interfaces.Insert.InsertedEventArgs> inserted)
        {
            if (IsSearchKey(key))
            {
                var items = ShowInsertGoods(KeyText(key), true);
                if (items != null)
                {
                    inserted(null, new ZenleTec.Modules.Interfaces.Insert.InsertedEventArgs { InsertGoodsItems = items });
                }
            }
        }

        public static void ShowInsertGoodsTactic(ZenleTec.Modules.Entities.Insert.ESearchType type, EventHandler<ZenleTec.Modules.Interfaces.Insert.InsertedEventArgs> inserted, bool x3)
        {
            var items = ShowInsertGoods(string.Empty, type == ZenleTec.Modules.Entities.Insert.ESearchType.Option);
            if (items != null)
            {
                inserted(null, new ZenleTec.Modules.Interfaces.Insert.InsertedEventArgs { InsertGoodsItems = items });
            }
        }
    }

    /// <summary>文件对话框的用途</summary>
    public enum ExportType
    {
        None,
        ImportFile,
        XML,
    }

    public static class FormHelper
    {
        /// <summary>在窗口里打开控件（非模态）</summary>
        public static void ShowUserControlForm(Control control, Form owner, string title, bool x4, bool x5, bool x6)
        {
            ServiceLocator.Current.GetInstance<IModuleService>().ShowUserControl(control, new FormOptions(title ?? control.Text) { Owner = owner });
        }

        /// <summary>放着控件的对话框窗口（由调用方显示）</summary>
        public static Form CreateUserControlForm(Control control, Form owner, bool isDialog)
        {
            var form = new Form { Owner = owner, StartPosition = FormStartPosition.CenterParent, ClientSize = control.Size };
            // 窗口不小于控件：调用方再设的宽高只能放大窗口（Mono 在窗口建出前不按 MinimumSize 限宽高，载入时补上）
            form.MinimumSize = form.Size;
            form.Load += (s, e) => form.Size = new Size(Math.Max(form.Width, form.MinimumSize.Width), Math.Max(form.Height, form.MinimumSize.Height));
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            return form;
        }

        /// <summary>以对话框打开控件</summary>
        public static DialogResult DialogUserControl(Control control, Form owner)
        {
            return ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(control, new FormOptions(control.Text) { FormSize = control.Size, Owner = owner, ShowDialog = true });
        }

        /// <summary>在宿主窗口中打开模块控件</summary>
        public static void ShowForm(BriviVik.Modules.Model.ModuleItem item, Control control, Form owner, bool x4, bool x5, bool x6, bool x7, bool x8, bool x9 = false, bool x10 = false)
        {
            ServiceLocator.Current.GetInstance<IModuleService>().ShowUserControl(control, new FormOptions(item?.ModuleTitle ?? control.Text) { FormSize = new Size(900, 560), Owner = owner });
        }
    }
}

namespace BriviVik.Modules.Common.Dialog
{
    public enum DialogActions
    {
        DialogOk,
        DialogOkCancel,
    }

    public enum DialogBoxResult
    {
        OK,
        Cancel,
    }

    /// <summary>提示框（HTML 标记去掉后显示）</summary>
    public static class DialogManager
    {
        public static DialogBoxResult DialogResult(string message, string title, DialogActions actions)
        {
            var text = System.Text.RegularExpressions.Regex.Replace(message.Replace("<br/>", Environment.NewLine), "<[^>]+>", string.Empty);
            var buttons = actions == DialogActions.DialogOkCancel ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK;
            return MessageBox.Show(text, title, buttons) == System.Windows.Forms.DialogResult.OK ? DialogBoxResult.OK : DialogBoxResult.Cancel;
        }
    }
}

namespace BriviVik.Modules.Common.UIHelpers.Skin
{
    public enum ToastNotificationType
    {
        NotificationSignalMagenta,
    }
}

namespace BriviVik.Modules.Common.Services
{
    using System.Linq;
    using tbnative;
    using TBPlus.Modules.Entities.Tactic;
    using TBPlus.Services.Model.GoodsProperty;

    /// <summary>策略报告：按合约的日线执行各公式，记下各输出在最后一根K线上的值</summary>
    public class JobService
    {
        public static JobService Instance { get; } = new JobService();

        /// <summary>已生成的报告：合约、公式|输出 → 值</summary>
        public List<Tuple<GoodsKey, Dictionary<string, object>>> Reports { get; } = new List<Tuple<GoodsKey, Dictionary<string, object>>>();

        /// <summary>生成一个合约的报告；返回出错信息，成功时为空串</summary>
        public string FirstPhaseMakeReport(GoodsKey key, bool x2, List<CTacticSetting> tactics, ref int makingIndex)
        {
            var codeId = key.ConvertToCodeID();
            if (NativeQuoteSource.GetHistoryBars(codeId.id, 1).Count == 0)
            {
                return "没有" + key.Goods + "的行情数据";
            }
            var valid = tactics.Where(t => t.Master?.NativeStrategy != null).ToList();
            var report = new Dictionary<string, object>();
            using (var exec = new TBNativeStrategyExecute(null))
            {
                exec.InsertInstrument(new NativeDataRange { CodeID = codeId, BarCount = 250 }, null);
                valid.ForEach(t => exec.InsertStrategy(new NativeStrategyInfo { name = t.Master.Code, author = t.Master.Author, @params = t.Parameters.Select(p => p.ConvertToDPR()).ToList() }));
                exec.ExecuteAllStrategy();
                foreach (var t in valid)
                {
                    foreach (var plot in t.Master.NativeStrategy.GetPlotInfo())
                    {
                        report[t.Master.Code + "|" + plot.strName] = (object)exec.GetPlotStringValue(0, t.Master.Code, plot.strName) ?? exec.GetPlotNumericValue(0, t.Master.Code, plot.strName);
                    }
                }
            }
            lock (Reports)
            {
                Reports.Add(Tuple.Create(key, report));
            }
            makingIndex++;
            return string.Empty;
        }
    }
}

namespace BriviVik.Modules.Common.Common
{
    using System.Windows.Forms;

    public static class TreeNodeHelper
    {
        /// <summary>勾选传给下级；上级在下级全勾时勾上，否则取消</summary>
        public static void CheckTreeNode(TreeNode node)
        {
            void Down(TreeNode n)
            {
                foreach (TreeNode c in n.Nodes)
                {
                    c.Checked = n.Checked;
                    Down(c);
                }
            }
            Down(node);
            for (var p = node.Parent; p != null; p = p.Parent)
            {
                p.Checked = p.Nodes.Cast<TreeNode>().All(x => x.Checked);
            }
        }

        /// <summary>勾选节点的 Tag（onlyLeaf 时只取叶子）</summary>
        public static List<object> GetCheckNodesData(TreeNode root, bool onlyLeaf)
        {
            var result = new List<object>();
            void Walk(TreeNode n)
            {
                if (n.Checked && n.Tag != null && (!onlyLeaf || n.Nodes.Count == 0))
                {
                    result.Add(n.Tag);
                }
                foreach (TreeNode c in n.Nodes)
                {
                    Walk(c);
                }
            }
            Walk(root);
            return result;
        }
    }
}
