/*
 * Opens the quote page the way the application start does, then checks its user-visible behaviour
 * through xUnit tests. Start wires MEF into the service locator, loads the templates, opens the
 * quote page in a new CMainForm and hands back its single Quotes page. Screen runs a test body on
 * that page and always disposes the main form afterwards. The helpers reach private fields and
 * methods by reflection, and they send keys, board switches and focus changes followed by
 * Application.DoEvents, so queued UI work is done before each assertion. AppHelper.CMainForm and
 * TBUtils.Common.ClientMessage.Shown are static, shared by every helper, and replaced by the tests
 * that need them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services.Futures;
using DalnoTia.Modules.Quote.Common;
using DalnoTia.Modules.Quote.View;
using DalnoTia.Modules.Quote.View.Group;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using Microsoft.Practices.ServiceLocation;
using TBControls.TableControl;
using TBControls.TableControl.Element;
using tbnative;
using Xunit;

namespace Quote.Tests
{
    /// <summary>The quote page as the start opens it: the host's main window, its first page, Quotes and its QuotesUC.</summary>
    public class QuoteBoardTests
    {
        internal static Quotes Start()
        {
            // The catalog holds only the module assembly that defines Quotes and the assembly that
            // defines AppHelper, so only exports from those two assemblies can be resolved.
            var container = new System.ComponentModel.Composition.Hosting.CompositionContainer(new System.ComponentModel.Composition.Hosting.AggregateCatalog(
                new System.ComponentModel.Composition.Hosting.AssemblyCatalog(typeof(Quotes).Assembly), new System.ComponentModel.Composition.Hosting.AssemblyCatalog(typeof(AppHelper).Assembly)));
            // The locator provider must be set before the page is opened, because the page
            // resolves its services through ServiceLocator.Current.
            ServiceLocator.SetLocatorProvider(() => new MefServiceLocator(container));
            TemplateServiceTests.Load();
            // Messages shown to the user go to the console, so no message box can block the test;
            // some tests later replace this sink to capture the text.
            TBUtils.Common.ClientMessage.Shown = (title, message) => Console.WriteLine("MSG " + title + "：" + message);
            // Registers how CMainForm builds the quote page module, so that OpenPage creates a
            // plain Quotes instance.
            CMainForm.ModuleFactories[ModuleItemConstant.FormQuotePage.ModuleName] = () => new Quotes();
            AppHelper.CMainForm = new CMainForm();
            AppHelper.CMainForm.OpenPage(ModuleItemConstant.FormQuotePage);
            AppHelper.CMainForm.Show();
            // DoEvents lets the page finish the loading it queued once shown, before its rows are
            // read.
            Application.DoEvents();
            var quotes = AppHelper.CMainForm.PageControls.OfType<Quotes>().Single();
            // The page is made the active control so that the key helpers act on a focused page.
            AppHelper.CMainForm.ActiveControl = quotes;
            return quotes;
        }

        /// <summary>在开着的行情页上做 body，做完关掉主窗口</summary>
        internal static void Screen(Action<Quotes> body)
        {
            var quotes = Start();
            try
            {
                body(quotes);
            }
            finally
            {
                // Disposes whatever AppHelper.CMainForm holds when the body ends; a test that
                // swaps in a new main form gets that new form disposed.
                AppHelper.CMainForm.Dispose();
            }
        }

        /// <summary>
        /// Finds only instance non-public fields on the runtime type. A missing name makes GetField
        /// return null, and the GetValue call then throws.
        /// </summary>
        internal static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// Picks the first instance method, public or not, whose name and parameter count match.
        /// Overloads with the same count are not told apart by type, and a missing match throws.
        /// </summary>
        internal static object Call(object owner, string name, params object[] args) =>
            owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(owner, args);

        internal static TableControl Table(Quotes quotes) => Field<TableControl>(quotes.QuotesUC, "mainView");

        internal static List<TickDeepLevelModel> Rows(Quotes quotes)
        {
            var table = Table(quotes);
            // Reads the rows by handle from 0 to RowCount - 1, so the list follows the order
            // shown, not the order of the source collection.
            return Enumerable.Range(0, table.RowCount).Select(i => (TickDeepLevelModel)table.GetRow(i)).ToList();
        }

        internal static string[] Codes(Quotes quotes) => Rows(quotes).Select(x => x.TickEntity.Code).ToArray();

        internal static void Key(Quotes quotes, Keys keys)
        {
            // Sends KeyDown and then KeyUp, the same pair a real key press gives, so handlers on
            // either event run.
            quotes.OnFormKeyDown(new KeyEventArgs(keys));
            quotes.OnFormKeyUp(new KeyEventArgs(keys));
            // DoEvents lets the work the key handlers queued finish before the caller asserts.
            Application.DoEvents();
        }

        internal static void Board(Quotes quotes, string exchange, string variety = null)
        {
            // Selects the exchange tab by its exact text. Single throws when no tab, or more than
            // one, carries that text.
            quotes.TabStripL2.SelectedTab = quotes.TabStripL2.TabItems.Single(x => x.Text == exchange);
            if (variety != null)
            {
                // The optional variety narrows the board through the third-level strip; a null
                // variety leaves the whole exchange board in place.
                Field<ToolStrip>(quotes.QuotesUC, "tsThirdBlocks").Items.Cast<ToolStripItem>().Single(x => x.Text == variety).PerformClick();
            }
            Application.DoEvents();
        }

        internal static void Focus(Quotes quotes, string code)
        {
            // A code that is not shown gives IndexOf -1, and that -1 is set as the focused handle.
            Table(quotes).FocusedRowHandle = Array.IndexOf(Codes(quotes), code);
            Application.DoEvents();
        }

        /// <summary>点列头（与用户在表头上单击相同）</summary>
        internal static void ClickHeader(Quotes quotes, string fieldName)
        {
            var table = Table(quotes);
            var grid = Field<DataGridView>(table, "grid");
            // Finds the grid column whose TableColumn tag carries the field name, so the index
            // matches the column as the grid now orders it.
            var index = grid.Columns.Cast<DataGridViewColumn>().Single(c => ((TableColumn)c.Tag).FieldName == fieldName).Index;
            // Calls the private header-click handler with row index -1 and one left click, as
            // DataGridView reports a click on a column header.
            Call(table, "Grid_ColumnHeaderMouseClick", grid, new DataGridViewCellMouseEventArgs(index, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)));
        }

        private static string ExportCsv(Quotes quotes)
        {
            var file = Path.Combine(BriviVik.Base.CommonWorkDatas.Root, "board.csv");
            string shown = null;
            // Captures the message shown after saving, so the test can check that it names the
            // output file.
            TBUtils.Common.ClientMessage.Shown = (title, message) => shown = message;
            // Setting csvFileName sends SaveCsvFile to a known path under the work data root.
            quotes.QuotesUC.GetType().GetField("csvFileName", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(quotes.QuotesUC, file);
            Call(quotes.QuotesUC, "SaveCsvFile");
            Assert.Contains(file, shown);
            return File.ReadAllText(file);
        }

        [Fact]
        public void Boards_open_as_market_and_exchange_tabs_and_the_variety_strip_narrows_the_rows()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                // The expected tabs and rows come from the data that the start loads, with SHFE as
                // the first exchange board.
                Assert.Equal(new[] { "期货", "期权", "股票", "指数", "自定义" }, quotes.TabStripL1.TabItems.Select(x => x.Text));
                Assert.Equal(new[] { "SHFE", "DCE", "CZCE", "CFFEX" }, quotes.TabStripL2.TabItems.Select(x => x.Text));
                Assert.Equal(new[] { "rb2505", "rb2510", "cu2505", "au2506", "ag2506" }, Codes(quotes));
                Assert.Equal(new[] { "序号", "代码", "名称", "最新价" }, Table(quotes).Columns.GetSortColumnsByDisplayIndex().Take(4).Select(x => x.ColumnText));

                Board(quotes, "SHFE", "rb");
                Assert.Equal(new[] { "rb2505", "rb2510" }, Codes(quotes));
                // TitleWithParent joins the exchange and the variety, here SHFE and rb, into
                // SHFE_rb.
                Assert.Equal("SHFE_rb", quotes.QuotesUC.ViewModel.ThirdQuotesType.TitleWithParent);

                // Switching the top tab to 期权 reloads the rows, and every row must then be an
                // option.
                quotes.TabStripL1.SelectedTab = quotes.TabStripL1.TabItems.Single(x => x.Text == "期权");
                Application.DoEvents();
                Assert.All(Rows(quotes), x => Assert.True(x.TickEntity.IsOption));
            }));
        }

        [Fact]
        public void Visible_rows_are_subscribed_and_their_prices_move()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                var rows = Rows(quotes);
                // The volumes are copied before stepping, because the rows keep live entities
                // whose values change in place.
                var before = rows.Select(x => x.TickEntity.TotalVol).ToArray();
                for (int i = 0; i < 5; i++)
                {
                    // Each Step feeds one more round of ticks from the native source, and five
                    // rounds raise the total volume of every shown row.
                    NativeQuoteSource.Step();
                }
                Application.DoEvents();
                Assert.All(rows.Zip(before, (r, v) => r.TickEntity.TotalVol > v), Assert.True);
                // The row must hold the same entity instance that the data center keeps, not a
                // copy; otherwise the ticks would not reach the table.
                Assert.Same(DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(rows[0].TickEntity.CodeID.id), rows[0].TickEntity);
            }));
        }

        [Fact]
        public void Header_click_sorts_by_the_column_and_the_saved_default_sort_comes_back_on_Esc_and_on_reopening()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                // The first click on a header sorts ascending, and the second click on the same
                // header sorts descending.
                ClickHeader(quotes, "TickEntity.Last");
                var ascending = Rows(quotes).Select(x => x.TickEntity.Last).ToArray();
                Assert.Equal(ascending.OrderBy(x => x), ascending);
                ClickHeader(quotes, "TickEntity.Last");
                var saved = Codes(quotes);
                Assert.Equal(Rows(quotes).OrderByDescending(x => x.TickEntity.Last).Select(x => x.TickEntity.Code), saved);

                // Saves the current descending order as the board's default before the sort is
                // changed again.
                quotes.QuotesUC.ViewModel.SaveDefSortClickCmd.Execute(null);
                ClickHeader(quotes, "TickEntity.Code");
                // Esc drops the code sort and brings back the saved default order.
                Key(quotes, Keys.Escape);
                Assert.Equal(saved, Codes(quotes));
                // After the restore, SortIndex is renumbered from 1 in the order shown.
                Assert.Equal(new[] { 1, 2, 3, 4, 5 }, Rows(quotes).Select(x => x.SortIndex));

                Board(quotes, "DCE");
                Assert.Equal(Enumerable.Range(1, Rows(quotes).Count), Rows(quotes).Select(x => x.SortIndex));
                Board(quotes, "SHFE");
                // The saved order is checked through SortIndex, since coming back to the board
                // must bring back the saved order.
                Assert.Equal(saved, Rows(quotes).OrderBy(x => x.SortIndex).Select(x => x.TickEntity.Code));
            }));
        }

        [Fact]
        public void To_top_moves_the_focused_row_first_and_the_order_is_kept()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                Focus(quotes, "au2506");
                // The 置顶 button moves the focused au2506 to the first row and keeps the order of
                // the others.
                Field<TBControls.ExtendToolBar.ButtonBarItem>(quotes.QuotesUC, "barBtnTop").ToolItem.PerformClick();
                Assert.Equal(new[] { "au2506", "rb2505", "rb2510", "cu2505", "ag2506" }, Codes(quotes));

                Board(quotes, "DCE");
                Board(quotes, "SHFE");
                Assert.Equal(new[] { "au2506", "rb2505", "rb2510", "cu2505", "ag2506" }, Rows(quotes).OrderBy(x => x.SortIndex).Select(x => x.TickEntity.Code));
            }));
        }

        [Fact]
        public void Export_writes_the_visible_columns_in_view_order_and_the_rows_as_shown()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                var columns = Table(quotes).Columns;
                // Hides 名称 so the export can be shown to skip hidden columns.
                columns["TickEntity.StrSymbolName"].Visible = false;
                var lines = ExportCsv(quotes).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

                // The header line is split only after a leading byte-order mark is removed, so the
                // first column name compares equal.
                var header = lines[0].TrimStart('\uFEFF').Split(',');
                Assert.Equal(columns.GetSortColumnsByDisplayIndex().Where(x => x.Visible).Select(x => x.ColumnText), header);
                Assert.Equal(new[] { "序号", "代码", "最新价" }, header.Take(3));
                Assert.DoesNotContain("名称", header);
                // Six lines are expected: one header and one line for each of the five rows.
                Assert.Equal(6, lines.Length);
                var first = Rows(quotes)[0];
                // With 名称 hidden, field 2 is 最新价, and it must match the formatted cell text of the
                // first row.
                Assert.Equal(QuotesCellText.GetFormatDisplayText("TickEntity.Last", first, null, null), lines[1].Split(',')[2]);
            }));
        }

        [Fact]
        public void Enter_shows_the_focused_contract_in_the_chart_and_Esc_goes_back_to_the_table()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                Focus(quotes, "cu2505");
                // Enter hides the table and shows the focused contract as a K-line chart.
                Key(quotes, Keys.Return);
                Assert.False(quotes.QuotesUC.IsShowQuote);
                var chart = Field<BriviVik.Modules.KChart.Views.Chart.SuperChart>(quotes.QuotesUC, "chartUC");
                Assert.True(chart.Visible && chart.IsKLineChart);
                Assert.Equal("cu2505", chart.CurCodeID.code);

                // Esc hides the chart and shows the table again.
                Key(quotes, Keys.Escape);
                Assert.True(quotes.QuotesUC.IsShowQuote);
                Assert.False(chart.Visible);
            }));
        }

        [Fact]
        public void Alt_left_shows_the_previous_trading_days_snapshot_and_the_period_ends_on_clearing()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                var vm = quotes.QuotesUC.ViewModel;
                // Alt+Left leaves realtime mode and moves the snapshot back one trading day.
                Key(quotes, Keys.Alt | Keys.Left);
                Assert.False(vm.IsRealtimeQuote);
                // Builds today as a yyyymmdd number; for example, 14 May 2025 gives 20250514.
                var today = DateTime.Today.Year * 10000 + DateTime.Today.Month * 100 + DateTime.Today.Day;
                var day = NativeQuoteSource.AddTradingDays(today, -1);
                // The yyyymmdd number is split back into a date: 20250513 / 10000 = 2025, 20250513
                // / 100 % 100 = 5 and 20250513 % 100 = 13.
                Assert.Equal(new DateTime(day / 10000, day / 100 % 100, day % 100), vm.DatePeriodSetting.SectionDate);
                // The history tick arrives later, so the loop polls up to 100 times at 50 ms,
                // about 5 seconds, until the first row shows that day's last price.
                for (int i = 0; i < 100 && Rows(quotes)[0].TickEntity.Last != NativeQuoteSource.GetHistoryTick(Rows(quotes)[0].TickEntity.CodeID.id, day, day).last; i++)
                {
                    Thread.Sleep(50);
                    Application.DoEvents();
                }
                Assert.Equal(NativeQuoteSource.GetHistoryTick(Rows(quotes)[0].TickEntity.CodeID.id, day, day).last, Rows(quotes)[0].TickEntity.Last);

                // Clearing the history period must return to realtime, and the rows must once more
                // hold the data center's live entities.
                vm.ClearHistoryPeriod();
                Assert.True(vm.IsRealtimeQuote);
                Assert.Same(DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(Rows(quotes)[0].TickEntity.CodeID.id), Rows(quotes)[0].TickEntity);
            }));
        }

        [Fact]
        public void Ctrl_digit_marks_the_row_Alt_digit_clears_it_and_Alt_M_sets_a_mark_text()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                Focus(quotes, "cu2505");
                var cu = Rows(quotes).Single(x => x.TickEntity.Code == "cu2505");
                // Ctrl+3 puts the * mark in slot 3. The mark shows in the Mark3 column and is also
                // added after the name.
                Key(quotes, Keys.Control | Keys.D3);
                Assert.Equal("沪铜2505*", QuotesCellText.GetFormatDisplayText("TickEntity.StrSymbolName", cu, null, null));
                Assert.Equal("*", QuotesCellText.GetFormatDisplayText("Mark3", cu, null, null));
                // Alt+3 clears slot 3, and the name loses the * that was added to it.
                Key(quotes, Keys.Alt | Keys.D3);
                Assert.Equal("沪铜2505", QuotesCellText.GetFormatDisplayText("TickEntity.StrSymbolName", cu, null, null));

                // Drives the mark dialog in-process: it picks slot 2, enters the text and returns
                // OK, without a window the user must answer.
                ModuleService.DialogHandler = f =>
                {
                    f.Controls.Find("slot", true).OfType<NumericUpDown>().Single().Value = 2;
                    f.Controls.Find("text", true).Single().Text = "关注";
                    return DialogResult.OK;
                };
                Key(quotes, Keys.Alt | Keys.M);
                // The handler is reset right after the key, so later dialogs in this test are not
                // answered by it.
                ModuleService.DialogHandler = null;
                Assert.Equal("关注", QuotesCellText.GetFormatDisplayText("Mark2", cu, null, null));
                Assert.Equal("关注", QuotesCellText.GetFormatDisplayText("Remark", cu, null, null));
            }));
        }

        [Fact]
        public void Trading_windows_open_through_the_host_for_the_selected_contract_and_batch_order_only_in_TBSmart()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                Focus(quotes, "au2506");
                // Opens the normal order window, which must pick up the focused contract as its
                // first code.
                quotes.QuotesUC.ShowNormalPlaceOrder();
                var order = Application.OpenForms.Cast<Form>().Single(x => x.Text == "普通下单");
                Assert.Equal("au2506", order.Controls.Find("codes", true).OfType<ListView>().Single().Items[0].Text);
                // 批量下单 is for the TBSmart edition only; the default account is not.
                Assert.False(Field<TBControls.ExtendToolBar.ButtonBarItem>(quotes.QuotesUC, "barBtnAddToBatchOrder").Visible);
                // The context menu is rebuilt before it is checked, so the check sees items for
                // the current edition.
                Call(quotes.QuotesUC, "ResetContextMenu");
                Assert.DoesNotContain(Field<ContextMenuStrip>(quotes.QuotesUC, "popupMenu").Items.Cast<ToolStripItem>(), x => x.Text == "批量下单");

                var max = Field<TBControls.ExtendToolBar.ButtonBarItem>(quotes.QuotesUC, "barButtonMax");
                max.ToolItem.PerformClick();
                // The hint depends on the main form's window state after the click, so the test
                // reads that state instead of assuming which way the toggle went.
                Assert.Equal(AppHelper.CMainForm.WindowState == FormWindowState.Maximized ? "还原" : "最大化", max.Hint);
            }));
            Isolated.Run(() =>
            {
                // A second isolated run copies the account file with an extra Edition line and
                // points AuthenService.AccountFile at the copy before the page is opened.
                var account = Path.Combine(BriviVik.Base.CommonWorkDatas.Root, "account.txt");
                File.WriteAllLines(account, File.ReadAllLines(TBPlus.Services.Authen.AuthenService.AccountFile).Concat(new[] { "Edition=TBSmart" }));
                TBPlus.Services.Authen.AuthenService.AccountFile = account;
                Screen(quotes =>
                {
                    Focus(quotes, "au2506");
                    Assert.True(Field<TBControls.ExtendToolBar.ButtonBarItem>(quotes.QuotesUC, "barBtnAddToBatchOrder").Visible);
                    Call(quotes.QuotesUC, "ResetContextMenu");
                    // With that edition the batch order entry is in the context menu, and clicking
                    // it opens a batch window for the focused contract.
                    Field<ContextMenuStrip>(quotes.QuotesUC, "popupMenu").Items.Cast<ToolStripItem>().Single(x => x.Text == "批量下单").PerformClick();
                    var batch = Application.OpenForms.Cast<Form>().Single(x => x.Text == "批量下单");
                    Assert.Equal("au2506", batch.Controls.Find("codes", true).OfType<ListView>().Single().Items[0].Text);
                });
            });
        }

        [Fact]
        public void The_workspace_keeps_the_board_and_contract_for_the_next_start()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                Board(quotes, "SHFE", "rb");
                Focus(quotes, "rb2510");
                // Closing the main form stores the workspace, which holds the board and the
                // focused contract.
                AppHelper.CMainForm.Close();

                // A new main form stands in for the next start, and Screen's finally then disposes
                // this new form.
                AppHelper.CMainForm = new CMainForm();
                AppHelper.CMainForm.OpenPage(ModuleItemConstant.FormQuotePage);
                AppHelper.CMainForm.Show();
                Application.DoEvents();
                var again = AppHelper.CMainForm.PageControls.OfType<Quotes>().Single();
                Assert.Equal("SHFE_rb", again.QuotesUC.ViewModel.ThirdQuotesType.TitleWithParent);
                // The page settings XML must hold the focused code, and the reopened page must
                // focus that row again.
                Assert.Contains("<code>rb2510</code>", again.ModuleItemInfo.SettingsXml);
                Assert.Equal("rb2510", FocusedCode(again));
            }));
        }

        /// <summary>
        /// Maps the focused handle back to its code through the rows in the order shown.
        /// </summary>
        private static string FocusedCode(Quotes quotes) => Codes(quotes)[Table(quotes).FocusedRowHandle];

        [Fact]
        public void A_caller_shows_a_board_with_its_contract_focused_on_the_page_or_in_a_new_pane()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                // Moves this open page to the DCE m board and focuses m2509 on it.
                QuoteUCHelper.ActivateQuotesTypeUI(TemplateServiceTests.Board("F.DCE.m"), NativeQuoteSource.FindProperty("m2509").codeId);
                Application.DoEvents();
                Assert.Equal("DCE_m", quotes.QuotesUC.ViewModel.ThirdQuotesType.TitleWithParent);
                Assert.Equal("m2509", FocusedCode(quotes));

                // Registers a factory for the Quotes module, so that OpenQuotesPage can build a
                // second pane instead of reusing the page.
                CMainForm.ModuleFactories[ModuleItemConstant.Quotes.ModuleName] = () => new Quotes();
                QuoteUCHelper.OpenQuotesPage(TemplateServiceTests.Board("F.SHFE.rb"), NativeQuoteSource.FindProperty("rb2510").codeId);
                Application.DoEvents();
                // The new pane is the only Quotes page besides the original one.
                var pane = AppHelper.CMainForm.PageControls.OfType<Quotes>().Single(x => x != quotes);
                Assert.Equal("SHFE_rb", pane.QuotesUC.ViewModel.ThirdQuotesType.TitleWithParent);
                Assert.Equal("rb2510", FocusedCode(pane));
            }));
        }

        [Fact]
        public void Cell_text_follows_the_field()
        {
            // TestRoot sets up the data without any page, and disposing it at the end of the using
            // block tears that setup down.
            using (var root = new TestRoot())
            {
                // Each test row takes the data center's entity for the code and gets SortIndex 7,
                // so the SortIndex text can be checked.
                TickDeepLevelModel Row(string code) => new TickDeepLevelModel
                {
                    TickEntity = DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(NativeQuoteSource.FindProperty(code).codeId.id),
                    SortIndex = 7,
                };
                var au = Row("au2506");
                var board = new QuotesType { Title = "SHFE" };
                var results = new QuotesTypeIndexCalcResultDictionary();
                // Every lookup goes through GetFormatDisplayText with the same SHFE board and an
                // empty result dictionary.
                string Text(string field, TickDeepLevelModel row) => QuotesCellText.GetFormatDisplayText(field, row, board, results);

                Assert.Equal("au2506", Text("TickEntity.Code", au));
                Assert.Equal(au.TickEntity.Last.ToString("F2"), Text("TickEntity.Last", au));
                Assert.Equal("7", Text("SortIndex", au));
                Assert.Equal("上期所", Text("TickEntity.Exch", au));
                // An index field without calculated data shows "-", while an unknown field shows
                // an empty string.
                Assert.Equal("-", Text("IndexData.MA", au));
                Assert.Equal(string.Empty, Text("NoSuchField", au));

                // Sets slot 3 directly through CodeMarkHelper, without a key press, and the name
                // and Mark3 then show the * text.
                CodeMarkHelper.SetCodeMarkContent(au.TickEntity.CodeID.id, 3, "*");
                Assert.Equal("沪金2506*", Text("TickEntity.StrSymbolName", au));
                Assert.Equal("*", Text("Mark3", au));
                Assert.Equal(string.Empty, Text("Mark2", au));

                // The code 600000 has no open interest, and its cell shows "-".
                Assert.Equal("-", Text("TickEntity.OpenInt", Row("600000")));
                // A row without an entity gives an empty string instead of throwing.
                Assert.Equal(string.Empty, Text("TickEntity.Code", new TickDeepLevelModel()));
            }
        }
    }
}
