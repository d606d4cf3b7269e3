// Stand-in for the terminal's host pieces that the futures board (FuturesQuotes) uses: the page base's title, maximize and
// form-key events, the board titles, code marks, base-data status, cell formats and colours, the grid's layout files, menu
// items and CSV export.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Modules.Common.Forms;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using tbnative;

namespace BriviVik.Common
{
    public static partial class ModuleItemConstant
    {
        /// <summary>自定义板块的行情页（FuturesQuotes）</summary>
        public static ModuleItem QuoteCustom => new ModuleItem("QuoteCustom", "板块行情");
    }

    /// <summary>界面图标（空白占位图）</summary>
    public static partial class Resources
    {
        public static Image nav_icon_save_deflayout_16 => new Bitmap(16, 16);
        public static Image nav_icon_kuai_su_16 => new Bitmap(16, 16);
        public static Image restore_b_16 => new Bitmap(16, 16);
        public static Image maximize_b_16 => new Bitmap(16, 16);
    }

    public static partial class SysGlobals
    {
        private static readonly HashSet<Control> loadedControls = new HashSet<Control>();

        /// <summary>控件是否已载入过（第一次问时记下）</summary>
        public static bool GetControlLoadedFlag(Control control)
        {
            lock (loadedControls)
            {
                return !loadedControls.Add(control);
            }
        }
    }

    public static partial class QuotesTypeHelper
    {
        public const string UserCustomIndexQuoteID = "UserCustomIndexQuote";

        /// <summary>板块的标题：自定义板块为其名称，其它为“上级_本级”</summary>
        public static string GetQuotesTitle(QuotesType type, string customQuoteID)
        {
            if (!string.IsNullOrEmpty(customQuoteID) && SysGlobals.CustomQuoteList.TryGetQuoteItem(customQuoteID, out var item))
            {
                return item.Title;
            }
            return type?.TitleWithParent ?? string.Empty;
        }
    }

    public static partial class CommonHelper
    {
        /// <summary>“添加到自定义行情”菜单的分组：除去给出的板块</summary>
        public static List<CustomQuoteGroup> GetMenuCustomQuoteGroupList(List<string> excludeIds)
        {
            return SysGlobals.CustomQuoteList
                .Select(g => new CustomQuoteGroup(g.Name) { CustomQuoteItems = g.CustomQuoteItems.Where(x => !excludeIds.Contains(x.ID)).ToList() })
                .Where(g => g.CustomQuoteItems.Count > 0).ToList();
        }

        /// <summary>表格默认布局文件（按控件类型）</summary>
        public static string GetGridControlDefaultLayoutFileName(string typeName) => Path.Combine(SystemConfig.UserLayoutFilePath, typeName + ".default");

        /// <summary>合约的第 index 个标记（1～10）</summary>
        public static string GetCodeIDMark(long codeId, int index) => TBControls.Core.CodeCommentManager.GetMark(codeId, index);

        /// <summary>名称后的标记星号：有标记的合约加 *</summary>
        public static string GetMarkStarStr(long codeId) => TBControls.Core.CodeCommentManager.GetCodeComment(codeId) == null ? string.Empty : "*";

        public static void SetCodeMarkContent(long codeId, int index, string content) => TBControls.Core.CodeCommentManager.SetMark(codeId, index, content);

        /// <summary>终端的长整数时间（yyyyMMddHHmmss，"MS" 时带毫秒）转时间</summary>
        public static DateTime TBLongDateToDateTime(long value, string unit) => value == 0 ? DateTime.MinValue : DateTime.ParseExact(value.ToString(), unit == "MS" ? "yyyyMMddHHmmssfff" : "yyyyMMddHHmmss", System.Globalization.CultureInfo.InvariantCulture);
    }
}

namespace BriviVik.Modules.Common.Forms
{
    public partial class BaseUserControl
    {
        /// <summary>接收所在窗口的按键（页在载入时挂上）</summary>
        public bool UseFormKeyEvent { get; set; }

