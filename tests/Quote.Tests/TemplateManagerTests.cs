/*
 * Tests for the template managers: the board-to-quote-template map, K-line templates and their
 * category, exchange and classify relations, the quote template manager, name validation, deletion
 * of a template with its links, and the template-name prompt. Each test runs inside Isolated.Run
 * and calls Start first, so templates are loaded and ServiceLocator is set before any view is
 * shown. Dialogs are driven through ModuleService.DialogHandler: the handler receives the form,
 * finds the view with All or Named, edits its view model, and then either presses OK through Ok or
 * returns Cancel. Once the Show… call returns, the tests check the services and the files saved
 * under TemplatesDir.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using BriviVik.Base;
using BriviVik.Common;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Messages;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services;
using DalnoTia.Modules.Quote.Services.Layouts;
using DalnoTia.Modules.Quote.View.Future;
using DalnoTia.Modules.Quote.ViewModel.Future;
using DalnoTia.Modules.Quote.ViewModel.Templates;
using DevExpress.XtraGrid.Views.Grid;
using Microsoft.Practices.ServiceLocation;
using tbnative;
using Xunit;
using static Quote.Tests.TemplateServiceTests;

namespace Quote.Tests
{
    public class TemplateManagerTests
    {
        /// <summary>As the start does: templates, layouts and the service locator over MEF.</summary>
        internal static void Start()
        {
            // Templates are loaded before the container is built. The locator provider is then
            // replaced globally, over any provider set earlier, by one covering both
            // LayoutService's and ModuleService's assemblies.
            Load();
            var container = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(LayoutService).Assembly), new AssemblyCatalog(typeof(ModuleService).Assembly)));
            ServiceLocator.SetLocatorProvider(() => new MefServiceLocator(container));
        }

        /// <summary>
        /// Searches the whole tree below root depth first, so each matching child comes before the
        /// matches inside it. root itself is never returned, even when it is a T.
        /// </summary>
        internal static IEnumerable<T> All<T>(Control root) where T : Control =>
            root.Controls.Cast<Control>().SelectMany(c => (c is T t ? new[] { t } : new T[0]).Concat(All<T>(c)));

        /// <summary>
        /// Single throws when no control of type T has the name, or when more than one does.
        /// </summary>
        internal static T Named<T>(Control root, string name) where T : Control => All<T>(root).Single(x => x.Name == name);

        /// <summary>
        /// Matches the button text exactly, so accelerator marks such as the one in "确定(&amp;O)"
        /// must be included. The first match in tree order is clicked.
        /// </summary>
        internal static void Click(Control root, string text) => All<Button>(root).First(b => b.Text == text).PerformClick();

        /// <summary>按对话框的“确定”，返回对话框结果（校验不通过时为 None）</summary>
        internal static DialogResult Ok(Form form)
        {
            ((Button)form.AcceptButton).PerformClick();
            // PerformClick runs the button's click handlers before it returns, so the result read
            // here is the one they set.
            return form.DialogResult;
        }

        /// <summary>
        /// Reads the file saved for a template: folder under TemplatesDir, file named from the id
        /// in hyphenated D format plus the extension. If the template was not saved there,
        /// File.ReadAllText throws.
        /// </summary>
        private static string Saved(string folder, Guid id, string ext) => File.ReadAllText(Path.Combine(TemplatesDir, folder, id.ToString("D") + ext));

        private static List<string> CollectMessages()
        {
            var messages = new List<string>();
            // Replaces the global ClientMessage.Shown hook. The returned list keeps collecting
            // message texts, without titles, for the rest of the test.
            TBUtils.Common.ClientMessage.Shown = (title, message) => messages.Add(message);
            return messages;
        }

        [Fact]
        public void Board_map_manager_links_a_board_to_a_quote_template_and_saves_the_map()
        {
            Isolated.Run(() =>
            {
                Start();
                // The handler runs while ShowSystemBoardMapView is waiting, so its assertions
                // check the dialog while it is open.
                var rebar = Board("F.SHFE.rb");
                ModuleService.DialogHandler = f =>
                {
                    var view = All<SystemBoardMapView>(f).Single();
                    var grid = Named<DataGridView>(view, "gvBoards");
                    var combos = All<ComboBox>(view).ToArray();
                    // Opened on the board it was called for, which inherits the futures template from 期货.
                    Assert.Equal(rebar.FullTitle, grid.CurrentRow.Cells[0].Value);
                    Assert.Equal("继承 期货：期货报价", grid.CurrentRow.Cells[2].Value);
                    Assert.Equal(0, combos[0].SelectedIndex);
                    // The combo index is looked up in view.ViewModel.SystemTemplates, so the test
                    // relies on the combo listing the templates in that order. The row's cell then
                    // reports the stock template.
                    combos[0].SelectedIndex = Array.FindIndex(view.ViewModel.SystemTemplates, x => x.Id == StockTemplate);
                    Assert.EndsWith("股票报价", (string)grid.CurrentRow.Cells[2].Value);
                    return Ok(f);
                };

                // GetResult blocks until the dialog closes, and true follows pressing OK.
                Assert.True(new Control().ShowSystemBoardMapView(rebar).GetAwaiter().GetResult());

                Assert.Equal(StockTemplate, LayoutService.Instance.GetTemplate(rebar).Id);
                // Reading DefaultMap.ptm back checks that the link was written to disk, not only
                // held by LayoutService.
                var saved = Serializer.XmlDeserializerFromFile<SystemBoardMapItem>(Path.Combine(TemplatesDir, "Mapper", "DefaultMap.ptm"));
                Assert.Equal(StockTemplate, saved.Maps.Single(x => x.Board.Equals(rebar)).SystemTemplateId);
            });
        }

        [Fact]
        public void Board_map_manager_shows_the_nearest_linked_ancestor_and_keeps_a_template_on_the_root()
        {
            Isolated.Run(() =>
            {
                Start();
                var messages = CollectMessages();
                ModuleService.DialogHandler = f =>
                {
                    var vm = All<SystemBoardMapView>(f).Single().ViewModel;
                    var shfe = vm.Items.Single(x => x.Board.NativeSecDataID == "F.SHFE");
                    var rebar = vm.Items.Single(x => x.Board.NativeSecDataID == "F.SHFE.rb");
                    // Opened from SHFE's 全部 tab, which is not in the list: its board is chosen, not the root.
                    Assert.Same(shfe, vm.SelectedItem);
                    // Linking SHFE to the stock template makes SHFE rebar's nearest linked
                    // ancestor, so rebar's inherit info names SHFE and 股票报价.
                    vm.SetSystemTemplate(shfe, vm.SystemTemplates.Single(x => x.Id == StockTemplate));
                    Assert.Equal("SHFE", rebar.SysTmplViewInfo.InheritBoardTitle);
                    Assert.Equal("股票报价", rebar.SysTmplViewInfo.InheritSystemTemplateName);

                    var root = vm.Items.First();
                    // Changing the root to the first template makes OK fail validation. The result
                    // stays None, and the one message shown mentions 根板块. The handler then
                    // cancels.
                    vm.SetSystemTemplate(root, vm.SystemTemplates[0]);
                    Assert.Equal(DialogResult.None, Ok(f));
                    Assert.Contains("根板块", messages.Single());
                    return DialogResult.Cancel;
                };

                // Stands for SHFE's 全部 tab: same type and NativeSecDataID as the SHFE board, with
                // the SHFE board as its parent.
                var all = new QuotesType { Title = "全部", Type = Board("F.SHFE").Type, NativeSecDataID = "F.SHFE", ParentID = Board("F.SHFE") };
                // Cancel gives false and keeps none of the edits, so rebar still resolves to the
                // futures template.
                Assert.False(new Control().ShowSystemBoardMapView(all).GetAwaiter().GetResult());
                Assert.Equal(FuturesTemplate, LayoutService.Instance.GetTemplate(Board("F.SHFE.rb")).Id);
            });
        }

        [Fact]
        public void KChart_template_manager_adds_a_named_template_saved_as_a_kt_file()
        {
            Isolated.Run(() =>
            {
                Start();
                KChartTemplateSaveMessage received = null;
                // Subscribed before the dialog opens, so the save event raised when OK is pressed
                // is captured.
                KChartTemplateService.Instance.KChartTemplateSaved += (s, e) => received = e;
                ModuleService.DialogHandler = f =>
                {
                    var view = All<KChartTemplateMgrView2>(f).Single();
                    // 新建 appends a template named K线模板1, which is renamed here before OK saves it.
                    Click(view, "新建");
                    var item = view.ViewModel.Items.Last();
                    Assert.Equal("K线模板1", item.CacheName);
                    item.CacheName = "我的K线";
                    return Ok(f);
                };

                new Control().ShowKChartTemplateMgrView(Guid.Empty).GetAwaiter().GetResult();

                // The new template is found by its name. Its .kt file must hold that name, and the
                // save event must list it as the only added template.
                var added = KChartTemplateService.Instance.GetAllTemplates().Single(x => x.Name == "我的K线");
                Assert.Contains("<Name>我的K线</Name>", Saved("KChart", added.Id, ".kt"));
                Assert.Equal(added.Id, received.AddedTmpls.Single().Id);
            });
        }

        [Fact]
        public void KChart_relation_added_by_exchange_and_classify_to_the_system_template_is_saved()
        {
            Isolated.Run(() =>
            {
                Start();
                // Single requires exactly one K-line template to exist after Start, the system one
                // the manager is opened on.
                var system = KChartTemplateService.Instance.GetAllTemplates().Single();
                // The handler is entered twice: once for the manager, and again, nested, for the
                // relation dialog that 添加关联 opens while the first call is still running. The
                // presence of the relation control tells the two calls apart.
                ModuleService.DialogHandler = f =>
                {
                    var relationUC = All<AddKChartRelationUC>(f).SingleOrDefault();
                    if (relationUC != null)
                    {
                        var grids = new[] { "gcCategorys", "gcExchanges", "gcClassify" }.Select(x => (GridView)Named<DevExpress.XtraGrid.GridControl>(relationUC, x).MainView).ToArray();
                        // Index of the first row whose bound object matches. First throws when no
                        // row does.
                        int Row<T>(GridView grid, Func<T, bool> match) => Enumerable.Range(0, grid.RowCount).First(i => match((T)grid.GetRow(i)));
                        grids[0].FocusedRowHandle = Row<BindCategoryItem>(grids[0], x => x.Category == NativeCategory.Futures);
                        // Selection is cleared first so that SHFE and cu end up as the only
                        // selected exchange and classify.
                        grids[1].ClearSelection();
                        grids[1].SelectRow(Row<BindExchangeItem>(grids[1], x => x.Exchange == NativeExchange.SHFE));
                        grids[2].ClearSelection();
                        grids[2].SelectRow(Row<BindClassifyItem>(grids[2], x => x.ClassifyID == "cu"));
                        Click(relationUC, "确定(&O)");
                        // Returns the result the dialog's OK button set, which closes the nested
                        // dialog.
                        return f.DialogResult;
                    }
                    var view = All<KChartTemplateMgrView2>(f).Single();
                    // A system template may not be renamed or removed, but it can take relations.
                    Click(view, "添加关联");
                    var relations = Named<DataGridView>(view, "gvRelations");
                    // The new relation is listed in the manager under the name 沪铜 once the nested
                    // dialog returns.
                    Assert.Contains(relations.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells[2].Value == "沪铜");
                    return Ok(f);
                };

                new Control().ShowKChartTemplateMgrView(system.Id).GetAwaiter().GetResult();

                // SafeGetRelation looks the relation up by category, exchange and classify. It
                // must point at the system template and also appear in DefaultKChartRelation.ptm.
                var saved = KChartRelationService.Instance.SafeGetRelation(NativeCategory.Futures, NativeExchange.SHFE, "cu");
                Assert.Equal("cu", saved.ClassifyID);
                Assert.Equal(system.Id, saved.KChartTemplateId);
                Assert.Contains("<ClassifyID>cu</ClassifyID>", File.ReadAllText(Path.Combine(TemplatesDir, "Mapper", "DefaultKChartRelation.ptm")));
            });
        }

        [Fact]
        public void Quote_template_manager_copies_and_edits_a_template_and_linked_boards_take_the_new_columns()
        {
            Isolated.Run(() =>
            {
                Start();
                SystemTemplateSaveMessage received = null;
                // Registered with typeof(TemplateManagerTests) as recipient and no token, to catch
                // the save message sent when OK is pressed.
                DevExpress.Mvvm.Messenger.Default.Register<SystemTemplateSaveMessage>(typeof(TemplateManagerTests), null, m => received = m);
                ModuleService.DialogHandler = f =>
                {
                    var view = All<SystemTemplateMgrView>(f).Single();
                    // 复制 copies the futures template the manager was opened on and names the copy
                    // 期货报价1. The copy is then renamed and loses its applied column at index 1.
                    Click(view, "复制");
                    var copy = view.ViewModel.Items.Last();
                    Assert.Equal("期货报价1", copy.CacheName);
                    copy.CacheName = "我的期货";
                    copy.Unapply(copy.AppliedColumns[1]);
                    return Ok(f);
                };
                new Control().ShowSystemTemplateMgrView(FuturesTemplate).GetAwaiter().GetResult();

                var mine = SystemTemplateService.Instance.GetAllTemplates().Single(x => x.Name == "我的期货");
                // With that column removed, the first two saved columns are SortIndex and the
                // symbol name.
                Assert.Equal(new[] { "SortIndex", "TickEntity.StrSymbolName" }, mine.Columns.Take(2).Select(c => c.FieldName));
                // The copy keeps the hidden mark columns 标记排序 needs.
                Assert.Contains(mine.Columns, c => c.FieldName == AllHeaderItemConstant.gcMark10.FieldName && !c.IsVisible);
                Assert.Contains("<Name>我的期货</Name>", Saved("System", mine.Id, ".st"));
                Assert.Equal(mine.Id, received.AddedTmpls.Single().Id);

                var rebar = Board("F.SHFE.rb");
                // rebar is linked to the copy, so the edit below must reach rebar's layout.
                SystemBoardMapService.Instance.UpdateRelation(rebar, mine.Id);
                ModuleService.DialogHandler = f =>
                {
                    var view = All<SystemTemplateMgrView>(f).Single();
                    var item = view.ViewModel.Items.Single(x => x.Id == mine.Id);
                    // Applying TurnOver makes it the last visible column, both in LayoutService's
                    // layout for rebar and in the saved .st file.
                    item.PredefinedColumns.Single(x => x.Id == "TickEntity.TurnOver").Applied = true;
                    // The offered columns carry the captions AllHeaderItemConstant gives their fields.
                    Assert.All(new[] { AllHeaderItemConstant.gcFluctuationC, AllHeaderItemConstant.gcFluctuationCSpread, AllHeaderItemConstant.gcPreClosePrice },
                        h => Assert.Equal(h.HeaderCaption, item.PredefinedColumns.Single(x => x.Id == h.FieldName).Name));
                    return Ok(f);
                };
                // IsPressOK reports that the dialog was closed through OK.
                Assert.True(new Control().ShowSystemTemplateMgrView(mine.Id).GetAwaiter().GetResult().IsPressOK);

                Assert.Equal("TickEntity.TurnOver", LayoutService.Instance.Get(rebar).TemplateLayout.Columns.Last(c => c.IsVisible).FieldName);
                Assert.Contains("TickEntity.TurnOver", Saved("System", mine.Id, ".st"));
            });
        }

        [Fact]
        public void System_templates_stay_read_only_in_both_managers()
        {
            Isolated.Run(() =>
            {
                Start();
                var messages = CollectMessages();
                // A snapshot of the saved futures template, compared after the dialog to show that
                // nothing was written.
                var before = Saved("System", FuturesTemplate, ".st");
                ModuleService.DialogHandler = f =>
                {
                    var view = All<SystemTemplateMgrView>(f).Single();
                    var system = view.ViewModel.Items.Single(x => x.Id == FuturesTemplate);
                    // Delete and remove are both tried on the system template. It stays in the
                    // list, and two 不可修改 messages are expected over the whole dialog.
                    Click(view, "删除");
                    Click(view, "移除");
                    Assert.Contains(system, view.ViewModel.Items);
                    // The 28 applied columns remain, and all three grids are read-only.
                    Assert.Equal(28, system.AppliedColumns.Count);
                    Assert.True(new[] { "gvPredefined", "gvApplied", "gvGroups" }.All(x => Named<DataGridView>(view, x).ReadOnly));
                    // A rename is tried and OK pressed, and the unchanged file afterwards shows it
                    // was not saved.
                    system.CacheName = "改名";
                    return Ok(f);
                };
                new Control().ShowSystemTemplateMgrView(FuturesTemplate).GetAwaiter().GetResult();

                Assert.Equal(2, messages.Count(x => x.Contains("不可修改")));
                Assert.Equal(before, Saved("System", FuturesTemplate, ".st"));

                ModuleService.DialogHandler = f =>
                {
                    var view = All<KChartTemplateMgrView2>(f).Single();
                    // Deleting the only K-line template, the system one, is refused with a 不可删除
                    // message and leaves it in the list.
                    Click(view, "删除");
                    Assert.Single(view.ViewModel.Items);
                    return Ok(f);
                };
                new Control().ShowKChartTemplateMgrView(KChartTemplateService.Instance.GetAllTemplates().Single().Id).GetAwaiter().GetResult();
                Assert.Contains(messages, x => x.Contains("不可删除"));
                Assert.Single(KChartTemplateService.Instance.GetAllTemplates());
            });
        }

        [Fact]
        public void Name_clashes_get_numbered_names_and_a_taken_or_invalid_name_keeps_the_dialog_open()
        {
            Isolated.Run(() =>
            {
                Start();
                var messages = CollectMessages();
                ModuleService.DialogHandler = f =>
                {
                    var vm = All<SystemTemplateMgrView>(f).Single().ViewModel;
                    // New items count up from 报价模板1, and each gets one applied column.
                    var first = vm.AddItem();
                    Assert.Equal("报价模板1", first.CacheName);
                    first.PredefinedColumns[0].Applied = true;
                    var second = vm.AddItem();
                    Assert.Equal("报价模板2", second.CacheName);
                    second.PredefinedColumns[0].Applied = true;
                    // A copy takes its source's name plus the next number.
                    Assert.Equal("期货报价1", vm.CopyItem(vm.Items.Single(x => x.Id == FuturesTemplate)).CacheName);

                    // A name already held by another template leaves the dialog open, so the
                    // result is None.
                    second.CacheName = "股票报价";
                    Assert.Equal(DialogResult.None, Ok(f));
                    // "a b" contains a space, which is not a letter, digit or Chinese character,
                    // so the second message is shown and the dialog stays open.
                    second.CacheName = "a b";
                    Assert.Equal(DialogResult.None, Ok(f));
                    return DialogResult.Cancel;
                };
                new Control().ShowSystemTemplateMgrView(Guid.Empty).GetAwaiter().GetResult();

                // Exactly the two refusals are shown, in that order. After Cancel the service is
                // expected to hold 6 templates.
                Assert.Equal(new[] { "模板名称 `股票报价` 已存在，不可重复", "模板名称不能为空，且必须是字母、数字或中文的组合" }, messages);
                Assert.Equal(6, SystemTemplateService.Instance.GetAllTemplates().Count());
            });
        }

        [Fact]
        public void Deleting_a_template_drops_its_board_links_and_kline_relations()
        {
            Isolated.Run(() =>
            {
                Start();
                var rebar = Board("F.SHFE.rb");
                var futures = SystemTemplateService.Instance.GetTemplate(FuturesTemplate);
                // A quote template copied from the futures one and a K-line template copied from
                // the system one, saved straight through their providers with empty Existing and
                // Remove arrays so each save only adds.
                var quote = new SystemTemplateItem(futures, "临时报价");
                var kchart = new KChartTemplateItem(KChartTemplateService.Instance.GetAllTemplates().Single(), "临时K线");
                SystemTemplateService.Instance.CreateTemplateManageProvider().Save(new ChangeData<SystemTemplateItem> { Add = new[] { quote }, Existing = new SystemTemplateItem[0], Remove = new SystemTemplateItem[0] });
                KChartTemplateService.Instance.CreateTemplateManageProvider().Save(new ChangeData<KChartTemplateItem> { Add = new[] { kchart }, Existing = new KChartTemplateItem[0], Remove = new KChartTemplateItem[0] });
                // These are the links the deletions must clean up: rebar to both new templates,
                // SHFE to the new K-line template and to the futures template, and a Futures/DCE
                // relation with an empty classify to the new K-line template.
                SystemBoardMapService.Instance.UpdateRelation(rebar, quote.Id);
                SystemBoardMapService.Instance.UpdateKChartRelation(Board("F.SHFE"), kchart.Id);
                SystemBoardMapService.Instance.UpdateRelation(Board("F.SHFE"), FuturesTemplate);
                SystemBoardMapService.Instance.UpdateKChartRelation(rebar, kchart.Id);
                KChartRelationService.Instance.UpdateKChartRelation(NativeCategory.Futures, NativeExchange.DCE, string.Empty, null, kchart.Id);
                // rebar's own link takes precedence over SHFE's link to the futures template.
                Assert.Equal(quote.Id, LayoutService.Instance.GetTemplate(rebar).Id);

                ModuleService.DialogHandler = f =>
                {
                    var vm = All<SystemTemplateMgrView>(f).Single().ViewModel;
                    // Removing the quote template and pressing OK saves the deletion.
                    vm.RemoveItem(vm.Items.Single(x => x.Id == quote.Id));
                    return Ok(f);
                };
                new Control().ShowSystemTemplateMgrView(quote.Id).GetAwaiter().GetResult();
                // A board's other link stays when one of its templates is deleted.
                Assert.Equal(kchart.Id, SystemBoardMapService.Instance.GetMapKChartTemplateID(rebar, false));
                ModuleService.DialogHandler = f =>
                {
                    var view = All<KChartTemplateMgrView2>(f).Single();
                    // Before its deletion the new K-line template shows one relation row.
                    Assert.Equal(1, Named<DataGridView>(view, "gvRelations").RowCount);
                    Click(view, "删除");
                    return Ok(f);
                };
                new Control().ShowKChartTemplateMgrView(kchart.Id).GetAwaiter().GetResult();

                // After both deletions the quote template's file is gone and rebar resolves to the
                // futures template. Every link and relation to the K-line template is dropped, on
                // disk too, while SHFE keeps its link to the futures template.
                Assert.False(File.Exists(Path.Combine(TemplatesDir, "System", quote.Id.ToString("D") + ".st")));
                Assert.Equal(FuturesTemplate, LayoutService.Instance.GetTemplate(rebar).Id);
                Assert.DoesNotContain(SystemBoardMapService.Instance.GetAllMapRelations(), x => x.KChartTemplateId == kchart.Id);
                Assert.Contains(SystemBoardMapService.Instance.GetAllMapRelations(), x => x.Board.Equals(Board("F.SHFE")) && x.SystemTemplateId == FuturesTemplate);
                Assert.DoesNotContain(KChartRelationService.Instance.GetAllMapRelations(), x => x.KChartTemplateId == kchart.Id);
                Assert.DoesNotContain(kchart.Id.ToString(), File.ReadAllText(Path.Combine(TemplatesDir, "Mapper", "DefaultKChartRelation.ptm")));
            });
        }

        [Fact]
        public void Choosing_the_linked_quote_template_again_unlinks_the_board()
        {
            Isolated.Run(() =>
            {
                Start();
                var rebar = Board("F.SHFE.rb");
                // The first call links rebar to the stock template.
                SystemBoardMapService.Instance.UpdateRelation(rebar, StockTemplate);
                Assert.Equal(StockTemplate, LayoutService.Instance.GetTemplate(rebar).Id);

                // Repeating the call with the same template removes the link instead of keeping
                // it. rebar then falls back to the futures template, and no map entry for rebar
                // remains.
                SystemBoardMapService.Instance.UpdateRelation(rebar, StockTemplate);

                Assert.Equal(FuturesTemplate, LayoutService.Instance.GetTemplate(rebar).Id);
                Assert.DoesNotContain(SystemBoardMapService.Instance.GetAllMapRelations(), x => x.Board.Equals(rebar));
            });
        }

        [Fact]
        public void Asking_a_template_name_refuses_a_taken_name_and_accepts_a_new_one()
        {
            Isolated.Run(() =>
            {
                Start();
                var messages = CollectMessages();
                var view = new DalnoTia.Modules.Quote.View.SubItems.AskTemplateNameUC();
                // Init with an existing name proposes that name with 1 appended as the default
                // text.
                view.ViewModel.Init("期货报价");
                ModuleService.DialogHandler = f =>
                {
                    var text = All<TextBox>(f).Single();
                    Assert.Equal("期货报价1", text.Text);
                    text.Text = "股票报价";
                    // The taken name is refused and the dialog stays open. A new name then closes
                    // it with OK.
                    Click(f, "确定(&O)");
                    Assert.Equal(DialogResult.None, f.DialogResult);
                    text.Text = "我的模板";
                    Click(f, "确定(&O)");
                    return f.DialogResult;
                };

                // DialogUserControl builds a dialog around the control. DialogHandler receives
                // that form, and the handler's result is returned here.
                var result = ServiceLocator.Current.GetInstance<BriviVik.Common.Interface.IModuleService>()
                    .DialogUserControl(view, new BriviVik.Common.Interface.FormOptions("设定模板名称", view.Size, true, null));

                Assert.Equal(DialogResult.OK, result);
                Assert.Equal("我的模板", view.ViewModel.TemplateName);
                Assert.Equal("模板名称 `股票报价` 已存在，不可重复", messages.Single());
            });
        }
    }
}
