// Stand-in for the terminal's module UI base (BriviVik.Modules.Common.Forms / .Common / .DevExpressEx): the host page base
// BaseUserControl, theme colours, the DevExpress grid helpers and the option board's choice items.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Common.Theme;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using tbnative;

namespace BriviVik.Common
{
    public enum ThemeType
    {
        Black,
        Classic,
        Light,
        LightTheme = Light,
        TDXBlueTheme,
        White,
    }

    /// <summary>宿主认得的模块（每次取一个新项）</summary>
    public static partial class ModuleItemConstant
    {
        public static ModuleItem OptionQuotes => new ModuleItem("OptionQuotes", "期权T型报价");

        public static ModuleItem OptionQuotesGroup => new ModuleItem("OptionQuotesGroup", "期权报价");

        public static ModuleItem SuperChart => new ModuleItem("SuperChart", "K线图");

        public static ModuleItem Quotes => new ModuleItem("Quotes", "行情报价");

        public static ModuleItem IndexQuotesGroup => new ModuleItem("IndexQuotesGroup", "指数行情");

        public static ModuleItem FormQuotePage => new ModuleItem("FormQuotePage", "行情页");

        public static ModuleItem CustomPage => new ModuleItem("CustomPage", "自定义页");

        public static ModuleItem EnchangePositionOrderView => new ModuleItem("EnchangePositionOrderView", "持仓排名");
    }

    /// <summary>宿主的提示文字与图片（空白占位）</summary>
    public static partial class Resources
    {
        private static Bitmap Blank => new Bitmap(16, 16);

        public static string Confirm => "确认";

        public static string Prompt => "提示";

        public static Image RSpread => Blank;
        public static Image right_b_16 => Blank;
        public static Image maximize_16 => Blank;
        public static Image restore_16 => Blank;
        public static Image nav_icon_batch_order_16 => Blank;
        public static Image nav_icon_custom_fieldsetting_16 => Blank;
        public static Image nav_icon_custom_quotes_16 => Blank;
        public static Image nav_icon_export_csvfile_16 => Blank;
        public static Image nav_icon_fontcolor_16 => Blank;
        public static Image nav_icon_fq_16 => Blank;
        public static Image nav_icon_group_16 => Blank;
        public static Image nav_icon_kline_16 => Blank;
        public static Image nav_icon_merge_quotes_type_16 => Blank;
        public static Image nav_icon_restore_deflayout_16 => Blank;
        public static Image nav_icon_stockpicker_16 => Blank;
        public static Image nav_icon_time_sale_16 => Blank;
        public static Image nav_icon_top_16 => Blank;
        public static Image nav_icon_zoom_window_16 => Blank;
        public static Image nav_icon_zuhe_16 => Blank;
    }
}

namespace BriviVik.Common.Theme
{
    public enum EElementColor
    {
        BackGround1,
        Edging,
        FrontSubColor,
        LineColor,
        rfTextPrice,
        c5,
        c8,
        c10,
        c11,
        c12,
        c15,
        c17,
        gridRowColorOdd,
        gridRowForeColor,
        gridHeaderColor,
        gridHeaderBackColor,
        gridRowColorFocused,
        SelectedForeColor,
        NormalForeColor,
        TextBase,
        Text01,
        Text02,
        TextCanceled,
        NormalText,
        SelectedText,
        PriceUp,
        PriceDown,
        MainContractMark,
        BackgroundPrice,
        F01,
        F03,
        F04,
    }
}

namespace BriviVik.Modules.Common.Forms
{
    public enum PriceChangeStatus
    {
        None,
        NoChange = None,
        NoChanged = None,
        Up,
        Increase = Up,
        Down,
        Decrease = Down,
    }

    /// <summary>主题颜色：深色主题为黑底，浅色主题为白底</summary>
    public static partial class ThemeColors
    {
        private static ThemeType Theme = ThemeType.Black;

