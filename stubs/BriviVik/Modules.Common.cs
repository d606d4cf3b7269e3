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
            foreach (var type in QuotesTypeHelper.GetAllFirstStepQuoteTypes())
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
