/*
 * Drives the quote board's dialogs and analysis tools the way the board itself opens them, each
 * fact running inside Isolated.Run and most inside a QuoteBoardTests.Screen page. A modal dialog
 * is answered by assigning ModuleService.DialogHandler a delegate that finds controls in the form,
 * fills them, clicks a button by its caption and returns the form's DialogResult. The handler is
 * set back to null straight after the triggering call, so a later dialog is not answered by it.
 * Boards are written straight into SysGlobals.CustomQuoteList through CustomBoard. Tests that
 * resolve services call Compose first.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Common.CustomQuote;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.View.Common;
using BriviVik.Modules.Entities.Settings;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Modules.Smart.Views.Setting.QuoteSettings;
using DalnoTia.Modules.Quote.View.Setting;
using DalnoTia.Modules.Quote.View.SubItems;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using Microsoft.Practices.ServiceLocation;
using TBPlus.Modules.Entities.Tactic;
using tbnative;
using Xunit;

namespace Quote.Tests
{
    /// <summary>The quote board's dialogs and tools, driven as the board drives them.</summary>
    public class BoardDialogTests
    {
        /// <summary>
        /// Builds a MEF container over the assemblies holding QuoteStockPicker and ModuleService
        /// and makes it the process-wide ServiceLocator provider, so
        /// ServiceLocator.Current.GetInstance resolves exports from those two assemblies; it has to
        /// run before any code that looks services up.
        /// </summary>
        private static void Compose()
        {
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(QuoteStockPicker).Assembly), new AssemblyCatalog(typeof(ModuleService).Assembly));
            var locator = new MefServiceLocator(new CompositionContainer(catalog));
            // The lambda closes over one locator, so every ServiceLocator.Current call returns
            // that same instance.
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        /// <summary>
        /// Depth-first search: each child contributes itself (null unless it is a T) followed by
        /// the first match in its own subtree. A child is therefore tested before its descendants,
        /// and an earlier sibling's whole subtree before a later sibling. A null match accepts any
        /// T. FirstOrDefault stops at the first hit and yields null when nothing matches.
        /// </summary>
        private static T Find<T>(Control root, Func<T, bool> match = null) where T : Control
        {
            return root.Controls.Cast<Control>().SelectMany(c => new[] { c as T }.Concat(new[] { Find(c, match) })).FirstOrDefault(c => c != null && (match == null || match(c)));
        }

        /// <summary>
        /// Compares the displayed caption exactly, so the lookup depends on the dialog's button
        /// text.
        /// </summary>
        private static Button ButtonOf(Control root, string text) => Find<Button>(root, b => b.Text == text);

        private static NativeCodeID Code(string code) => NativeQuoteSource.FindProperty(code).codeId;

        /// <summary>
        /// Appends a new board to the group whose Name equals group, creating that group first if
        /// none exists. Calling it twice with the same group reuses the group and adds a second
        /// item; duplicate titles are not checked. The item is returned so callers can pass it to
        /// QuotesTypeHelper or read its codes.
        /// </summary>
        private static CustomQuoteItem CustomBoard(string group, string title, params string[] codes)
        {
            var item = new CustomQuoteItem { Title = title, GroupName = group, CodeList = codes.Select(Code).ToList() };
            var g = SysGlobals.CustomQuoteList.Find(x => x.Name == group);
            if (g == null)
            {
                SysGlobals.CustomQuoteList.Add(g = new BriviVik.Modules.Model.Quote.CustomQuoteGroup(group));
            }
            g.CustomQuoteItems.Add(item);
            return item;
        }

        /// <summary>
        /// The answer selects 白色 in the combo box that lists it, ticks the first check box found
        /// and clicks 确定. The assertions expect that check box to set IsFontBold and the colour to
        /// reach the table's row appearance.
        /// </summary>
        [Fact]
        public void Colour_menu_opens_the_colour_and_font_page_and_the_board_takes_its_setting()
        {
            Isolated.Run(() => QuoteBoardTests.Screen(quotes =>
            {
                // The colour is captured before the dialog runs, so the later NotEqual shows the
                // table itself changed and not just the dialog.
                var before = QuoteBoardTests.Table(quotes).Appearances.Row.BackColor;
                ModuleService.DialogHandler = form =>
                {
                    Find<ComboBox>(form, c => c.Items.Contains("白色")).SelectedItem = "白色";
                    Find<CheckBox>(form).Checked = true;
                    ButtonOf(form, "确定").PerformClick();
                    return form.DialogResult;
                };
                // The colour entry sits in a drop-down: the tool item opens it, the entry is
                // clicked while it is open, and the dropMenus strip is closed afterwards. All
                // three are reached by field name through QuoteBoardTests.Field.
                QuoteBoardTests.Field<TBControls.ExtendToolBar.DropDownBarItem>(quotes.QuotesUC, "barBtnFontColor").ToolItem.PerformClick();
                QuoteBoardTests.Field<ToolStripMenuItem>(quotes.QuotesUC, "barBtnColor").PerformClick();
                QuoteBoardTests.Field<ContextMenuStrip>(quotes.QuotesUC, "dropMenus").Close();
                ModuleService.DialogHandler = null;
                Assert.True(quotes.QuotesUC.ViewModel.IsFontBold);
                Assert.NotEqual(before, QuoteBoardTests.Table(quotes).Appearances.Row.BackColor);
            }));
        }

        [Fact]
        public void Custom_board_dialog_from_the_tool_bar_makes_a_board_and_the_page_shows_it()
        {
            Isolated.Run(() => QuoteBoardTests.Screen(quotes =>
            {
                var shown = string.Empty;
                // The message sink is swapped for a capture, so the text is recorded instead of
                // shown; only the last message survives.
                TBUtils.Common.ClientMessage.Shown = (title, text) => shown = text;
                ModuleService.DialogHandler = form =>
                {
                    // Each pair types into the form's first text box and then clicks a different
                    // button: a group name, a board name, then a code list that includes the
                    // unknown xx999.
                    foreach (var (text, button) in new[] { ("期货组", "新建分组"), ("黑色", "新建板块"), ("rb2505,i2505,xx999", "添加合约") })
                    {
                        Find<TextBox>(form).Text = text;
                        ButtonOf(form, button).PerformClick();
                    }
                    ButtonOf(form, "确定").PerformClick();
                    return form.DialogResult;
                };
                QuoteBoardTests.Field<TBControls.ExtendToolBar.ButtonBarItem>(quotes.QuotesUC, "barBtnCustomQuotes").ToolItem.PerformClick();
                ModuleService.DialogHandler = null;
                // Lets queued UI work finish before the page is inspected.
                Application.DoEvents();
                // The unknown code is reported and skipped; the new board becomes ThirdQuotesType
                // and lists the two known codes in the order they were typed.
                Assert.Equal("找不到合约：xx999", shown);
                Assert.Equal("黑色", quotes.QuotesUC.ViewModel.ThirdQuotesType.Title);
                Assert.Equal(new[] { "rb2505", "i2505" }, QuoteBoardTests.Codes(quotes));
            }));
        }

        /// <summary>
        /// The board 钢铁 holds rb2505 and rb2510, and three codes are analysed. Hit counts: 期货 holds
        /// all three (3), 钢铁 holds the two rb codes (2), m holds only m2505 (1). The table has one
        /// row per code, and the summary stores counts as doubles.
        /// </summary>
        [Fact]
        public void Board_analysis_lists_the_boards_of_the_selected_codes_with_hit_counts()
        {
            Isolated.Run(() =>
            {
                CustomBoard("自选", "钢铁", "rb2505", "rb2510");
                var model = new QuoteBlocksAnalysisViewModel(new[] { "rb2505", "rb2510", "m2505" }.Select(Code).ToList());
                model.InitData();
                var table = model.CodeIDQuotesTypesTable;
                Assert.Equal(3, table.Rows.Count);
                Assert.Equal(new[] { "代码", "名称" }, table.Columns.Cast<DataColumn>().Take(2).Select(c => c.ColumnName));
                // Columns come by hit count: 期货 holds all three, SHFE, rb and 钢铁 two, DCE and m one.
                Assert.Equal("期货", table.Columns[2].ColumnName);
                Assert.Equal(3.0, model.SummaryTable.Rows[0]["期货"]);
                Assert.Equal(2.0, model.SummaryTable.Rows[0]["钢铁"]);
                Assert.Equal(1.0, model.SummaryTable.Rows[0]["m"]);

                // Keeping only 钢铁 leaves three columns (代码, 名称, 钢铁). Row 2 is m2505, which is not
                // in that board, so its cell is DBNull.
                model.FilterQuotesTypes(new[] { "钢铁" }.Select(t => new QuotesType { Title = t }).ToList(), false);
                Assert.Equal(3, model.CodeIDQuotesTypesTable.Columns.Count);
                Assert.Equal(DBNull.Value, model.CodeIDQuotesTypesTable.Rows[2]["钢铁"]);
            });
        }

        [Fact]
        public void Board_merge_saves_union_intersection_and_difference_as_custom_boards()
        {
            Isolated.Run(() =>
            {
                // shfe is the SHFE child of the first top-level board group, and steel holds
                // rb2505 and i2505.
                var shfe = QuotesTypeHelper.GetAllFirstStepQuoteTypes()[0].GetChildQuotesTypes().First(x => x.Title == "SHFE");
                var steel = QuotesTypeHelper.GetCustomQuoteType(CustomBoard("自选", "钢铁", "rb2505", "i2505"));
                var merge = new QuotesBlocksMerge(shfe, steel);
                var operation = Find<ComboBox>(merge, c => c.Items.Contains("交集"));
                var name = Find<TextBox>(merge);

                // With the name box still empty, Merge returns null and saves nothing.
                Assert.Null(merge.Merge());
                name.Text = "并";
                // The intersection below is {rb2505}, so a union of 6 = SHFE's codes + 2 − 1 means
                // SHFE holds five codes in this data.
                Assert.Equal(6, merge.Merge().CodeList.Count);
                operation.SelectedItem = "交集";
                name.Text = "交";
                Assert.Equal(new[] { "rb2505" }, merge.Merge().CodeList.Select(x => x.code));
                operation.SelectedItem = "差集";
                name.Text = "差";
                Assert.DoesNotContain("rb2505", merge.Merge().CodeList.Select(x => x.code));
                // Each non-null Merge saved one board under MergeGroupName, and the null call
                // saved none: three in all.
                Assert.Equal(3, SysGlobals.CustomQuoteList.Find(x => x.Name == QuotesBlocksMerge.MergeGroupName).CustomQuoteItems.Count);
            });
        }

        /// <summary>
        /// The picker's view model gets three codes, one tactics group with an MA setting, the
        /// condition MA5 &gt; 3000 and the remark 强. The marking run then goes through the
        /// MarkSymbolService obtained from the composed locator.
        /// </summary>
        [Fact]
        public void Stock_picker_marks_the_codes_that_pass_and_its_settings_go_out_and_back_as_xml()
        {
            Isolated.Run(() =>
            {
                Compose();
                var codes = new[] { "rb2505", "m2505", "cu2505" }.Select(Code).ToList();
                var picker = new QuoteStockPicker();
                var model = picker.ViewModel;
                model.Init(null, codes, new QuotesType { Title = "期货" }, null);
                model.CreateTacticsGroupCommand.Execute();
                model.SelectedScreenTacticsGroup = model.ScreenTacticsGroups[0];
                model.SelectedScreenTacticsGroup.Add(new CTacticSetting(new BriviVik.Modules.Model.Quote.CFuncModel(CNativeStrategy.All().First(x => x.Code == "MA")), true));
                model.SelectedScreenTacticsGroup.Conditions.Add(new ScreenTacticsCondition { PlotName = "MA5", Operator = ">", Value = 3000 });
                model.RemarkDesc = "强";
                Assert.Equal("1", model.Expression);

                var service = (MarkSymbolService)ServiceLocator.Current.GetInstance<IMarkSymbolService>();
                var info = model.QuoteMarkSymbolInfo;
                model.ExecMarkSysbolCmd.Execute();
                // Polls at most 500 times every 20 ms (about 10 s) until Exists(info) turns false
                // and LastResult is non-empty.
                for (var i = 0; i < 500 && (service.Exists(info) || service.LastResult.Count == 0); i++)
                {
                    System.Threading.Thread.Sleep(20);
                }
                // Recomputes the expected set independently: Skip(95) of 100 bars leaves the last
                // 5, and their average close must exceed 3000, mirroring MA5 > 3000. NotEmpty
                // keeps the comparison from passing vacuously.
                var expected = codes.Where(c => NativeQuoteSource.GetHistoryBars(c.id, 100).Skip(95).Average(b => b.close) > 3000).ToList();
                Assert.NotEmpty(expected);
                Assert.Equal(expected, service.LastResult);
                // Passing codes carry 强 from GetCodeIDMark with argument 1, and every other code
                // an empty string.
                Assert.All(codes, c => Assert.Equal(expected.Contains(c) ? "强" : string.Empty, CodeMarkHelper.GetCodeIDMark(c.id, 1)));

                var file = Path.Combine(BriviVik.Base.CommonWorkDatas.Root, "picker.xml");
                // The file-name hook returns the same path for both the export and the import
                // prompt, so the second view model reads what the first wrote.
                ClientHelper.FileNameHandler = x => file;
                model.ExportTacticGroupCmd.Execute();
                var other = new QuoteStockPicker().ViewModel;
                other.ImportTacticGroupCmd.Execute();
                Assert.Equal("强", other.RemarkDesc);
                Assert.Equal("MA5 > 3000", other.ScreenTacticsGroups.Single().Conditions.Single().ToString());

                // A well-formed XML file of the wrong shape must import as no groups at all.
                File.WriteAllText(file, "<不是设置/>");
                var third = new QuoteStockPicker().ViewModel;
                third.ImportTacticGroupCmd.Execute();
                Assert.Empty(third.ScreenTacticsGroups);
            });
        }

        [Fact]
        public void Custom_field_classification_tags_contracts_with_their_second_level_board()
        {
            Isolated.Run(() =>
            {
                Compose();
                var settings = new QuotesCustomFieldSettings();
                var model = settings.ViewModel;
                // futures is the settings row whose first-level board has NativeSecDataID "F". The
                // dialog answer selects DCE under the tree's first root node.
                var futures = model.CustomFieldSettingList.First(x => x.FirstQuotesType.NativeSecDataID == "F");
                ModuleService.DialogHandler = form =>
                {
                    var tree = Find<TreeView>(form);
                    tree.SelectedNode = tree.Nodes[0].Nodes.Cast<TreeNode>().First(n => n.Text == "DCE");
                    return DialogResult.OK;
                };
                model.SetQuotesTypeCmd.Execute(futures);
                ModuleService.DialogHandler = null;
                model.OkCmd.Execute();

                var data = BriviVik.Modules.Services.Futures.DataManager.Instance.DataCenter.MarketDataDeepLevelData;
                // After OkCmd, m2505 (a DCE contract) gets CustomField1 = DCE, rb2505 is left
                // null, and the settings XML is written under the user settings path.
                Assert.Equal("DCE", data.GetTickEntity(Code("m2505").id).CustomField1);
                Assert.Null(data.GetTickEntity(Code("rb2505").id).CustomField1);
                Assert.True(File.Exists(Path.Combine(SystemConfig.TBUserSettingsFile, "QuotesCustomFieldSettings.xml")));
            });
        }

        [Fact]
        public void Timed_base_data_read_set_from_the_custom_board_menu_starts_with_its_rate_and_the_menu_says_so()
        {
            Isolated.Run(() => QuoteBoardTests.Screen(quotes =>
            {
                var item = BoardMenuTests.ShowCustomBoard(quotes, "rb2505", "m2505");
                // The board's base data as an outside tool leaves it: rb2505 only.
                TBPlus.Services.FinanceInfoService.Instance.WriteUserIndustry(quotes.QuotesUC.ViewModel.ThirdQuotesType.TitleWithParent, new System.Collections.Generic.List<NativeCodeID> { NativeQuoteSource.FindProperty("rb2505").codeId });
                Assert.EndsWith("(未启用)", BaseDataMenu(quotes, "定时读基础数据").Text);
                // Answer is registered before the menu click that shows the modal settings form.
                // It chooses 开始, 30 and the board's node, then closes with OK.
                BoardMenuTests.Answer("定时读取基础数据设置", form =>
                {
                    Find<RadioButton>(form, r => r.Text == "开始").Checked = true;
                    Find<NumericUpDown>(form).Value = 30;
                    BoardMenuTests.All(Find<TreeView>(form).Nodes).Single(n => n.Text == item.Title).Checked = true;
                    form.DialogResult = DialogResult.OK;
                });
                BaseDataMenu(quotes, "定时读基础数据").PerformClick();
                // 30 in the dialog becomes 30 × 1000 = 30000 ms on the timer.
                Assert.Equal(30000, SysGlobals.RefreshBaseDataTimer.Interval);
                Assert.True(SysGlobals.RefreshBaseDataTimer.Enabled);
                Assert.Equal(new[] { "rb2505" }, QuoteBoardTests.Codes(quotes));

                var kept = false;
                // Reopening the dialog must show the saved start choice and the 30, then it is
                // cancelled; the menu suffix has already changed to (已启用).
                BoardMenuTests.Answer("定时读取基础数据设置", form =>
                {
                    kept = Find<RadioButton>(form, r => r.Text == "开始").Checked && Find<NumericUpDown>(form).Value == 30;
                    form.DialogResult = DialogResult.Cancel;
                });
                var menu = BaseDataMenu(quotes, "定时读基础数据");
                Assert.EndsWith("(已启用)", menu.Text);
                menu.PerformClick();
                Assert.True(kept);
            }));
        }

        /// <summary>
        /// Calls ResetContextMenu first so the item texts reflect the current state. It then
        /// matches by prefix because the entry ends with a changing status suffix, and Single
        /// throws unless exactly one entry matches.
        /// </summary>
        private static ToolStripItem BaseDataMenu(DalnoTia.Modules.Quote.View.Group.Quotes quotes, string text)
        {
            QuoteBoardTests.Call(quotes.QuotesUC, "ResetContextMenu");
            var menu = QuoteBoardTests.Field<ContextMenuStrip>(quotes.QuotesUC, "popupMenu").Items.OfType<ToolStripMenuItem>().Single(x => x.Text == "基础数据");
            return menu.DropDownItems.Cast<ToolStripItem>().Single(x => x.Text.StartsWith(text));
        }

        [Fact]
        public void Exchange_position_ranking_opens_for_the_focused_contract_and_follows_the_date()
        {
            Isolated.Run(() => QuoteBoardTests.Screen(quotes =>
            {
                QuoteBoardTests.Focus(quotes, "rb2505");
                // Opens the ranking page for the focused contract; DoEvents lets the page be added
                // before exactly one such page is expected.
                QuoteBoardTests.Call(quotes.QuotesUC, "ExchangePositionOrder");
                Application.DoEvents();
                var view = AppHelper.CMainForm.PageControls.OfType<ExchangPositionOrder>().Single();
                var service = ServiceLocator.Current.GetInstance<TBPlus.Modules.Interfaces.Sys.IExchangePositionOrderService>();
                // Builds comparable strings from the service's own query results for the same code
                // and date.
                string[] Ranking(DateTime date) => service.Query(Code("rb2505"), date).Select(r => r.Rank + r.Member + r.Volume).ToArray();
                var rows = view.ControlModel.ListExchangePosition;
                // The page starts on the previous day (DateTime.Now.AddDays(-1)).
                Assert.Equal(Ranking(DateTime.Now.AddDays(-1)), rows.Select(r => r.Rank + r.Member + r.Volume));

                Find<DateTimePicker>(view).Value = new DateTime(2025, 3, 14);
                // Changing the date refills the same list instance instead of replacing it, so
                // anything bound to rows keeps seeing the new ranking.
                Assert.Same(rows, view.ControlModel.ListExchangePosition);
                Assert.NotEmpty(rows);
                Assert.Equal(Ranking(new DateTime(2025, 3, 14)), rows.Select(r => r.Rank + r.Member + r.Volume));
            }));
        }
    }
}