        /// <summary>再挂上所在窗口的按键事件（换了窗口时）</summary>
        public void EnsureKeyEvents() => HookForm();

        /// <summary>定时读基础数据的板块项是否有效</summary>
        public bool IsBaseDataStatusEnabled(BaseDataStatus status) => status.Enable;
    }

    /// <summary>常用绘制资源</summary>
    public class GDIResHelper
    {
        public static GDIResHelper Instance { get; } = new GDIResHelper();

        public StringFormat CenterFormat { get; } = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
    }
}

namespace BriviVik.Modules
{
    /// <summary>列显示切换后的回调</summary>
    public delegate void ShowColumnDelegate();
}

namespace BriviVik.Modules.Common
{

    public static partial class DevWfHelper
    {
        /// <summary>测试设置：代替用户在保存文件对话框里选文件（参数为建议的文件名）</summary>
        public static Func<string, string> SaveFileHandler;

        /// <summary>表格列的对齐（两种对齐枚举的取值一一对应）</summary>
        public static HorzAlignment ConvertHAligment(TBControls.TableControl.Element.HorzAlignment alignment) => (HorzAlignment)(int)alignment;

        /// <summary>列的固定方式（None、Left、Right 按值对应）</summary>
        public static FixedStyle ConvertFixedStyle(System.Enum style) => (FixedStyle)Convert.ToInt32(style);

        public static BarButtonItem CreateBarButtonMenuItem(string caption, string shortcut = null, string hint = null) =>
            new BarButtonItem { Caption = caption, ShortcutKeyDisplayString = shortcut, Hint = hint };

        public static BarSubItem CreateBarSubMenuItem(string caption) => new BarSubItem { Caption = caption };

        public static BarCheckItem CreateBarCheckMenuItem(string caption, bool isChecked, object tag = null, int groupIndex = 0) =>
            new BarCheckItem { Caption = caption, Checked = isChecked, Tag = tag, GroupIndex = groupIndex };

        public static BarEditItem CreateBarEditMenuItem(string caption, bool value) => new BarEditItem { Caption = caption, EditValue = value };

        /// <summary>“显示列”子菜单（按视图的列）</summary>
        public static void AddGridViewPopupMenuShowColumns(GridView view, PopupMenu menu)
        {
            AddGridViewPopupMenuShowColumns(view.Columns, menu);
        }

        /// <summary>“保存布局”：把当前列布局写到表格的布局文件</summary>
        public static void AddGridViewPopupMenuSaveDefLayout(GridControl grid, PopupMenu menu)
        {
            var item = new BarButtonItem { Caption = "保存布局" };
            item.ItemClick += (s, e) => SaveGridControlLayout(grid);
            menu.ItemLinks.Add(item);
        }

        /// <summary>按内容调列宽，每列再留些空</summary>
        public static void BestFitColumnsAddWidth(GridView view)
        {
            view.BestFitColumns();
            foreach (var c in view.VisibleColumns)
            {
                c.Width += 6;
            }
        }

        /// <summary>把列布局写到给出的文件</summary>
        public static void SaveGridControlLayout(GridControl grid, string file)
        {
            var path = file.Replace('\\', Path.DirectorySeparatorChar);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, grid.MainView.Columns.Select(c => $"{c.FieldName},{c.VisibleIndex},{c.Width}"));
        }

        /// <summary>从表格的布局文件恢复列布局</summary>
        public static void RestoreGridControlLayout(GridControl grid)
        {
            var tag = grid.Tag as GridControlTag;
            if (tag != null && !tag.IsIgnoreLayout && !string.IsNullOrEmpty(tag.LayoutFile))
            {
                RestoreGridControlLayout(grid, tag.LayoutFile, null);
            }
        }

