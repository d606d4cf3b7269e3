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
        private static void Compose()
        {
            var catalog = new AggregateCatalog(new AssemblyCatalog(typeof(QuoteStockPicker).Assembly), new AssemblyCatalog(typeof(ModuleService).Assembly));
            var locator = new MefServiceLocator(new CompositionContainer(catalog));
            ServiceLocator.SetLocatorProvider(() => locator);
        }

        private static T Find<T>(Control root, Func<T, bool> match = null) where T : Control
        {
            return root.Controls.Cast<Control>().SelectMany(c => new[] { c as T }.Concat(new[] { Find(c, match) })).FirstOrDefault(c => c != null && (match == null || match(c)));
        }

        private static Button ButtonOf(Control root, string text) => Find<Button>(root, b => b.Text == text);

        private static NativeCodeID Code(string code) => NativeQuoteSource.FindProperty(code).codeId;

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

        [Fact]
        public void History_period_dialog_writes_the_period_back_and_refuses_a_reversed_range()
        {
            using (new TestRoot())
            {
                var setting = new QuoteDatePeriodSetting { QuoteSubscribeType = EQuoteSubscribeType.Realtime };
                using (var dialog = new SetHistoryPeriodUC("阶段统计", setting))
                {
                    dialog.Show();
                    Find<RadioButton>(dialog, r => r.Text == "阶段统计").Checked = true;
                    var pickers = dialog.Controls.OfType<DateTimePicker>().ToList();
                    pickers[1].Value = new DateTime(2025, 3, 10);
                    pickers[2].Value = new DateTime(2025, 3, 3);
                    var shown = string.Empty;
                    TBUtils.Common.ClientMessage.Shown = (title, text) => shown = text;
                    ButtonOf(dialog, "确定").PerformClick();
                    TBUtils.Common.ClientMessage.Shown = null;
                    Assert.Equal("起始日期不能晚于结束日期", shown);
                    Assert.Equal(EQuoteSubscribeType.Realtime, setting.QuoteSubscribeType);

                    pickers[2].Value = new DateTime(2025, 3, 14);
                    ButtonOf(dialog, "确定").PerformClick();
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                    Assert.Equal(EQuoteSubscribeType.Period, setting.QuoteSubscribeType);
                    Assert.Equal(new DateTime(2025, 3, 10), setting.BeginDate);
                    Assert.Equal(new DateTime(2025, 3, 14), setting.EndDate);
                }
            }
        }

        [Fact]
        public void Colour_and_font_page_saves_the_setting_and_tells_the_boards()
        {
            Isolated.Run(() =>
            {
                QuoteBoardTests.Screen(quotes =>
                {
                    var page = new ColorFontSettingsUC();
                    Find<ComboBox>(page, c => c.Items.Contains("白色")).SelectedItem = "白色";
                    Find<CheckBox>(page).Checked = true;
                    ButtonOf(page, "确定").PerformClick();
                    Assert.True(quotes.QuotesUC.ViewModel.IsFontBold);
                });
                Assert.Equal(ThemeType.Light, SysGlobals.GlSysSettings.SysFacadeSettings.QuoteThemeType);
                Assert.Contains("<FQFontIsBold>true</FQFontIsBold>", File.ReadAllText(Path.Combine(SystemConfig.TBUserSettingsFile, "SysQuoteSettings.xml")));
            });
        }

        [Fact]
        public void Custom_board_manager_adds_groups_boards_and_codes_and_a_cancel_drops_them()
        {
            Isolated.Run(() =>
            {
                var manager = new CustomQuotes(true);
                manager.InputText = "期货组";
                manager.AddGroup();
                manager.InputText = "黑色";
                manager.AddItem();
                manager.InputText = "rb2505,i2505,xx999";
                var shown = string.Empty;
                TBUtils.Common.ClientMessage.Shown = (title, text) => shown = text;
                manager.AddCode();
                Assert.Equal("找不到合约：xx999", shown);
                Assert.Equal(new[] { "rb2505", "i2505" }, SysGlobals.CustomQuoteList.Single(x => x.Name == "期货组").CustomQuoteItems.Single().CodeList.Select(x => x.code));
                ModuleService.DialogHandler = form =>
                {
                    ButtonOf(form, "确定").PerformClick();
                    return form.DialogResult;
                };
                Assert.Equal(DialogResult.OK, new ModuleService().DialogUserControl(manager, new BriviVik.Common.Interface.FormOptions("自定义板块")));
                Assert.True(File.Exists(Path.Combine(SystemConfig.TBUserSettingsFile, "CustomQuotes.xml")));

                var again = new CustomQuotes(true) { SelectedCustomQuote = new CustomQuoteItem { GroupName = "期货组" } };
                again.DeleteItem();
                ModuleService.DialogHandler = form =>
                {
                    ButtonOf(form, "取消").PerformClick();
                    return form.DialogResult;
                };
                Assert.Equal(DialogResult.Cancel, new ModuleService().DialogUserControl(again, new BriviVik.Common.Interface.FormOptions("自定义板块")));
                Assert.Equal(2, SysGlobals.CustomQuoteList.Single(x => x.Name == "期货组").CustomQuoteItems.Single().CodeList.Count);
            });
        }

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
                var shfe = QuotesTypeHelper.GetAllFirstStepQuoteTypes()[0].GetChildQuotesTypes().First(x => x.Title == "SHFE");
                var steel = QuotesTypeHelper.GetCustomQuoteType(CustomBoard("自选", "钢铁", "rb2505", "i2505"));
                var merge = new QuotesBlocksMerge(shfe, steel);
                var operation = Find<ComboBox>(merge, c => c.Items.Contains("交集"));
                var name = Find<TextBox>(merge);

                Assert.Null(merge.Merge());
                name.Text = "并";
                Assert.Equal(6, merge.Merge().CodeList.Count);
                operation.SelectedItem = "交集";
                name.Text = "交";
                Assert.Equal(new[] { "rb2505" }, merge.Merge().CodeList.Select(x => x.code));
                operation.SelectedItem = "差集";
                name.Text = "差";
                Assert.DoesNotContain("rb2505", merge.Merge().CodeList.Select(x => x.code));
                Assert.Equal(3, SysGlobals.CustomQuoteList.Find(x => x.Name == QuotesBlocksMerge.MergeGroupName).CustomQuoteItems.Count);
            });
        }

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
                for (var i = 0; i < 500 && (service.Exists(info) || service.LastResult.Count == 0); i++)
                {
                    System.Threading.Thread.Sleep(20);
                }
                var expected = codes.Where(c => NativeQuoteSource.GetHistoryBars(c.id, 100).Skip(95).Average(b => b.close) > 3000).ToList();
                Assert.NotEmpty(expected);
                Assert.Equal(expected, service.LastResult);
                Assert.All(codes, c => Assert.Equal(expected.Contains(c) ? "强" : string.Empty, CodeMarkHelper.GetCodeIDMark(c.id, 1)));

                var file = Path.Combine(BriviVik.Base.CommonWorkDatas.Root, "picker.xml");
                ClientHelper.FileNameHandler = x => file;
                model.ExportTacticGroupCmd.Execute();
                var other = new QuoteStockPicker().ViewModel;
                other.ImportTacticGroupCmd.Execute();
                Assert.Equal("强", other.RemarkDesc);
                Assert.Equal("MA5 > 3000", other.ScreenTacticsGroups.Single().Conditions.Single().ToString());

                File.WriteAllText(file, "<不是设置/>");
                var third = new QuoteStockPicker().ViewModel;
                third.ImportTacticGroupCmd.Execute();
                Assert.Empty(third.ScreenTacticsGroups);
            });
        }

        [Fact]
        public void Logical_expression_combines_groups_with_and_or_and_brackets()
        {
            Func<int, bool> groups = i => i == 1 || i == 3;
            Assert.True(MarkSymbolService.Evaluate("1 & 3", groups));
            Assert.False(MarkSymbolService.Evaluate("1 & 2", groups));
            Assert.True(MarkSymbolService.Evaluate("2 | 3", groups));
            Assert.False(MarkSymbolService.Evaluate("(1 | 2) & (2 | 4)", groups));
            Assert.False(MarkSymbolService.Evaluate("", groups));
            Assert.Throws<FormatException>(() => MarkSymbolService.Evaluate("1 &", groups));
        }

        [Fact]
        public void Custom_field_classification_tags_contracts_with_their_second_level_board()
        {
            Isolated.Run(() =>
            {
                Compose();
                var settings = new QuotesCustomFieldSettings();
                var model = settings.ViewModel;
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
                Assert.Equal("DCE", data.GetTickEntity(Code("m2505").id).CustomField1);
                Assert.Null(data.GetTickEntity(Code("rb2505").id).CustomField1);
                Assert.True(File.Exists(Path.Combine(SystemConfig.TBUserSettingsFile, "QuotesCustomFieldSettings.xml")));
            });
        }

        [Fact]
        public void Base_data_dialog_gives_rate_status_and_the_boards_checked_before()
        {
            Isolated.Run(() =>
            {
                var shfe = QuotesTypeHelper.GetAllFirstStepQuoteTypes()[0].GetChildQuotesTypes().First(x => x.Title == "SHFE");
                CommonHelper.SaveBaseDataStatus(new[] { shfe }.ToList());
                var dialog = new FrmBaseDataInputRate(false, 30000, CommonHelper.LoadBaseDataStatus());
                Assert.Equal(30000, dialog.Rate);
                Assert.Equal(EStartStatus.Stop, dialog.Status);
                Assert.Equal(new[] { shfe }, dialog.CheckedQuotesTypes);
                Assert.Empty(new FrmBaseDataInputRate(true, 1000, null).CheckedQuotesTypes);
            });
        }

        [Fact]
        public void Exchange_position_ranking_splits_the_day_volume_among_members_by_rank()
        {
            Isolated.Run(() =>
            {
                Compose();
                var view = new ExchangPositionOrder();
                view.ControlModel.Init(Code("rb2505"), new DateTime(2025, 3, 14));
                var rows = view.ControlModel.ListExchangePosition;
                var total = NativeQuoteSource.GetHistoryTick(Code("rb2505").id, 20250314, 20250314).totalVol;
                Assert.Equal(10, rows.Count);
                Assert.Equal(Enumerable.Range(1, 10), rows.Select(r => r.Rank));
                Assert.Equal((long)(total * 0.12), rows[0].Volume);
                Assert.True(rows.Zip(rows.Skip(1), (a, b) => a.Volume >= b.Volume).All(x => x));
            });
        }

        [Fact]
        public void Contract_tree_gives_the_contracts_of_the_checked_varieties()
        {
            Isolated.Run(() =>
            {
                var tree = new ContractTree(false);
                var rb = QuotesTypeHelper.GetAllFirstStepQuoteTypes()[0].GetChildQuotesTypes().First(x => x.Title == "SHFE").GetChildQuotesTypes().First(x => x.Title == "rb");
                tree.CheckQuotesType(new[] { rb });
                Assert.Equal(new[] { "rb2505", "rb2510" }, tree.CheckedCodeIDList.Select(x => x.code));
            });
        }
    }
}
