// Stand-in for the terminal's BriviVik.Modules.Common: view-model base, layout base and the board-tree picker control.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Model;

namespace BriviVik.Modules.Common.ViewModels
{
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
    public class DataRangeSettingViewModel
    {
        public TBPlus.Modules.Entities.TradeUnit.DataRangeSetting DataRangeSetting { get; private set; }

        public TBPlus.Modules.Entities.TradeUnit.KChartGoodsDataSetting KChartGoodsDataSetting { get; private set; }

        public void Init(TBPlus.Modules.Entities.TradeUnit.DataRangeSetting dataRangeSetting, TBPlus.Modules.Entities.TradeUnit.KChartGoodsDataSetting kChartGoodsDataSetting)
        {
            DataRangeSetting = dataRangeSetting;
            KChartGoodsDataSetting = kChartGoodsDataSetting;
        }
    }

    /// <summary>可接收联动消息的视图模型</summary>
    public class BaseGangedViewModel : ViewModelCore
    {
        public List<BaseGangedViewModel> SubGangedViewModelList { get; } = new List<BaseGangedViewModel>();

        public virtual void ReceiveGangedMsg(tbnative.FutureBiz.GangedMsg gangedMsg)
        {
        }
    }
}

namespace BriviVik.Modules.Common.Model
{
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

        private readonly string nativeRootId;
        private readonly bool showNative = true;
        private readonly bool showCustom;

        /// <summary>
        /// 可只列某个一级板块（nativeRootId，如期权 O）之下的板块；showNative 为 false 时不列行情源板块；showCustom 时列出自定义板块。
        /// </summary>
        public QuotesTypesView(bool leafOnly, bool checkable, bool? showNative, string nativeRootId, string customRootId, bool showCustom, bool x7, bool x8)
            : this(leafOnly, checkable)
        {
            this.showNative = showNative ?? true;
            this.nativeRootId = nativeRootId;
            this.showCustom = showCustom;
        }

        public QuotesTypesView(bool leafOnly, bool checkable)
        {
            this.leafOnly = leafOnly;
            tree.CheckBoxes = checkable;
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
                    root.Nodes.Add(new TreeNode(g.Title) { Tag = new QuotesType { Title = g.Title, CustomQuotesID = g.ID, Type = EQuotesType.CustomQuotes, ParentID = (QuotesType)root.Tag } });
                }
                tree.Nodes.Add(root);
            }
            foreach (var type in QuotesTypeHelper.GetAllFirstStepQuoteTypes().Where(t => showNative && (nativeRootId == null || t.NativeSecDataID == nativeRootId)))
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

        public QuotesType SelectedQuotesType => tree.SelectedNode?.Tag as QuotesType;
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
    public class InsertGoodsItem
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
        private static List<InsertGoodsItem> ShowInsertGoods(string text, bool optionOnly)
        {
            var view = new InsertGoodsView(text, optionOnly);
            var ok = ServiceLocator.Current.GetInstance<IModuleService>().DialogUserControl(view, new FormOptions("键盘精灵") { FormSize = view.Size, PressEscKeyToClose = true }) == DialogResult.OK;
            return ok && view.Selected.HasValue ? new List<InsertGoodsItem> { new InsertGoodsItem { CodeID = new InsertGoodsCode { nCodeID = new InsertNativeCode { CodeID = view.Selected.Value } } } } : null;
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

        public static void ShowInsertGoodsTactic(TBPlus.Modules.Entities.Insert.ESearchType type, EventHandler<TBPlus.Modules.Interfaces.Insert.InsertedEventArgs> inserted, bool x3, bool x4, bool x5)
        {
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
            var form = new Form { Owner = owner, StartPosition = FormStartPosition.CenterParent };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            return form;
        }

        /// <summary>在宿主窗口中打开模块控件</summary>
        public static void ShowForm(BriviVik.Modules.Model.ModuleItem item, Control control, Form owner, bool x4, bool x5, bool x6, bool x7, bool x8, bool x9 = false, bool x10 = false)
        {
            ServiceLocator.Current.GetInstance<IModuleService>().ShowUserControl(control, new FormOptions(item?.ModuleTitle ?? control.Text) { FormSize = new Size(900, 560), Owner = owner });
        }
    }
}