        /// <summary>从文件恢复列布局（列按字段名或列名对应，表格的布局文件记列名；文件里没有的列不动）</summary>
        public static void RestoreGridControlLayout(GridControl grid, string file, string x3)
        {
            var path = file.Replace('\\', Path.DirectorySeparatorChar);
            if (!File.Exists(path))
            {
                return;
            }
            var view = grid.MainView;
            var items = File.ReadAllLines(path).Select(l => l.Split(',')).Where(f => f.Length == 3)
                .Select(f => new { Column = view.Columns.ColumnByFieldName(f[0]) ?? view.Columns.FirstOrDefault(c => c.Name == f[0]), Index = int.Parse(f[1]), Width = int.Parse(f[2]) })
                .Where(x => x.Column != null).ToList();
            foreach (var x in items.OrderBy(x => x.Index))
            {
                view.MoveColumn(x.Column, x.Index, false);
                x.Column.Width = x.Width;
            }
        }

        /// <summary>把表格的可见列（显示顺序）导出为 CSV：先让用户选文件，单元格文本可由 CustomizeCell 改</summary>
        public static void ExportCSVFile(GridControl grid, CsvExportOptionsEx option, string fileName)
        {
            string path;
            if (SaveFileHandler != null)
            {
                path = SaveFileHandler(fileName);
            }
            else
            {
                using (var dialog = new SaveFileDialog { FileName = fileName + ".csv", Filter = "CSV 文件|*.csv" })
                {
                    path = dialog.ShowDialog() == DialogResult.OK ? dialog.FileName : null;
                }
            }
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            var view = grid.MainView;
            var columns = view.VisibleColumns;
            string Cell(string text) => text.IndexOfAny(new[] { ',', '"', '\n' }) >= 0 ? "\"" + text.Replace("\"", "\"\"") + "\"" : text;
            var lines = new List<string> { string.Join(",", columns.Select(c => Cell(c.Caption ?? string.Empty))) };
            for (var row = 0; row < view.RowCount; row++)
            {
                lines.Add(string.Join(",", columns.Select(c =>
                {
                    var e = new CustomizeCellEventArgs { AreaType = SheetAreaType.DataArea, RowHandle = row, ColumnFieldName = c.FieldName, Value = view.GetDisplayText(row, c) };
                    option.RaiseCustomizeCell(e);
                    return Cell(e.Value?.ToString() ?? string.Empty);
                })));
            }
            File.WriteAllLines(path, lines, new UTF8Encoding(true));
        }
    }

    public static class PopupMenuExtensions
    {
        /// <summary>清空菜单项</summary>
        public static void ClearPopupMenuItem(this PopupMenu menu)
        {
            menu.ItemLinks.Clear();
        }
    }

    public static partial class ClientHelper
    {
        /// <summary>联动分组按钮：下拉选组</summary>
        public static void InitGroupIDControl(BarButtonItem button, object viewModel)
        {
        }

        public static void CleanupGangedGroupUC(BarButtonItem button)
        {
        }

        public static void ControlAutoSize(Control control, bool x1, bool x2, bool x3, bool x4) => ControlAppearance.ControlAutoSize(control);
    }
}

namespace BriviVik.Modules.Entities
{
    /// <summary>合约的标记</summary>
    public class CodeCommentEntity
    {
        private readonly List<string> marks;

        public CodeCommentEntity(List<string> marks)
        {
            this.marks = marks;
        }

        /// <summary>有内容的标记：“标记n:内容”</summary>
        public string GetMarksDetails() => string.Join(" ", marks.Select((m, i) => m.Length > 0 ? $"标记{i + 1}:{m}" : null).Where(x => x != null));
    }
}

namespace TBUtils.Common
{
    public static class MessageIDs
    {
        public const string RefreshSysSettings = "RefreshSysSettings";

        public const string AddModulePane = "AddModulePane";

        public const string RefreshCustomQuote = "RefreshCustomQuote";

        public static class SettingIds
        {
            public const string ShowPositionSum = "ShowPositionSum";
        }
    }

    public static partial class NormalCommon
    {
        /// <summary>Unix 毫秒时间戳显示为本地日期（withTime 时带时分秒）</summary>
        public static string UnixMillTimeToSecFormatString(this long value, bool withTime) =>
            value == 0 ? "-" : new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(value).ToLocalTime().ToString(withTime ? "yyyy-MM-dd HH:mm:ss" : "yyyy-MM-dd");
    }

