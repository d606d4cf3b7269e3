/*
 * UI tests for the quote board's manual row order, column layout, font menu, multi-chart window
 * and the return from the chart. Every test runs inside Isolated.Run on a page opened by
 * QuoteBoardTests.Screen. It drives the page through that class's key, focus, header and board
 * helpers and reads hidden state through the reflection helpers. Several tests leave the board for
 * DCE and return to SHFE, which checks that a change outlives a board switch and not just the
 * current view.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.View.Group;
using TBControls.ExtendToolBar;
using TBControls.TableControl;
using TBControls.TableControl.Model;
using Xunit;

namespace Quote.Tests
{
    /// <summary>行情页的手动排序、列布局、字体、多K线与图表返回</summary>
    public class QuoteBoardLayoutTests
    {
        private static T Field<T>(object owner, string name) => QuoteBoardTests.Field<T>(owner, name);

        private static TableControl Table(Quotes quotes) => QuoteBoardTests.Table(quotes);

        private static string[] Codes(Quotes quotes) => QuoteBoardTests.Codes(quotes);

        /// <summary>
        /// Matches the exact menu text with Single, so it throws when no item or more than one item
        /// carries the text.
        /// </summary>
        private static ToolStripMenuItem Item(ToolStripItemCollection items, string text) => items.OfType<ToolStripMenuItem>().Single(x => x.Text == text);

        [Fact]
        public void Alt_up_and_down_move_the_focused_row_and_the_order_is_kept()
        {
            Isolated.Run(() => QuoteBoardTests.Screen(quotes =>
            {
                // Clicking the code header sorts ascending, so the start order is ag2506, au2506,
                // cu2505, rb2505, rb2510.
                QuoteBoardTests.ClickHeader(quotes, "TickEntity.Code");
                QuoteBoardTests.Focus(quotes, "cu2505");
                // The focused cu2505 sits at index 2, and Alt+Up swaps it with au2506 at index 1.
                QuoteBoardTests.Key(quotes, Keys.Alt | Keys.Up);
                Assert.Equal(new[] { "ag2506", "cu2505", "au2506", "rb2505", "rb2510" }, Codes(quotes));
                QuoteBoardTests.Key(quotes, Keys.Alt | Keys.Down);
                // The two Alt+Down presses move cu2505 from index 1 to index 3, past au2506 and
                // rb2505.
                QuoteBoardTests.Key(quotes, Keys.Alt | Keys.Down);
                Assert.Equal(new[] { "ag2506", "au2506", "rb2505", "cu2505", "rb2510" }, Codes(quotes));
                // The focus stays on the moved row rather than on the old row index.
                Assert.Equal("cu2505", ((TickDeepLevelModel)Table(quotes).GetRow(Table(quotes).FocusedRowHandle)).TickEntity.Code);

                QuoteBoardTests.Board(quotes, "DCE");
                QuoteBoardTests.Board(quotes, "SHFE");
                Assert.Equal(new[] { "ag2506", "au2506", "rb2505", "cu2505", "rb2510" }, Codes(quotes));
            }));
        }

        [Fact]
        public void Header_menu_hides_a_column_Alt_A_fits_the_widths_and_restore_brings_the_template_layout_back()
        {
            Isolated.Run(() => QuoteBoardTests.Screen(quotes =>
            {
                var columns = Table(quotes).Columns;
                // Opens the header context menu directly with a header hit test, the same path a
                // right-click on the header takes.
                QuoteBoardTests.Call(quotes.QuotesUC, "ShowHeaderPopupMenu", new HitTestInfo { Type = HitTestType.Header }, System.Drawing.Point.Empty);
                var menu = Field<ContextMenuStrip>(quotes.QuotesUC, "popupMenu");
                // The 名称 entry under 显示列 toggles that column, and here it hides it.
                Item(Item(menu.Items, "显示列").DropDownItems, "名称").PerformClick();
                menu.Close();
                Assert.False(columns["TickEntity.StrSymbolName"].Visible);

                // A width that is too large for its contents gives Alt+A something to shrink, so
                // the following assertion can see the change.
                columns["TickEntity.Code"].ColumnWidth = 300;
                QuoteBoardTests.Key(quotes, Keys.Alt | Keys.A);
                Assert.True(columns["TickEntity.Code"].ColumnWidth < 300);

                QuoteBoardTests.Board(quotes, "DCE");
                QuoteBoardTests.Board(quotes, "SHFE");
                Assert.False(Table(quotes).Columns["TickEntity.StrSymbolName"].Visible);

                // Restoring the default layout needs DoEvents before the assertion, because the
                // column only shows again after the queued UI work has run.
                Field<ButtonBarItem>(quotes.QuotesUC, "barBtnResoreDefLayout").ToolItem.PerformClick();
                Application.DoEvents();
                Assert.True(Table(quotes).Columns["TickEntity.StrSymbolName"].Visible);
            }));
        }

        [Fact]
        public void Font_menu_sets_the_row_font_size()
        {
            Isolated.Run(() => QuoteBoardTests.Screen(quotes =>
            {
                Field<DropDownBarItem>(quotes.QuotesUC, "barBtnFontColor").ToolItem.PerformClick();
                var sizes = Field<ToolStripMenuItem>(quotes.QuotesUC, "barBtnFontSize");
                // Size x0 is expected to give an 18-point row font, and 加粗 adds bold to it.
                Item(sizes.DropDownItems, CommonHelper.GetFontSizeText(TBFontSize.x0)).PerformClick();
                Item(sizes.DropDownItems, "加粗").PerformClick();
                Field<ContextMenuStrip>(quotes.QuotesUC, "dropMenus").Close();
                Assert.Equal(18f, Table(quotes).Appearances.Row.Font.Size);
                Assert.True(Table(quotes).Appearances.Row.Font.Bold);
                Assert.Equal(TBFontSize.x0, quotes.QuotesUC.ViewModel.SelectedsizeType);
                // The chosen size must be written to SysQuoteSettings.xml, and the result is read
                // as a file inside the TBUserSettingsFile folder.
                Assert.Contains("<FQSelectedSizeType>x0</FQSelectedSizeType>", System.IO.File.ReadAllText(System.IO.Path.Combine(SystemConfig.TBUserSettingsFile, "SysQuoteSettings.xml")));
            }));
        }

        [Fact]
        public void Multi_kline_opens_a_window_with_that_many_charts_from_the_focused_row()
        {
            Isolated.Run(() => QuoteBoardTests.Screen(quotes =>
            {
                QuoteBoardTests.Focus(quotes, "rb2505");
                // Rebuilds the row context menu so that its multi-K-line submenu is created for
                // the focused row.
                QuoteBoardTests.Call(quotes.QuotesUC, "ResetContextMenu");
                var menu = Field<ContextMenuStrip>(quotes.QuotesUC, "popupMenu");
                var multi = menu.Items.OfType<ToolStripMenuItem>().Single(x => x.Text == DalnoTia.Modules.Quote.Properties.Resource.MultiKLineString);
                Item(multi.DropDownItems, DalnoTia.Modules.Quote.Properties.Resource.FourKLineString).PerformClick();
                var window = Application.OpenForms.Cast<Form>().Single(x => x.Text == ModuleItemConstant.SuperChart.ModuleTitle);
                var charts = Descendants(window).OfType<BriviVik.Modules.KChart.Views.Chart.SuperChart>().ToArray();
                // The four charts hold the focused row and the three rows after it in table order.
                Assert.Equal(new[] { "rb2505", "rb2510", "cu2505", "au2506" }, charts.Select(x => x.CurCodeID.code));
                window.Close();
            }));
        }

        /// <summary>
        /// Walks the control tree depth-first, yielding each child before its own descendants, so
        /// nested SuperChart controls are found at any depth.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> Descendants(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Descendants(x)));

        [Fact]
        public void Esc_from_the_chart_focuses_the_chart_contract()
        {
            Isolated.Run(() => QuoteBoardTests.Screen(quotes =>
            {
                QuoteBoardTests.Focus(quotes, "cu2505");
                QuoteBoardTests.Key(quotes, Keys.Return);
                var chart = Field<BriviVik.Modules.KChart.Views.Chart.SuperChart>(quotes.QuotesUC, "chartUC");
                // Swaps the chart to au2506 while it is shown, so that Esc has to focus the
                // chart's contract and not the row that opened the chart.
                chart.CurCodeID = ((TickDeepLevelModel)Table(quotes).GetRow(Array.IndexOf(Codes(quotes), "au2506"))).TickEntity.CodeID;
                QuoteBoardTests.Key(quotes, Keys.Escape);
                Application.DoEvents();
                Assert.True(quotes.QuotesUC.IsShowQuote);
                Assert.Equal("au2506", ((TickDeepLevelModel)Table(quotes).GetRow(Table(quotes).FocusedRowHandle)).TickEntity.Code);
            }));
        }
    }
}