        /// <summary>换主题（宿主切换主题时）</summary>
        public static void SetTheme(ThemeType themeType) => Theme = themeType;

        private static bool IsLight => Theme == ThemeType.Light || Theme == ThemeType.White;

        public static Color ColorDefaultBgQuote => IsLight ? Color.White : Color.Black;

        public static Color ColorDefaultLineQuote => IsLight ? Color.FromArgb(220, 220, 220) : Color.FromArgb(50, 50, 50);

        public static Color ColorSelectedRowQuote => IsLight ? Color.FromArgb(235, 210, 185) : Color.FromArgb(32, 48, 64);

        public static Color QuoteNormalTextColor => IsLight ? Color.Black : Color.FromArgb(220, 220, 220);

        /// <summary>持仓类列的底色</summary>
        public static Color ColorDefaultfPositionBg => IsLight ? Color.FromArgb(250, 250, 235) : Color.FromArgb(30, 30, 30);

        /// <summary>按当前主题重取颜色设置（颜色由主题算出，无需另读）</summary>
        public static void LoadColorSettings()
        {
        }

        public static void ApplyColorSettings()
        {
            LoadColorSettings();
        }

        public static Color GetBackColor2(ThemeType themeType) => themeType == ThemeType.Light || themeType == ThemeType.White ? Color.White : Color.Black;

        public static Color GetElementColor(EElementColor element)
        {
            switch (element)
            {
                case EElementColor.BackGround1:
                    return ColorDefaultBgQuote;
                case EElementColor.Edging:
                    return ColorDefaultLineQuote;
                case EElementColor.LineColor:
                    return ColorSelectedRowQuote;
                case EElementColor.gridRowColorOdd:
                    return ColorDefaultBgQuote;
                case EElementColor.gridHeaderBackColor:
                    return IsLight ? Color.FromArgb(235, 235, 235) : Color.FromArgb(40, 40, 40);
                case EElementColor.gridRowColorFocused:
                    return ColorSelectedRowQuote;
                case EElementColor.c8:
                    return Color.Gold;
                case EElementColor.c11:
                    return Color.FromArgb(255, 60, 60);
                case EElementColor.c12:
                    return Color.FromArgb(0, 200, 0);
                case EElementColor.c17:
                    return Color.Gray;
                case EElementColor.PriceUp:
                    return Color.FromArgb(230, 0, 0);
                case EElementColor.PriceDown:
                    return Color.FromArgb(0, 150, 0);
                case EElementColor.Text02:
                case EElementColor.MainContractMark:
                    return Color.FromArgb(234, 85, 4);
                case EElementColor.TextCanceled:
                    return Color.Gray;
                case EElementColor.SelectedText:
                case EElementColor.BackgroundPrice:
                    return Color.White;
                case EElementColor.F03:
                    return ColorDefaultBgQuote;
                case EElementColor.F04:
                    return IsLight ? Color.FromArgb(204, 232, 255) : Color.FromArgb(48, 48, 48);
                default:
                    return QuoteNormalTextColor;
            }
        }
    }

    /// <summary>按屏幕 DPI 缩放控件；fill 时填满所在的容器</summary>
    public static class ControlAppearance
    {
        /// <summary>焦点在控件或其子控件上</summary>
        public static bool HasFocused(this Control control) => control.ContainsFocus;

        public static void ControlAutoSize(Control control, bool scaleFont = false, bool x3 = false, bool x4 = false, bool fill = true)
        {
            if (fill)
            {
                control.Dock = DockStyle.Fill;
            }
            var sx = TBUtils.Common.Win32Helper.ScaleX;
            var sy = TBUtils.Common.Win32Helper.ScaleY;
            if (Math.Abs(sx - 1) > 0.01 || Math.Abs(sy - 1) > 0.01)
            {
                control.Scale(new SizeF(sx, sy));
            }
        }
    }