    public static partial class FileHelper
    {
        /// <summary>复制文件（源不存在时不做）</summary>
        public static void FileCopy(string source, string target, bool overwrite)
        {
            if (File.Exists(source))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(source, target, overwrite);
            }
        }

        /// <summary>把目录里的文件复制到另一目录（已有的覆盖；源不存在时只建目标目录）</summary>
        public static void DirectoryCopy(string source, string target)
        {
            Directory.CreateDirectory(target);
            if (Directory.Exists(source))
            {
                foreach (var file in Directory.GetFiles(source))
                {
                    File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
                }
            }
        }
    }
}

namespace BriviVik.Common
{
    using BriviVik.Common.Interface;

    public static partial class AppHelper
    {
        public static Form MainForm => CMainForm;
    }

    public partial class CMainForm
    {
        public void ShowWaitForm(bool x) => Cursor = Cursors.WaitCursor;

        public void CloseWaitForm(bool x) => Cursor = Cursors.Default;
    }

    public partial class ModuleService
    {
        /// <summary>宿主的功能窗口：标题与所给合约（代码、名称、最新价）</summary>
        private void ShowHostWindow(string title, IEnumerable<NativeCodeID> codeIds, Control owner)
        {
            var list = new ListView { View = System.Windows.Forms.View.Details, FullRowSelect = true, Name = "codes" };
            list.Columns.Add("代码", 90);
            list.Columns.Add("名称", 120);
            list.Columns.Add("最新价", 90);
            foreach (var c in codeIds)
            {
                list.Items.Add(new ListViewItem(new[] { c.code, NativeQuoteSource.GetProperty(c.id)?.symbolName, NativeQuoteSource.GetTick(c.id)?.last.ToString() }));
            }
            ShowUserControl(list, new FormOptions(title) { FormSize = new Size(360, 240), Owner = owner?.FindForm() });
        }

        public void ShowPlaceOrder(Form owner, NativeCodeID codeId) => ShowHostWindow("交易师", new[] { codeId }, owner);

        public void ShowNormalPlaceOrderWindow(Form owner, NativeCodeID codeId) => ShowHostWindow("普通下单", new[] { codeId }, owner);

        public void ShowAdjustPositionPlaceOrderByCodeIDWindow(Form owner, NativeCodeID codeId) => ShowHostWindow("调仓下单", new[] { codeId }, owner);

        public void ShowCoverPosition(Form owner, NativeCodeID codeId, object x3) => ShowHostWindow("快速下单", new[] { codeId }, owner);

        public void ShowModePlaceOrderWindow(Control owner, List<NativeCodeID> list, object baccountList, TBPlus.Modules.Entities.StrategyCreator.CPatternItem item) => ShowHostWindow("模式运行 " + item?.StrategyName, list, owner);

        public void ShowBatchOrder(Control owner, List<NativeCodeID> codeIds) => ShowHostWindow("批量下单", codeIds, owner);

        public void ShowAccountPosition(List<NativeCodeID> codeIds) => ShowHostWindow("显示持仓", codeIds, null);

        public void ShowCalculator(Control owner, NativeCodeID codeId) => ShowHostWindow("头寸计算", new[] { codeId }, owner);

        /// <summary>多图：从 startIndex 起 pageMax 张图排成网格</summary>
        public void ShowMultiKLine(ModuleItem item, IControlFactory factory, int count, int startIndex, int pageMax)
        {
            var columns = (int)Math.Ceiling(Math.Sqrt(Math.Max(1, pageMax)));
            var table = new TableLayoutPanel { ColumnCount = columns, RowCount = (pageMax + columns - 1) / columns };
            for (var i = 0; i < pageMax; i++)
            {
                var chart = factory.Create(startIndex + i);
                if (chart != null)
                {
                    chart.Dock = DockStyle.Fill;
                    table.Controls.Add(chart);
                }
            }
            ShowUserControl(table, new FormOptions(item.ModuleTitle) { FormSize = new Size(1000, 700) });
        }

