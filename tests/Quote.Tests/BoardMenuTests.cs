/*
 * Drives board dialogs from the quote page's own menus, keys and handlers, using helpers imported
 * statically from QuoteBoardTests. Dialogs routed through ModuleService.DialogHandler are answered
 * there. Answer covers modal forms found by title: it hooks Application.Idle and acts on the first
 * visible open form with that title. DefaultBoard and ShowCustomBoard fill the default custom
 * board and put it on screen, and BoardDialogTests reuses Answer, All and ShowCustomBoard.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Common.CustomQuote;
using BriviVik.Modules.Common;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.View.Group;
using tbnative;
using Xunit;
using static Quote.Tests.QuoteBoardTests;

namespace Quote.Tests
{
    /// <summary>The board dialogs driven from the quote page's own menus, keys and handlers.</summary>
    public class BoardMenuTests
    {
        /// <summary>
        /// Flattens the tree with All and takes the first T in that pre-order, so a parent is
        /// tested before its children.
        /// </summary>
        private static T Find<T>(Control root, Func<T, bool> match = null) where T : Control =>
            All(root).OfType<T>().FirstOrDefault(c => match == null || match(c));

        private static System.Collections.Generic.IEnumerable<Control> All(Control root) => root.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        private static Button ButtonOf(Control root, string text) => Find<Button>(root, b => b.Text == text);

        /// <summary>模态窗口出现时由 act 作答</summary>
        internal static void Answer(string title, Action<Form> act)
        {
            // Declared as null first so the lambda can refer to itself when it unsubscribes.
            EventHandler idle = null;
            idle = (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == title && f.Visible);
                if (form != null)
                {
                    Application.Idle -= idle;
                    act(form);
                }
            };
            Application.Idle += idle;
        }

        private static NativeCodeID Code(string code) => NativeQuoteSource.FindProperty(code).codeId;

        /// <summary>
        /// Puts the codes into the default board, refreshes the custom boards and pumps messages,
        /// then selects the 自定义 tab and opens the board by group and title. Returns the item so
        /// callers can watch its CodeList.
        /// </summary>
        internal static CustomQuoteItem ShowCustomBoard(Quotes quotes, params string[] codes)
        {
            var item = DefaultBoard(codes);
            CustomQuoteHelper.RefreshCustomQuote();   // what the custom-board dialog sends on OK
            Application.DoEvents();
            quotes.TabStripL1.SelectedTab = quotes.TabStripL1.TabItems.Single(x => x.Text == "自定义");
            Board(quotes, item.GroupName, item.Title);
            return item;
        }

        private static CustomQuoteItem DefaultBoard(params string[] codes)
        {
            // Single throws unless exactly one board carries DefaultCustomQuoteID. The code list
            // is replaced by a new one, which is empty when no codes are passed.
            var item = SysGlobals.CustomQuoteList.SelectMany(x => x.CustomQuoteItems).Single(x => x.ID == QuotesTypeHelper.DefaultCustomQuoteID);
            item.CodeList = codes.Select(Code).ToList();
            return item;
        }

        [Fact]
        public void Boards_to_show_become_the_tabs_and_are_saved_with_the_workspace()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                ModuleService.DialogHandler = form =>
                {
                    var tree = Find<TreeView>(form);
                    foreach (var node in All(tree.Nodes))
                    {
                        // Only SHFE and its direct children stay checked; root nodes have no
                        // parent, hence the null-conditional.
                        node.Checked = node.Text == "SHFE" || node.Parent?.Text == "SHFE";
                    }
                    ButtonOf(form, "确定").PerformClick();
                    return form.DialogResult;
                };
                quotes.ShowQuotesType();
                ModuleService.DialogHandler = null;
                Assert.Equal(new[] { "SHFE" }, quotes.TabStripL2.TabItems.Select(x => x.Text));
                Assert.Contains("SHFE", quotes.ModuleItemInfo.SettingsXml);
                Assert.DoesNotContain("DCE", quotes.ModuleItemInfo.SettingsXml);
                // Closing the main form and calling Start again shows that the SHFE-only tab set
                // comes back from the saved workspace.
                AppHelper.CMainForm.Close();
                Assert.Equal(new[] { "SHFE" }, Start().TabStripL2.TabItems.Select(x => x.Text));
            }));
        }

        /// <summary>
        /// Pre-order flattening of a node collection: each node followed by all its descendants.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<TreeNode> All(TreeNodeCollection nodes) =>
            nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(All(n.Nodes)));

        [Fact]
        public void Custom_board_takes_rows_with_Ctrl_Z_typed_codes_and_drops_rows_with_Del()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                // DefaultBoard with no codes empties the default board, so Ctrl+Z on rb2510 leaves
                // exactly that code in it.
                var item = DefaultBoard();
                Board(quotes, "SHFE", "rb");
                Focus(quotes, "rb2510");
                Key(quotes, Keys.Control | Keys.Z);
                Assert.Equal(new[] { "rb2510" }, item.CodeList.Select(x => x.code));

                ShowCustomBoard(quotes, "rb2510");
                ModuleService.DialogHandler = form =>
                {
                    // Typing c opens the code entry form; the handler fills the control named
                    // input and selects the first entry of the control named list.
                    form.Controls.Find("input", true).Single().Text = "cu2505";
                    ((ListBox)form.Controls.Find("list", true).Single()).SelectedIndex = 0;
                    return DialogResult.OK;
                };
                quotes.OnFormKeyPress(new KeyPressEventArgs('c'));
                ModuleService.DialogHandler = null;
                Application.DoEvents();
                Assert.Equal(new[] { "rb2510", "cu2505" }, item.CodeList.Select(x => x.code));
                Assert.Contains("cu2505", Codes(quotes));

                Focus(quotes, "rb2510");
                // The delete confirmation is answered through Answer, since it is found by its
                // title instead of through the handler.
                Answer(BriviVik.Common.Resources.Confirm, f => f.DialogResult = DialogResult.OK);
                Key(quotes, Keys.Delete);
                Assert.Equal(new[] { "cu2505" }, item.CodeList.Select(x => x.code));
                Assert.Equal(new[] { "cu2505" }, Codes(quotes));
            }));
        }

        [Fact]
        public void One_click_arrange_adds_the_index_continuous_and_main_contracts_its_switches_name()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                var item = ShowCustomBoard(quotes, "rb2505", "m2505");
                // The context menu is rebuilt and searched afresh before each of the four arrange
                // entries is clicked. The board starts with rb2505 and m2505 and ends with those
                // codes plus the added index, continuous and main contracts, in the asserted
                // order.
                foreach (var text in new[] { "指数", "连续", "主力", "国内期货" })
                {
                    Call(quotes.QuotesUC, "ResetContextMenu");
                    var arrange = Field<ContextMenuStrip>(quotes.QuotesUC, "popupMenu").Items.OfType<ToolStripMenuItem>().Single(x => x.Text == "期货一键整理");
                    arrange.DropDownItems.OfType<ToolStripMenuItem>().Single(x => x.Text == text).PerformClick();
                }
                Assert.Equal(new[] { "m000", "m2505", "m2509", "m888", "rb2505", "rb2510" }, item.CodeList.Select(x => x.code));
            }));
        }

        [Fact]
        public void Custom_boards_go_out_to_a_qst_file_and_come_back_from_the_board_menu()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                var item = ShowCustomBoard(quotes, "rb2505", "m2505");
                var file = Path.Combine(BriviVik.Base.CommonWorkDatas.Root, "boards.qst");
                ModuleService.DialogHandler = form =>
                {
                    Find<ExportCustQuote>(form).FileName = file;
                    ButtonOf(form, "导出").PerformClick();
                    return form.DialogResult;
                };
                quotes.QuotesUC.ShowExportCustomQuotesDlg();
                Assert.True(File.Exists(file));

                // The board is emptied so the import is the only way the codes can come back.
                item.CodeList.Clear();
                ClientHelper.FileNameHandler = x => file;
                ModuleService.DialogHandler = form =>
                {
                    ButtonOf(form, "导入").PerformClick();
                    return form.DialogResult;
                };
                Call(quotes.QuotesUC, "ShowImportCustomQuotesDlg");
                // After a real import, the file is overwritten with plain text and imported again;
                // the final assertion expects the codes from the first import to survive.
                File.WriteAllText(file, "rb2505,m2505");   // a plain-text .qst imports nothing
                Call(quotes.QuotesUC, "ShowImportCustomQuotesDlg");
                ModuleService.DialogHandler = null;
                Assert.Equal(new[] { "rb2505", "m2505" }, SysGlobals.CustomQuoteList.SelectMany(x => x.CustomQuoteItems).First(x => x.ID == item.ID).CodeList.Select(x => x.code));
            }));
        }

        [Fact]
        public void History_period_menu_puts_the_board_on_the_chosen_period_and_refuses_a_reversed_range()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                var shown = string.Empty;
                var refused = false;
                // The answer selects 阶段统计 and sets picker 1 as the begin date and picker 2 as the
                // end date. It first presses 确定 with 3/10 to 3/3: the message is captured and the
                // dialog must stay open with the board still real-time. It then fixes the end to
                // 3/14 and presses 确定 again.
                Answer("阶段统计", dialog =>
                {
                    Find<RadioButton>(dialog, r => r.Text == "阶段统计").Checked = true;
                    var pickers = dialog.Controls.OfType<DateTimePicker>().ToList();
                    pickers[1].Value = new DateTime(2025, 3, 10);
                    pickers[2].Value = new DateTime(2025, 3, 3);
                    TBUtils.Common.ClientMessage.Shown = (title, text) => shown = text;
                    ButtonOf(dialog, "确定").PerformClick();
                    TBUtils.Common.ClientMessage.Shown = null;
                    refused = dialog.Visible && quotes.QuotesUC.ViewModel.IsRealtimeQuote;
                    pickers[2].Value = new DateTime(2025, 3, 14);
                    ButtonOf(dialog, "确定").PerformClick();
                });
                Call(quotes.QuotesUC, "MenuItemPeriodSetting_ItemClick", null, EventArgs.Empty);
                Assert.Equal("起始日期不能晚于结束日期", shown);
                Assert.True(refused);
                var vm = quotes.QuotesUC.ViewModel;
                Assert.False(vm.IsRealtimeQuote);
                Assert.Equal(new DateTime(2025, 3, 10), vm.DatePeriodSetting.BeginDate);
                Assert.Equal(new DateTime(2025, 3, 14), vm.DatePeriodSetting.EndDate);
            }));
        }

        [Fact]
        public void Strategy_report_is_refused_without_the_report_right()
        {
            Isolated.Run(() => Screen(quotes =>
            {
                Focus(quotes, "cu2505");
                var shown = string.Empty;
                TBUtils.Common.ClientMessage.Shown = (title, text) => shown = text;
                // A throwing handler fails the test if any dialog is opened through ModuleService.
                ModuleService.DialogHandler = form => throw new InvalidOperationException("opened " + form.Text);
                Call(quotes.QuotesUC, "ReportCratorExec");
                ModuleService.DialogHandler = null;
                Assert.Equal("当前账户没有此功能的权限。", shown);
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Text == "策略报告");
            }));
        }

        [Fact]
        public void Strategy_report_with_the_report_right_runs_and_is_offered_again_when_done()
        {
            Isolated.Run(() =>
            {
                var account = Path.Combine(BriviVik.Base.CommonWorkDatas.Root, "account.txt");
                // A copy of the account file with a report right appended is made current before
                // Screen starts, so the page is built with that right.
                File.WriteAllText(account, File.ReadAllText(TBPlus.Services.Authen.AuthenService.AccountFile) + "\nRights=E_AccessRight_BaoBiao\n");
                TBPlus.Services.Authen.AuthenService.AccountFile = account;
                Screen(quotes =>
                {
                    Focus(quotes, "cu2505");
                    ModuleService.DialogHandler = form => DialogResult.OK;
                    Call(quotes.QuotesUC, "ReportCratorExec");
                    ModuleService.DialogHandler = null;
                    var end = DateTime.Now.AddSeconds(20);
                    // Pumps messages until m_runningReportCount drops to zero or 20 s pass. The
                    // rebuilt menu must then offer 策略报告 again and no cancel entry.
                    while (Field<int>(quotes.QuotesUC, "m_runningReportCount") > 0 && DateTime.Now < end)
                    {
                        Application.DoEvents();
                    }
                    Call(quotes.QuotesUC, "ResetContextMenu");
                    var items = Field<ContextMenuStrip>(quotes.QuotesUC, "popupMenu").Items.Cast<ToolStripItem>().Select(x => x.Text).ToList();
                    Assert.Contains("策略报告", items);
                    Assert.DoesNotContain("取消策略报告", items);
                });
            });
        }
    }
}
