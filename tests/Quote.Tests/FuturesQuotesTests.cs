/*
 * Drives the futures board control end to end. Each test hosts a FuturesQuotes page for the SHFE
 * board in a shown form, then presses its tabs, toolbar buttons and menus. It then checks the grid
 * columns, rows, written files and computed indicator values. Private members are reached by
 * reflection through Call and Field. Dialogs are answered through ModuleService.DialogHandler or
 * DevWfHelper.SaveFileHandler, which a test sets just before the action and clears in a finally.
 * That way no later dialog in the same run is answered by a stale handler.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Common;
using BriviVik.Modules.Common.DevExpressEx;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.View.Future;
using DalnoTia.Modules.Quote.View.Setting;
using DalnoTia.Modules.Quote.View.SubItems;
using DevExpress.Data;
using DevExpress.XtraBars;
using Microsoft.Practices.ServiceLocation;
using tbnative;
using TBPlus.Services;
using Xunit;

namespace Quote.Tests
{
    public class FuturesQuotesTests
    {
        /// <summary>
        /// Takes the first instance method, public or not, whose name and parameter count match, so
        /// overloads with equal counts are told apart only by their order. First throws if nothing
        /// matches. Event handlers are called with two nulls for sender and arguments.
        /// </summary>
        private static object Call(object owner, string name, params object[] args) =>
            owner.GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(owner, args);

        /// <summary>
        /// Always looks the field up on FuturesQuotes, whatever the owner's runtime type. A missing
        /// name makes GetField return null, which ends in a NullReferenceException.
        /// </summary>
        private static T Field<T>(object owner, string name) => (T)typeof(FuturesQuotes).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>期货市场 SHFE 板块的页，像宿主那样放进窗口</summary>
        private static FuturesQuotes Open(out Form form)
        {
            // The MEF container over ModuleService's assembly must be in place before the
            // templates load and before the page is built, since both go through the service
            // locator set here.
            var container = new System.ComponentModel.Composition.Hosting.CompositionContainer(new System.ComponentModel.Composition.Hosting.AssemblyCatalog(typeof(ModuleService).Assembly));
            ServiceLocator.SetLocatorProvider(() => new MefServiceLocator(container));
            TemplateServiceTests.Load();
            // Single makes the test fail unless exactly one first-level type is titled 期货 and it
            // has exactly one child titled SHFE.
            var board = QuotesTypeHelper.GetAllFirstStepQuoteTypes().Single(x => x.Title == "期货").GetChildQuotesTypes().Single(x => x.Title == "SHFE");
            var quotes = new FuturesQuotes(board) { Dock = DockStyle.Fill };
            form = new Form { Width = 1300, Height = 700 };
            form.Controls.Add(quotes);
            // The form is shown and the message queue pumped once so the control's load-time
            // handlers run before any test touches it. The caller owns the returned form and
            // disposes it.
            form.Show();
            Application.DoEvents();
            return quotes;
        }

        /// <summary>指标添加（工具条按钮的处理）：对话框中填入指标并确定</summary>
        private static void AddIndexes(FuturesQuotes quotes, params string[] indexes)
        {
            // Answers the modal indicator dialog. It finds the QuoteFormulaIndex control on it,
            // writes one indicator per line into its text box and presses OK. The form's resulting
            // DialogResult is passed back as the dialog's answer.
            ModuleService.DialogHandler = f =>
            {
                var dialog = f.Controls.OfType<QuoteFormulaIndex>().Single();
                ((TextBox)dialog.Controls.Find("textIndexs", true)[0]).Lines = indexes;
                ((Button)dialog.Controls.Find("btnOK", true)[0]).PerformClick();
                return f.DialogResult;
            };
            try
            {
                // Runs the toolbar click handler directly, with null sender and event arguments,
                // instead of clicking the bar item.
                Call(quotes, "BarButtonItemAddIndex_ItemClick", null, null);
            }
            finally
            {
                // Cleared in finally so a failure inside the handler cannot leave it answering
                // later dialogs.
                ModuleService.DialogHandler = null;
            }
        }

        /// <summary>等到指标值不再是 old（step 时行情一边走动）</summary>
        private static double Computed(long id, string index, double old, bool step = false)
        {
            // Polls at most 150 times with a 100 ms pause, so about 15 seconds in all. Exact
            // double equality with old means "not recomputed yet".
            for (var i = 0; i < 150 && QuoteStrategyDataService.Instance.GetQuoteIndexStrategyData(id, index) == old; i++)
            {
                if (step)
                {
                    // Only when step is set are the native quotes moved on each poll, so a
                    // periodic refresh has new bars to work from.
                    NativeQuoteSource.Step();
                }
                Thread.Sleep(100);
            }
            // Returns the value even when the wait ran out unchanged, so the caller's NotEqual
            // assertion is what reports a timeout.
            return QuoteStrategyDataService.Instance.GetQuoteIndexStrategyData(id, index);
        }

        /// <summary>
        /// Field names of the visible columns in their display order, so both moved and hidden
        /// columns change the result.
        /// </summary>
        private static string[] VisibleFields(FuturesQuotes quotes) => Field<GridViewEx>(quotes, "mainView").VisibleColumns.Select(c => c.FieldName).ToArray();

        [Fact]
        public void Board_opens_with_its_varieties_as_tabs_and_a_tab_shows_only_its_rows()
        {
            Isolated.Run(() =>
            {
                var quotes = Open(out var form);
                using (form)
                {
                    // The first tab shows the whole board, and the remaining ones carry the
                    // variety codes in the order the board lists them.
                    var tabs = Field<ToolStrip>(quotes, "tsTypeItem").Items.Cast<ToolStripItem>().Select(x => x.Text).ToArray();
                    Assert.Equal(new[] { "全部", "rb", "cu", "au", "ag" }, tabs);
                    // On the 全部 tab all five contracts are rows; two of them are the rb contracts
                    // checked below.
                    Assert.Equal(5, quotes.ViewModel.TickDeepLevelList.Count);

                    // Items[1] is the rb tab; clicking it narrows the list to that variety and
                    // makes it the selected category.
                    Field<ToolStrip>(quotes, "tsTypeItem").Items[1].PerformClick();
                    Assert.Equal(new[] { "rb2505", "rb2510" }, quotes.ViewModel.TickDeepLevelList.Select(x => x.TickEntity.Code));
                    Assert.Equal("rb", quotes.ViewModel.SelectedTypeCategory.Text);
                }
            });
        }

        [Fact]
        public void Classification_settings_opened_from_the_board_close_on_OK_and_on_Cancel()
        {
            Isolated.Run(() =>
            {
                var quotes = Open(out var form);
                using (form)
                {
                    // The same dialog is opened twice, once closed with OK and once with Cancel,
                    // and each must leave no form of that title open.
                    foreach (var text in new[] { "确定", "取消" })
                    {
                        Call(quotes, "ShowCustomFieldSettings");
                        // The settings dialog is found among the open forms after Call has
                        // returned, so it is shown without blocking the call.
                        var dialog = Application.OpenForms.Cast<Form>().Single(f => f.Text == "分类设置");
                        // Controls walks nested containers recursively, so buttons inside panels
                        // are found too.
                        IndexCalcTests.Controls(dialog).OfType<Button>().Single(b => b.Text == text).PerformClick();
                        Application.DoEvents();
                        Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f.Text == "分类设置");
                    }
                }
            });
        }

        [Fact]
        public void Header_template_made_in_the_settings_is_offered_in_the_menu_and_applying_it_rebuilds_the_columns()
        {
            Isolated.Run(() =>
            {
                var quotes = Open(out var form);
                using (form)
                {
                    // Inside the settings dialog a template named 简洁 is created, only the first
                    // three entries of the column list are checked, and the template is saved
                    // before the dialog answers OK.
                    ModuleService.DialogHandler = f =>
                    {
                        var settings = f.Controls.OfType<HeaderTemplateSettings>().Single();
                        ((TextBox)settings.Controls.Find("textName", true)[0]).Text = "简洁";
                        ((Button)settings.Controls.Find("btnNew", true)[0]).PerformClick();
                        var columns = (CheckedListBox)settings.Controls.Find("listColumns", true)[0];
                        for (var i = 0; i < columns.Items.Count; i++)
                        {
                            columns.SetItemChecked(i, i < 3);
                        }
                        ((Button)settings.Controls.Find("btnSave", true)[0]).PerformClick();
                        return DialogResult.OK;
                    };
                    try
                    {
                        Call(quotes, "ShowHeaderTemplateSettings");
                    }
                    finally
                    {
                        ModuleService.DialogHandler = null;
                    }

                    // A fresh popup with its own BarManager collects the items the page adds, so
                    // the assertions see only those items.
                    var popup = new PopupMenu { Manager = new BarManager() };
                    Call(quotes, "LoadHeaderTemplateMenus", popup);
                    // Single also checks that the apply-template submenu is the popup's only
                    // entry, and the next Single that 简洁 is its only template.
                    var apply = (BarSubItem)popup.ItemLinks.Single().Item;
                    Assert.Equal("应用模板", apply.Caption);
                    var item = apply.ItemLinks.Single().Item;
                    Assert.Equal("简洁", item.Caption);
                    item.PerformClick();

                    // The three checked entries map to these fields, so applying the template
                    // leaves exactly these columns, in this order.
                    Assert.Equal(new[] { "SortIndex", "TickEntity.Code", "TickEntity.StrSymbolName" }, VisibleFields(quotes));
                    Assert.Equal("简洁", quotes.CurrHeaderTemplate.TemplateName);
                }
            });
        }

        [Fact]
        public void Header_template_settings_drop_the_temporary_guid_named_files_but_keep_named_templates()
        {
            Isolated.Run(() =>
            {
                var quotes = Open(out var form);
                using (form)
                {
                    var dir = SystemConfig.GetHeaderTemplateTypePath(EHeaderTemplateType.Quote);
                    Directory.CreateDirectory(dir);
                    // One file named by a fresh GUID and one with a plain name are written side by
                    // side.
                    File.WriteAllText(Path.Combine(dir, System.Guid.NewGuid() + ".xml"), "<x/>");
                    File.WriteAllText(Path.Combine(dir, "保留.xml"), "<x/>");

                    Call(quotes, "DelDyFiles");

                    // Equality with a one-element array also requires that no other file is left
                    // in the directory after the call.
                    Assert.Equal(new[] { "保留.xml" }, Directory.GetFiles(dir).Select(Path.GetFileName));
                }
            });
        }

        [Fact]
        public void Saved_default_layout_comes_back_after_the_columns_were_changed()
        {
            Isolated.Run(() =>
            {
                var quotes = Open(out var form);
                using (form)
                {
                    var view = Field<GridViewEx>(quotes, "mainView");
                    // Moving the Last column to position 1 gives a layout that differs from the
                    // opening one. That layout is then saved as the default.
                    view.Columns["TickEntity.Last"].VisibleIndex = 1;
                    var saved = VisibleFields(quotes);
                    Field<BarButtonItem>(quotes, "barBtnSaveDefLayout").PerformClick();
                    Assert.True(File.Exists(SystemConfig.DefQuoteSettingFile));

                    // A second move to position 8 changes the columns again, so the restore below
                    // has something to undo.
                    view.Columns["TickEntity.Last"].VisibleIndex = 8;
                    Assert.NotEqual(saved, VisibleFields(quotes));

                    Field<BarButtonItem>(quotes, "barBtnResoreDefLayout").PerformClick();
                    Assert.Equal(saved, VisibleFields(quotes));
                }
            });
        }

        [Fact]
        public void Restoring_the_default_layout_without_a_saved_one_leaves_the_columns()
        {
            Isolated.Run(() =>
            {
                var quotes = Open(out var form);
                using (form)
                {
                    var before = VisibleFields(quotes);
                    // Nothing in this run has saved a default layout, so restoring must keep the
                    // columns exactly as they opened.
                    Field<BarButtonItem>(quotes, "barBtnResoreDefLayout").PerformClick();
                    Assert.Equal(before, VisibleFields(quotes));
                }
            });
        }

        [Fact]
        public void Csv_export_writes_the_visible_columns_in_view_order_with_the_cell_text()
        {
            Isolated.Run(() =>
            {
                var quotes = Open(out var form);
                using (form)
                {
                    var view = Field<GridViewEx>(quotes, "mainView");
                    // Sorting by code descending fixes the first row. From rb2510, rb2505 and the
                    // cu, au and ag contracts, descending string order puts rb2510 first.
                    view.SortInfo.Clear();
                    view.SortInfo.Add(view.Columns["TickEntity.Code"], ColumnSortOrder.Descending);
                    string suggested = null;
                    var file = Path.Combine(BriviVik.Base.CommonWorkDatas.Root, "out.csv");
                    // Stands in for the save-file dialog: it records the suggested file name and
                    // returns a path under the work-data root.
                    DevWfHelper.SaveFileHandler = name =>
                    {
                        suggested = name;
                        return file;
                    };
                    try
                    {
                        Field<BarButtonItem>(quotes, "barBtnExportCSVFile").PerformClick();
                    }
                    finally
                    {
                        DevWfHelper.SaveFileHandler = null;
                    }

                    // The suggested name starts with the market and board titles joined by
                    // underscores.
                    Assert.StartsWith("期货_SHFE_", suggested);
                    var lines = File.ReadAllLines(file);
                    Assert.Equal(string.Join(",", view.VisibleColumns.Select(c => c.Caption)), lines[0]);
                    // One header line plus one line per row: 1 + 5 = 6.
                    Assert.Equal(6, lines.Length);
                    var first = view.GetRow(0) as BriviVik.Modules.Entities.TickDeepLevelModel;
                    Assert.Equal("rb2510", first.TickEntity.Code);
                    // The first data line follows the view's sort and column order: sort index,
                    // then code, then contract name.
                    Assert.StartsWith($"{first.SortIndex},rb2510,螺纹钢2510,", lines[1]);
                }
            });
        }

        [Fact]
        public void Indicator_added_in_the_dialog_becomes_a_column_of_the_board()
        {
            Isolated.Run(() =>
            {
                var quotes = Open(out var form);
                using (form)
                {
                    // Both indicators are entered through the dialog in one pass, one per line.
                    AddIndexes(quotes, "MA.MA5", "MA.MA10");

                    var fields = VisibleFields(quotes);
                    Assert.Contains("IndexData.MA.MA5", fields);
                    Assert.Contains("IndexData.MA.MA10", fields);
                    // The new column is kept in the current header template as well as in the
                    // grid.
                    Assert.Contains(quotes.CurrHeaderTemplate.HeaderItems, x => x.FieldName == "IndexData.MA.MA5");

                    var row = quotes.ViewModel.TickDeepLevelList.First();
                    // Zero stands for "not computed yet", so the wait ends once the first value
                    // arrives.
                    var value = Computed(row.TickEntity.CodeID.id, "MA.MA5", 0);
                    Assert.NotEqual(0, value);
                    // The cell text is the computed value with two decimals, for example 3521.4
                    // shows as "3521.40".
                    Assert.Equal(value.ToString("F2"), Call(quotes, "GetFormatDisplayText", "IndexData.MA.MA5", row));
                }
            });
        }

        [Fact]
        public void Timed_refresh_set_from_the_board_menu_recomputes_the_indicators_added_on_its_all_tab_every_period()
        {
            Isolated.Run(() =>
            {
                var quotes = Open(out var form);
                using (form)
                {
                    // 指标添加 on the 全部 tab; the timed refresh offers that tab as its board.
                    AddIndexes(quotes, "MA.MA5");
                    var id = quotes.ViewModel.TickDeepLevelList.First().TickEntity.CodeID.id;
                    var first = Computed(id, "MA.MA5", 0);
                    Assert.NotEqual(0, first);
                    // The refresh dialog is answered by ticking its only check box, setting its
                    // only numeric box to 5 and checking every board in the board list.
                    ModuleService.DialogHandler = f =>
                    {
                        IndexCalcTests.Controls(f).OfType<CheckBox>().Single().Checked = true;
                        IndexCalcTests.Controls(f).OfType<NumericUpDown>().Single().Value = 5;
                        IndexCalcTests.Controls(f).OfType<IndexRefreshQuotesTypesView>().Single().CheckAllQuotesType();
                        return DialogResult.OK;
                    };
                    try
                    {
                        Call(quotes, "RefreshIndexPeriod_ItemClick", null, null);
                    }
                    finally
                    {
                        ModuleService.DialogHandler = null;
                    }

                    // Each period recomputes it from the moving quotes.
                    var second = Computed(id, "MA.MA5", first, true);
                    Assert.NotEqual(first, second);
                    // A third value that differs again shows the refresh repeats each period
                    // rather than running once.
                    Assert.NotEqual(second, Computed(id, "MA.MA5", second, true));
                }
            });
        }
    }
}