        public void ShowDocument(Control view, string contentName, object viewModel, ModuleItem item) => AppHelper.CMainForm?.OpenPage(view, item.ModuleTitle);
    }
}

namespace BriviVik.Common.Interface
{
    public partial interface IModuleService
    {
        void ShowRelatedQuotesType(long codeId, bool closeWhenNotFound);

        void ShowQuotesMarks(List<long> codeIds);

        void ShowPlaceOrder(Form owner, NativeCodeID codeId);

        void ShowNormalPlaceOrderWindow(Form owner, NativeCodeID codeId);

        void ShowAdjustPositionPlaceOrderByCodeIDWindow(Form owner, NativeCodeID codeId);

        void ShowCoverPosition(Form owner, NativeCodeID codeId, object x3);

        void ShowModePlaceOrderWindow(Control owner, List<NativeCodeID> list, object baccountList, TBPlus.Modules.Entities.StrategyCreator.CPatternItem item);

        void ShowBatchOrder(Control owner, List<NativeCodeID> codeIds);

        void ShowAccountPosition(List<NativeCodeID> codeIds);

        void ShowCalculator(Control owner, NativeCodeID codeId);

        void ShowMultiKLine(ModuleItem item, IControlFactory factory, int count, int startIndex, int pageMax);

        void ShowDocument(Control view, string contentName, object viewModel, ModuleItem item);

        void SaveWorkspace(Form form, bool x2);
    }
}

namespace BriviVik.Common.CustomQuote
{
    public static partial class CustomQuoteHelper
    {
        public static void AddToCustomQuoteGroup(string customQuotesID, List<NativeCodeID> codeIds) => AddToCustomQuoteGroupEx(customQuotesID, codeIds, false, false, default(NativeCodeID));

        public static void AddToCustomQuoteGroup(string customQuotesID, List<NativeCodeID> codeIds, bool x3, bool x4, NativeCodeID x5) => AddToCustomQuoteGroupEx(customQuotesID, codeIds, x3, x4, x5);
    }
}

namespace BriviVik.Modules.Common.Forms
{
    public static partial class SubscribeHelper
    {
        /// <summary>快照订阅（历史时段）：与实时订阅同一行情源</summary>
        public static void SubscribeSnapshot(List<NativeCodeID> codeIds)
        {
            if (codeIds != null)
            {
                NativeQuoteSource.Subscribe(codeIds.Select(c => c.id));
            }
        }
    }
}

namespace BriviVik.Modules.Common
{
    public static partial class ClientHelper
    {
        /// <summary>按下字母或数字时打开键盘精灵（期货、指数等）；返回是否处理了按键</summary>
        public static bool ShowInsertGoodsTactic(KeyEventArgs e, ZenleTec.Modules.Entities.Insert.ESearchType type, EventHandler<ZenleTec.Modules.Interfaces.Insert.InsertedEventArgs> inserted, bool isInsertChart, bool isInsertMark, bool isInsertSecurity)
        {
            if (e.Modifiers != Keys.None || !IsSearchKey(e.KeyCode))
            {
                return false;
            }
            ShowInsertGoodsTactic(e.KeyCode, ZenleTec.Modules.Entities.Insert.ESearchType.Futures, inserted);
            return true;
        }
    }
}

namespace TBPlus.Modules.Interfaces.StrategyCreator
{
    using TBPlus.Modules.Entities.StrategyCreator;

    /// <summary>模式（策略）创建服务：可运行的模式列表</summary>
    public interface IPatternCreatorService
    {
        List<CPatternItem> GetPatternItems(bool x1, bool x2, NativeRuleVisualType type, bool x4, bool x5, bool x6, bool x7);

        List<CPatternItem> GetPatternItems(bool x1, bool x2, NativeRuleVisualType type, NativeRuleStyleType styleType, bool x5, bool x6);
    }
}