    /// <summary>
    /// 宿主页面的基类：模块项、工作区名、主题与清理。
    /// </summary>
    public partial class BaseUserControl : UserControl
    {
        /// <summary>页控件铺满所在的容器</summary>
        public BaseUserControl()
        {
            Dock = DockStyle.Fill;
        }

        public ModuleItem ModuleItemInfo { get; set; }

        public string WorkspaceName { get; set; }

        public bool WorkspaceIsLoaded { get; set; }

        /// <summary>是否嵌在另一个页面里（宿主页面直接放的控件为 false）</summary>
        public bool InPage => Parent != null && Parent.FindForm() != null && !(Parent is TabPage && Parent.Parent?.Parent is BriviVik.Common.CMainForm);

        public bool IsCleared { get; private set; }

        public bool UseThemeChanged { get; set; }

        public bool UseExStyleComposited { get; set; }

        public bool IsHideMenuShortcutKey { get; set; }

        public bool IsGroupModule { get; set; }

        public Form Form => FindForm();

        public string GetModuleContentName() => ModuleItemInfo?.ModuleName ?? Name;

        public virtual void SetTheme(ThemeType themeType)
        {
        }

        public virtual void Cleanup()
        {
            IsCleared = true;
            UnhookForm();
        }

        public void ControlAutoSize(bool x1, bool x2, bool x3, bool x4)
        {
            ControlAppearance.ControlAutoSize(this, x1, x2, x3, x4);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !IsCleared)
            {
                Cleanup();
            }
            base.Dispose(disposing);
        }
    }
}

namespace BriviVik.Modules.Common
{
    /// <summary>表格控件的附加数据：布局文件与菜单的 BarManager</summary>
    public class GridControlTag
    {
        public object Tag { get; set; }

        public string LayoutFile { get; set; }

        public object Extra { get; set; }

        public bool IsIgnoreLayout { get; set; }

        /// <summary>初始列状态（恢复默认布局用）</summary>
        internal List<Tuple<GridColumn, bool, int, int>> DefaultLayout;
    }

    public static class SkinManager
    {
        public static void UseThemeSkin(Control control)
        {
            control.BackColor = Forms.ThemeColors.ColorDefaultBgQuote;
            control.ForeColor = Forms.ThemeColors.QuoteNormalTextColor;
        }
    }

    /// <summary>DevExpress 表格的常用操作：初始化、右键菜单项、布局保存与恢复（恢复布局如库一样不触发 ColumnPositionChanged）</summary>
    public static partial class DevWfHelper
    {
        private static GridView View(GridControl grid) => grid.MainView;

        public static void InitGridControl(GridControl grid, bool useLayout = false, string layoutFile = "", string extra = "", bool x5 = false, bool x6 = false, BarManager barManager = null, Action restoreTheme = null)
        {
            var tag = new GridControlTag { Tag = barManager, LayoutFile = layoutFile, Extra = extra };
            tag.DefaultLayout = View(grid).Columns.Select(c => Tuple.Create(c, c.Visible, c.VisibleIndex, c.Width)).ToList();
            grid.Tag = tag;
            if (useLayout && File.Exists(layoutFile))
            {
                foreach (var line in File.ReadAllLines(layoutFile))
                {
                    var f = line.Split(',');
                    var c = View(grid).Columns.FirstOrDefault(x => x.Name == f[0]);
                    if (f.Length == 3 && c != null)
                    {
                        View(grid).MoveColumn(c, int.Parse(f[1]), false);
                        c.Width = int.Parse(f[2]);
                    }
                }
            }
        }

        public static void SaveGridControlLayout(GridControl grid)
        {
            var tag = grid.Tag as GridControlTag;
            if (tag == null || tag.IsIgnoreLayout || string.IsNullOrEmpty(tag.LayoutFile))
            {
                return;
            }
            var path = tag.LayoutFile.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, View(grid).Columns.OrderBy(c => c.VisibleIndex).Select(c => $"{c.Name},{c.VisibleIndex},{c.Width}"));
        }

