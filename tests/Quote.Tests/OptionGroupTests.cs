/*
 * Tests the option T quote: the custom T quote list, the option chart tabs, the option group's
 * workspace layout, and the T quote's keys and font menu. Every test runs in Isolated.Run and
 * shows its control through Show from OptionQuotesTests, whose Field reads private controls. Key
 * sends a key through OnKeyDown on the grid, and Menu rebuilds the context menu and clicks the
 * first item that matches a predicate. Saved reloads the custom list through
 * CustomOptionQuoteHelper, so most assertions check both the rows on screen and what was stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.KChart.Views.Chart;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.View.Group;
using DalnoTia.Modules.Quote.View.Option;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using tbnative;
using Xunit;
using static Quote.Tests.OptionQuotesTests;

namespace Quote.Tests
{
    /// <summary>自定义T型报价、期权图表、期权分组的工作空间、T型报价的按键与字体菜单</summary>
    public class OptionGroupTests
    {
        /// <summary>
        /// Looks a code up in NativeQuoteSource and returns its code id; the tests build the custom
        /// list from these ids.
        /// </summary>
        private static NativeCodeID Code(string code) => NativeQuoteSource.FindProperty(code).codeId;

        /// <summary>
        /// Read afresh on each call, so an assertion sees the list as CustomOptionQuoteHelper loads
        /// it after the last change.
        /// </summary>
        private static List<string> Saved() => CustomOptionQuoteHelper.Load();

        /// <summary>
        /// Calls the protected Control.OnKeyDown on the grid control by reflection. This raises its
        /// KeyDown handlers without focus or a message loop.
        /// </summary>
        private static void Key(OptionQuotes quotes, Keys keys) =>
            typeof(Control).GetMethod("OnKeyDown", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Field<GridControl>(quotes, "gridControl"), new object[] { new KeyEventArgs(keys) });

        /// <summary>
        /// Flattens a bar menu depth-first: each item, followed by the items of its sub-menu when
        /// it is a BarSubItem.
        /// </summary>
        private static IEnumerable<BarItem> Items(BarItemLinkCollection links) =>
            links.SelectMany(l => new[] { l.Item }.Concat(l.Item is BarSubItem sub ? Items(sub.ItemLinks) : Enumerable.Empty<BarItem>()));

        /// <summary>打开右键菜单（按当前方式重建）并点一项</summary>
        private static void Menu(OptionQuotes quotes, Func<BarItem, bool> pick)
        {
            // The menu is rebuilt first because its items depend on the show type; for example,
            // the plain board has no 批量导入. First throws when no item matches.
            quotes.GetType().GetMethod("ResetContextMenu", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(quotes, null);
            Items(Field<PopupMenu>(quotes, "popupMenu").ItemLinks).First(pick).PerformClick();
        }

        private static OptionQuotes CustomQuotes()
        {
            var quotes = new OptionQuotes();
            // Switches the new control to the custom T quote list.
            quotes.ViewModel.OptionShowType = EOptionShowType.CustomQuote;
            return quotes;
        }

        [Fact]
        public void Custom_T_quotes_take_options_from_the_board_and_move_and_delete_rows_by_key()
        {
            Isolated.Run(() =>
            {
                // Adds a put, a future and two calls. Only the calls become rows, and row 1 pairs
                // C-3100 with P-3100.
                CustomOptionQuoteHelper.AddCustomOptionQuote(new List<NativeCodeID> { Code("m2505-P-3000"), Code("rb2505"), Code("m2505-C-3100"), Code("m2505-C-3000") });
                var quotes = CustomQuotes();
                using (Show(quotes))
                {
                    var rows = quotes.ViewModel.DisplayTickEntities;
                    Assert.Equal(new[] { "m2505-C-3000", "m2505-C-3100" }, rows.Select(r => r.Call.CodeID.code));
                    Assert.Equal("m2505-P-3100", rows[1].Put.CodeID.code);

                    // Focuses C-3100 at row 1. Alt+Up moves it above C-3000, both in the rows and
                    // in the saved list, which now holds just the two calls.
                    Field<GridView>(quotes, "mainView").FocusedRowHandle = 1;
                    Key(quotes, Keys.Alt | Keys.Up);
                    Assert.Equal(new[] { "m2505-C-3100", "m2505-C-3000" }, Saved());
                    Assert.Equal(new[] { "m2505-C-3100", "m2505-C-3000" }, rows.Select(r => r.Call.CodeID.code));

                    // The confirm handler answers true. Focus followed the moved row to 0, so
                    // Delete removes C-3100.
                    quotes.ViewModel.ShowConfirmDialog = (msg, codes) => true;
                    Key(quotes, Keys.Delete);
                    Assert.Equal(new[] { "m2505-C-3000" }, Saved());
                }
            });
        }

        [Fact]
        public void Custom_list_moves_stop_at_the_ends_and_nothing_changes_outside_the_custom_list_or_when_delete_is_cancelled()
        {
            Isolated.Run(() =>
            {
                CustomOptionQuoteHelper.AddCustomOptionQuote(new List<NativeCodeID> { Code("m2505-C-3000"), Code("m2505-C-3100") });
                var quotes = CustomQuotes();
                using (Show(quotes))
                {
                    var view = Field<GridView>(quotes, "mainView");
                    // Alt+Up on the first row and Alt+Down on the last row change nothing.
                    Key(quotes, Keys.Alt | Keys.Up);
                    view.FocusedRowHandle = 1;
                    Key(quotes, Keys.Alt | Keys.Down);
                    // A null answer cancels the delete.
                    quotes.ViewModel.ShowConfirmDialog = (msg, codes) => null;
                    Key(quotes, Keys.Delete);
                    Assert.Equal(new[] { "m2505-C-3000", "m2505-C-3100" }, Saved());
                }

                // A plain option board, not the custom list.
                var board = new OptionQuotes();
                using (Show(board))
                {
                    // A dialog that throws would fail the test, so here Delete and Alt+Up must
                    // neither ask nor change the saved list.
                    board.ViewModel.ShowConfirmDialog = (msg, codes) => throw new InvalidOperationException(msg);
                    Field<GridView>(board, "mainView").FocusedRowHandle = 3;
                    Key(board, Keys.Delete);
                    Key(board, Keys.Alt | Keys.Up);
                    Assert.Equal(new[] { "m2505-C-3000", "m2505-C-3100" }, Saved());
                    // The plain board's menu has no 批量导入 item.
                    Assert.DoesNotContain(Items(Field<PopupMenu>(board, "popupMenu").ItemLinks), i => i.Caption == "批量导入");
                }
            });
        }

        [Fact]
        public void Save_in_current_order_keeps_the_sorted_rows_and_clears_the_sort()
        {
            Isolated.Run(() =>
            {
                // Saved in the order 3000, 3200, 2900.
                CustomOptionQuoteHelper.AddCustomOptionQuote(new List<NativeCodeID> { Code("m2505-C-3000"), Code("m2505-C-3200"), Code("m2505-C-2900") });
                var quotes = CustomQuotes();
                using (Show(quotes))
                {
                    var view = Field<GridView>(quotes, "mainView");
                    // Sorts by strike, highest first, then saves in the shown order.
                    view.SortInfo.Add(new GridColumnSortInfo(Field<DevExpress.XtraGrid.Columns.GridColumn>(quotes, "colStrikePrice"), DevExpress.Data.ColumnSortOrder.Descending));
                    Menu(quotes, i => i.Caption == "按当前顺序保存");
                    // The saved order is the sorted one, and the sort is removed afterwards so the
                    // rows keep that order.
                    Assert.Equal(new[] { "m2505-C-3200", "m2505-C-3000", "m2505-C-2900" }, Saved());
                    Assert.Empty(view.SortInfo);
                }
            });
        }

        [Fact]
        public void Batch_import_adds_the_calls_of_the_checked_option_board_and_export_writes_calls_then_puts_to_the_chosen_custom_board()
        {
            Isolated.Run(() =>
            {
                // A custom board named 期权自选 in a group named 分组, registered in
                // SysGlobals.CustomQuoteList as the export target.
                var item = new CustomQuoteItem { Title = "期权自选", GroupName = "分组" };
                var group = new CustomQuoteGroup("分组");
                group.CustomQuoteItems.Add(item);
                SysGlobals.CustomQuoteList.Add(group);
                CustomOptionQuoteHelper.AddCustomOptionQuote(new List<NativeCodeID> { Code("m2509-C-3000") });
                var quotes = CustomQuotes();
                using (Show(quotes))
                {
                    // DialogHandler stands in for showing the dialog: it ticks the m2505 option
                    // board in the board picker and answers OK.
                    ModuleService.DialogHandler = f =>
                    {
                        var types = (BriviVik.Modules.Common.View.Common.QuotesTypesView)f.Controls[0];
                        types.CheckQuotesType(new[] { TemplateServiceTests.Board("O.DCE.m2505") });
                        return DialogResult.OK;
                    };
                    Menu(quotes, i => i.Caption == "批量导入");
                    // The seeded m2509 call stays first and the list grows to 10 entries, all of
                    // them calls.
                    Assert.Equal(10, Saved().Count);
                    Assert.Equal("m2509-C-3000", Saved()[0]);
                    Assert.All(Saved(), c => Assert.Contains("-C-", c));

                    // The handler reads node when it runs, so each export picks the node named
                    // just before it.
                    string node = null;
                    ModuleService.DialogHandler = f =>
                    {
                        var tree = f.Controls[0].Controls.OfType<TreeView>().Single();
                        // Searches the roots and their direct children only; First throws when no
                        // node has that text.
                        tree.SelectedNode = tree.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>())).First(n => n.Text == node);
                        return DialogResult.OK;
                    };
                    node = "自定义";
                    Menu(quotes, i => i.Caption == "导出");
                    // Exporting to the node 自定义 writes nothing to the 期权自选 board.
                    Assert.Empty(item.CodeList);
                    node = "期权自选";
                    Menu(quotes, i => i.Caption == "导出");
                    var rows = quotes.ViewModel.DisplayTickEntities;
                    // Export writes the call of every row in row order, then every put in the same
                    // order.
                    Assert.Equal(rows.Select(r => r.Call.CodeID).Concat(rows.Select(r => r.Put.CodeID)), item.CodeList);
                }
            });
        }

        [Fact]
        public void Option_charts_follow_the_picked_tick_and_the_chosen_underlying()
        {
            Isolated.Run(() =>
            {
                var group = new OptionQuotesGroup();
                using (Show(group))
                {
                    var quotes = Field<OptionQuotes>(group, "simpleQuote");
                    var view = Field<GridView>(quotes, "mainView");
                    // Row 4, call last-price column. Ctrl+Enter sends that call, m2505-C-3000, to
                    // both the K-line and the time-sharing chart controls.
                    view.FocusedRowHandle = 4;
                    view.FocusedColumn = Field<DevExpress.XtraGrid.Columns.GridColumn>(quotes, "colLast_C");
                    Key(quotes, Keys.Control | Keys.Enter);
                    var kline = Field<OptionChartsUC>(group, "chartsKlineUC");
                    Assert.Equal("m2505-C-3000", Field<SuperChart>(kline, "kLine").CurCodeID.code);
                    Assert.Equal("m2505-C-3000", Field<SuperChart>(Field<OptionChartsUC>(group, "chartsTsUC"), "kLine").CurCodeID.code);

                    // Tab 1 of the K-line control shows the underlying's chart, first on m2505.
                    // Choosing m2509 as the target moves it there.
                    Field<TabControl>(kline, "tabControlCharts").SelectedIndex = 1;
                    var target = Field<SuperChart>(kline, "targetKLine");
                    Assert.Equal("m2505", target.CurCodeID.code);
                    quotes.ViewModel.SelectedTarget = quotes.ViewModel.TargetList.First(t => t.CodeID.code == "m2509");
                    Assert.Equal("m2509", target.CurCodeID.code);
                    // Both charts have their indicators loaded after the retarget.
                    Assert.True(kline.TargetKLineIndicatorIsLoaded && kline.KLineIndicatorIsLoaded);
                }
            });
        }

        [Fact]
        public void Legs_ticked_on_the_trade_tab_are_in_the_composition_order_when_its_tab_opens()
        {
            Isolated.Run(() =>
            {
                var group = new OptionQuotesGroup();
                using (Show(group))
                {
                    var quotes = Field<OptionQuotes>(group, "simpleQuote");
                    var rows = quotes.ViewModel.DisplayTickEntities;
                    // Ticks buy on the 2900 call and sell on the 3100 call while the trade tab is
                    // shown, reporting each to the composition order.
                    foreach (var cell in new[] { rows.First(r => r.PairTickID.Price == 2900).CheckStautsBuyCall, rows.First(r => r.PairTickID.Price == 3100).CheckStautsSellCall })
                    {
                        cell.Choosed = true;
                        quotes.ViewModel.ActionAddOrUpdateCompositionOrder(cell);
                    }
                    Assert.Equal(0, Field<TabControl>(group, "tabControlQuote").SelectedIndex);
                    // The composition tab is chosen by the enum value, so this relies on the tab
                    // order matching EOptionShowType. DoEvents lets the tab change run before the
                    // list is read.
                    Field<TabControl>(group, "tabControlQuote").SelectedIndex = (int)EOptionShowType.Composition;
                    Application.DoEvents();
                    // The legs appear in the order they were ticked.
                    Assert.Equal(new[] { "m2505-C-2900", "m2505-C-3100" }, Field<CompositionOrder>(group, "compOrder").ViewModel.CompositionOrderList.Select(l => l.GetCheckableWrappedTick().ExternWrappedTick.CodeID.code));
                    // The profit chart's CP is set once the tab has opened.
                    Assert.NotNull(Field<OptionProfitChart>(group, "profitChart").ViewModel.CP);
                }
            });
        }

        [Fact]
        public void Group_layout_is_saved_to_the_workspace_and_restored_in_a_new_group()
        {
            Isolated.Run(() =>
            {
                var group = new OptionQuotesGroup();
                string xml;
                using (Show(group))
                {
                    // The name and a 240 chart height are set before the setting is taken.
                    group.WorkspaceName = "ws1";
                    Field<Panel>(group, "panelChart").Height = 240;
                    // Taking the setting clears the change flag. A new height sets it, and reading
                    // it twice shows that reading does not clear it.
                    xml = group.GetWorkspaceSetting(group.WorkspaceName);
                    Assert.False(group.WorkspaceIsChanged);
                    Field<Panel>(group, "panelChart").Height = 300;
                    Assert.True(group.WorkspaceIsChanged);
                    Assert.True(group.WorkspaceIsChanged);
                }
                // The xml deserializes as an OptionQuotesUISetting that carries the workspace
                // name.
                var setting = Serializer.XmlDeserializer<OptionQuotesUISetting>(xml);
                Assert.Equal("ws1", setting.WorkspaceName);

                var restored = new OptionQuotesGroup();
                restored.LoadWorkspaceSetting(xml);
                using (Show(restored))
                {
                    // Within a pixel of 240, since the height is kept as a proportion of the group
                    // and scaled back.
                    Assert.InRange(Field<Panel>(restored, "panelChart").Height, 239, 240);
                    Assert.Equal("ws1", restored.WorkspaceName);
                }
            });
        }

        [Fact]
        public void Unreadable_workspace_falls_back_to_default_proportions_and_only_the_first_load_counts()
        {
            Isolated.Run(() =>
            {
                var group = new OptionQuotesGroup();
                // Unreadable xml: the first load fails and the defaults apply.
                group.LoadWorkspaceSetting("<not a setting");
                // This valid second load is ignored: neither its name ws2 nor its 0.6 proportion
                // takes effect.
                group.LoadWorkspaceSetting(Serializer.XmlSerializer(new OptionQuotesUISetting { WorkspaceName = "ws2", SimpleBotomHeightPct = 0.6 }));
                using (Show(group))
                {
                    // The default is 35% of the group height, truncated; for example, a 600-high
                    // group gives a 210-high chart panel.
                    Assert.Equal((int)(group.Height * 0.35), Field<Panel>(group, "panelChart").Height);
                    Assert.Null(group.WorkspaceName);
                    // With no workspace applied, the group reports a change.
                    Assert.True(group.WorkspaceIsChanged);
                }
            });
        }

        [Fact]
        public void Enter_and_double_click_open_the_k_line_of_the_focused_option_and_alt_w_fits_the_columns()
        {
            Isolated.Run(() =>
            {
                var quotes = new OptionQuotes();
                using (Show(quotes))
                {
                    var view = Field<GridView>(quotes, "mainView");
                    // Row 2, put last-price column. Enter opens the K-line of m2505-P-3100 in a
                    // form of its own.
                    view.FocusedRowHandle = 2;
                    view.FocusedColumn = Field<DevExpress.XtraGrid.Columns.GridColumn>(quotes, "colLast_P");
                    Key(quotes, Keys.Enter);
                    // Single: exactly one open form may hold a SuperChart, so each chart is closed
                    // before the next check.
                    var chart = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<SuperChart>()).Single();
                    Assert.Equal("m2505-P-3100", chart.CurCodeID.code);
                    chart.FindForm().Close();

                    var grid = Field<GridControl>(quotes, "gridControl");
                    // Scans y from 0 to 299 at x 20 for the first point the view maps to row 5.
                    var y = Enumerable.Range(0, 300).First(i => view.CalcHitInfo(new System.Drawing.Point(20, i)).RowHandle == 5);
                    foreach (var click in new[] { "OnMouseDown", "OnMouseDoubleClick" })
                    {
                        // Mouse down, then double click, both with a click count of 2, called
                        // directly on the grid control; together they open the K-line of
                        // m2505-C-2950.
                        typeof(Control).GetMethod(click, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(grid, new object[] { new MouseEventArgs(MouseButtons.Left, 2, 20, y, 0) });
                    }
                    chart = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.OfType<SuperChart>()).Single();
                    Assert.Equal("m2505-C-2950", chart.CurCodeID.code);
                    chart.FindForm().Close();

                    var last = Field<DevExpress.XtraGrid.Columns.GridColumn>(quotes, "colLast_C");
                    // The column is widened to 400; Alt+W then fits the columns and this one ends
                    // narrower.
                    last.Width = 400;
                    Key(quotes, Keys.Alt | Keys.W);
                    Assert.True(last.Width < 400);
                }
            });
        }

        [Fact]
        public void Font_menu_sets_the_size_and_bold_of_the_t_quote_and_the_next_t_quote_starts_with_them()
        {
            Isolated.Run(() =>
            {
                var quotes = new OptionQuotes();
                using (Show(quotes))
                {
                    // The menu item named bciFontSize plus x0 sets an 18 point row font, and 加粗
                    // makes it bold.
                    Menu(quotes, i => i.Name == "bciFontSize" + TBFontSize.x0);
                    Menu(quotes, i => i.Caption == "加粗");
                    var font = Field<GridView>(quotes, "mainView").Appearance.Row.Font;
                    Assert.Equal(18f, font.Size);
                    Assert.True(font.Bold);
                }
                // A new T quote starts at 18 point, and SysQuoteSettings.xml holds x0 as the
                // selected T quote size.
                var next = new OptionQuotes();
                using (Show(next))
                {
                    Assert.Equal(18f, Field<GridView>(next, "mainView").Appearance.Row.Font.Size);
                    Assert.Equal(TBFontSize.x0, Serializer.XmlDeserializerFromFile<SysQuoteSettings>(System.IO.Path.Combine(SystemConfig.TBUserSettingsFile, "SysQuoteSettings.xml")).FQSelectedSizeTypeT);
                }
            });
        }
    }
}
