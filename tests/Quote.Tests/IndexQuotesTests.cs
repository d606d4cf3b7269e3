/*
 * Tests the index quote page of the main form: index boards on the left and the members of the
 * picked index on the right. Open wires MEF over the quote view and app assemblies, loads the
 * templates, registers a factory for the page, and builds and shows a new main form. It returns
 * the form's one IndexQuotesGroup page; with behindQuotePage it first opens the quote page. The
 * other helpers reach private controls by reflection: Codes lists a table's row codes, Left gives
 * the table of the selected tab and Pick focuses a code's row.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Entities;
using DalnoTia.Modules.Quote.View;
using DalnoTia.Modules.Quote.View.Group;
using DalnoTia.Modules.Quote.View.Index;
using Microsoft.Practices.ServiceLocation;
using TBControls.TableControl;
using tbnative;
using Xunit;

namespace Quote.Tests
{
    /// <summary>指数行情页（主窗口的一页）：左侧指数板块，右侧所选指数的成分</summary>
    public class IndexQuotesTests
    {
        /// <summary>
        /// Reads a private instance field declared on the owner's runtime type. A missing name
        /// gives null from GetField, and so a NullReferenceException.
        /// </summary>
        private static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        private static IndexQuotesGroup Open(bool behindQuotePage = false)
        {
            var container = new System.ComponentModel.Composition.Hosting.CompositionContainer(new System.ComponentModel.Composition.Hosting.AggregateCatalog(
                new System.ComponentModel.Composition.Hosting.AssemblyCatalog(typeof(Quotes).Assembly), new System.ComponentModel.Composition.Hosting.AssemblyCatalog(typeof(AppHelper).Assembly)));
            ServiceLocator.SetLocatorProvider(() => new MefServiceLocator(container));
            TemplateServiceTests.Load();
            // The factory lets OpenPage create the page from its module name.
            CMainForm.ModuleFactories[ModuleItemConstant.IndexQuotesGroup.ModuleName] = () => new IndexQuotesGroup();
            AppHelper.CMainForm = new CMainForm();
            if (behindQuotePage)
            {
                // 与启动相同：指数页在行情页之后打开，主窗口显示时停在行情页，再点到指数页
                CMainForm.ModuleFactories[ModuleItemConstant.FormQuotePage.ModuleName] = () => new Quotes();
                AppHelper.CMainForm.OpenPage(ModuleItemConstant.FormQuotePage);
            }
            AppHelper.CMainForm.OpenPage(ModuleItemConstant.IndexQuotesGroup);
            if (behindQuotePage)
            {
                AppHelper.CMainForm.OpenPage(ModuleItemConstant.FormQuotePage);
                AppHelper.CMainForm.Show();
                // Lets the shown form handle its pending messages before the second switch to the
                // index page.
                Application.DoEvents();
                AppHelper.CMainForm.OpenPage(ModuleItemConstant.IndexQuotesGroup);
            }
            AppHelper.CMainForm.Show();
            Application.DoEvents();
            // Single: opening the index page again must reuse the one page, not add another.
            return AppHelper.CMainForm.PageControls.OfType<IndexQuotesGroup>().Single();
        }

        private static string[] Codes(QuotesUC quotesUC)
        {
            var table = Field<TableControl>(quotesUC, "mainView");
            // Rows are read in display order through the private table and cast to
            // TickDeepLevelModel.
            return Enumerable.Range(0, table.RowCount).Select(i => ((TickDeepLevelModel)table.GetRow(i)).TickEntity.Code).ToArray();
        }

        private static QuotesUC Left(IndexQuotesGroup group) => Field<IndexQuotesUC>(group, "indexQuotesUC").GetQuoteUC(Field<IndexQuotesUC>(group, "indexQuotesUC").TabControl.SelectedTab);

        private static void Pick(QuotesUC quotesUC, string code)
        {
            // IndexOf gives -1 for a code that is not in the table. DoEvents lets the focus change
            // reach the member panel before it is read.
            Field<TableControl>(quotesUC, "mainView").FocusedRowHandle = Array.IndexOf(Codes(quotesUC), code);
            Application.DoEvents();
        }

        [Fact]
        public void Picking_an_index_shows_its_members_with_prices_from_the_quote_source()
        {
            Isolated.Run(() =>
            {
                var group = Open(true);
                try
                {
                    var tabs = Field<IndexQuotesUC>(group, "indexQuotesUC").TabControl.TabPages.Cast<TabPage>().Select(x => x.Text);
                    Assert.Equal(new[] { "宽基指数", "自定义指数", "自选" }, tabs);
                    // The first tab's table lists 000300 and 000905.
                    Assert.Equal(new[] { "000300", "000905" }, Codes(Left(group)));

                    var members = Field<QuotesUC>(group, "codeQuotesUC");
                    // Before any pick, the members are the same three that picking 000300 shows
                    // below.
                    Assert.Equal(new[] { "000001", "600000", "601318" }, Codes(members).OrderBy(x => x));
                    Pick(Left(group), "000905");
                    Assert.Equal(new[] { "000001", "600000" }, Codes(members).OrderBy(x => x));
                    Pick(Left(group), "000300");
                    Assert.Equal(new[] { "000001", "600000", "601318" }, Codes(members).OrderBy(x => x));
                    Assert.Equal("000300.SSE", members.ViewModel.QuotesType.IndexCode);
                    // The first member row has a positive last price from NativeQuoteSource.
                    Assert.True(((TickDeepLevelModel)Field<TableControl>(members, "mainView").GetRow(0)).TickEntity.Last > 0);
                }
                finally
                {
                    // Disposing the main form in finally closes it even when an assertion failed.
                    AppHelper.CMainForm.Dispose();
                }
            });
        }

        [Fact]
        public void Only_the_selected_tab_is_subscribed_and_the_member_panel_width_is_kept_for_the_next_start()
        {
            Isolated.Run(() =>
            {
                var group = Open();
                // The quote source ids of the indices in the first tab.
                var indexIds = Codes(Left(group)).Select(x => NativeQuoteSource.FindProperty(x).codeId.id).ToList();
                // Subset(superset, actual): every index id must be among the subscribed ids.
                Assert.Subset(NativeQuoteSource.SubscribedIds.ToHashSet(), indexIds.ToHashSet());
                var tabControl = Field<IndexQuotesUC>(group, "indexQuotesUC").TabControl;
                tabControl.SelectedIndex = 1;
                Application.DoEvents();
                // After the switch to the second tab, none of the first tab's ids is still
                // subscribed.
                Assert.Empty(NativeQuoteSource.SubscribedIds.Intersect(indexIds));

                Field<Panel>(group, "panelRight").Width = group.Width / 4;
                // Closing the form keeps the width, and the second Open in the same domain reads
                // it back.
                AppHelper.CMainForm.Close();

                group = Open();
                try
                {
                    // A range rather than equality, which allows for rounding to whole pixels.
                    Assert.InRange(Field<Panel>(group, "panelRight").Width / (double)group.Width, 0.24, 0.26);
                    // The saved selection reaches the index control, and a new width stays a change on each read.
                    Assert.Equal("全部", Field<IndexQuotesUC>(group, "indexQuotesUC").QuotesSetting.SelectedQuotesType.Title);
                    Field<Panel>(group, "panelRight").Width = group.Width / 3;
                    // Read twice: reading the flag does not reset it.
                    Assert.True(group.WorkspaceIsChanged);
                    Assert.True(group.WorkspaceIsChanged);
                }
                finally
                {
                    AppHelper.CMainForm.Dispose();
                }
            });
        }
    }
}