        public static void RestoreDefGridLayout(GridControl grid)
        {
            if (grid.Tag is GridControlTag tag && tag.DefaultLayout != null)
            {
                foreach (var c in tag.DefaultLayout.OrderBy(x => x.Item3))
                {
                    View(grid).MoveColumn(c.Item1, c.Item2 ? c.Item3 : -1, false);
                    c.Item1.Width = c.Item4;
                }
            }
            View(grid).SortInfo.Clear();
        }

        public static void SetIsIgnoreLayout(this GridControl grid, bool ignore)
        {
            if (grid.Tag is GridControlTag tag)
            {
                tag.IsIgnoreLayout = ignore;
            }
        }

        /// <summary>“显示列”子菜单：每列一项勾选</summary>
        public static void AddGridViewPopupMenuShowColumns(IEnumerable<GridColumn> columns, PopupMenu menu)
        {
            var sub = new BarSubItem { Caption = "显示列" };
            foreach (var c in columns)
            {
                var item = new BarCheckItem { Caption = c.Caption, Checked = c.Visible };
                item.ItemClick += (s, e) => c.Visible = item.Checked;
                sub.ItemLinks.Add(item);
            }
            menu.ItemLinks.Add(sub);
        }

        public static void AddGridViewPopupMenuBastFitAllColumn(GridControl grid, PopupMenu menu, bool beginGroup)
        {
            var item = new BarButtonItem { Caption = "自动列宽" };
            item.ItemClick += (s, e) => View(grid).BestFitColumns();
            menu.ItemLinks.Add(item, beginGroup);
        }
    }
}

namespace BriviVik.Modules.Common.DevExpressEx
{
    /// <summary>终端的表格视图</summary>
    public class GridViewEx : GridView
    {
    }

    public static class GridViewExtensions
    {
        /// <summary>按内容调列宽</summary>
        public static void BestFitColumnContentWidth(this GridView view)
        {
            view.BestFitColumns();
        }
    }

    public enum StrikePriceType
    {
        Normal,
        UpTActive,
        DownTActive,
    }

    /// <summary>期权品种类别（按交易所）</summary>
    public class ContractCategory
    {
        public string Category { get; set; }

        public NativeExchange Exchange { get; set; }

        public override string ToString() => Category;
    }
}

namespace BriviVik.Modules.Entities
{
    /// <summary>期权标的</summary>
    public class TargetInfo
    {
        public NativeCodeID CodeID { get; set; }

        public string Name { get; set; }

        public override string ToString() => Name;
    }

    /// <summary>期权到期月</summary>
    public class ContractExpiredInfo
    {
        public DateTime Date { get; set; }

        public string ExpiredType { get; set; }

        public string ExpiredDate => Date.ToString("yyyy-MM-dd");

        public override string ToString() => ExpiredType;
    }
}

namespace BriviVik.Modules.Common.Forms
{
    /// <summary>行情订阅：每个订阅者一组合约，行情源推送所有订阅者的合约</summary>
    public static partial class SubscribeHelper
    {
        private static readonly Dictionary<int, List<long>> subscribers = new Dictionary<int, List<long>>();

        public static void SubscribeMarketData(List<NativeCodeID> codeIds, int subscriberId)
        {
            lock (subscribers)
            {
                UnSubscribeQuote(subscriberId);
                subscribers[subscriberId] = codeIds.Select(c => c.id).ToList();
                NativeQuoteSource.Subscribe(subscribers[subscriberId]);
            }
        }

        public static void UnSubscribeQuote(int subscriberId)
        {
            lock (subscribers)
            {
                if (subscribers.TryGetValue(subscriberId, out var ids))
                {
                    subscribers.Remove(subscriberId);
                    var still = subscribers.Values.SelectMany(x => x).ToList();
                    NativeQuoteSource.Unsubscribe(ids.Except(still));
                }
            }
        }
    }
}
