/*
 * Checks the indicator column on the quote board end to end. It adds an MA5 group through the
 * header menu's 指标设置 dialog on the rb block and waits until every row has a result. Each cell's
 * text is compared with the stored result and with an MA5 worked out from the native history bars.
 * A header click is then simulated, and the rows must be ordered by that value.
 */
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Services.Layouts;
using DalnoTia.Modules.Quote.View;
using TBControls.TableControl;
using TBControls.TableControl.Model;
using tbnative;
using Xunit;

namespace Quote.Tests
{
    public class IndexColumnTests
    {
        [Fact]
        public void Indicator_settings_from_the_header_menu_fill_the_boards_MA5_column_and_the_column_sorts_by_it()
        {
            Isolated.Run(() => QuoteBoardTests.Screen(quotes =>
            {
                var uc = quotes.QuotesUC;
                ((ToolStrip)uc.GetType().GetField("tsThirdBlocks", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(uc)).Items.Cast<ToolStripItem>().Single(x => x.Text == "rb").PerformClick();
                Application.DoEvents();
                var board = uc.ViewModel.ThirdQuotesType;
                ModuleService.DialogHandler = f => IndexGroupTests.AddMa5Group(f, "btnOK");
                // A header hit at an empty point makes the control build its header context menu,
                // whose 指标设置 item opens the dialog answered by AddMa5Group.
                QuoteBoardTests.Call(uc, "ShowHeaderPopupMenu", new HitTestInfo { Type = HitTestType.Header }, System.Drawing.Point.Empty);
                var menu = QuoteBoardTests.Field<ContextMenuStrip>(uc, "popupMenu");
                menu.Items.Cast<ToolStripItem>().Single(x => x.Text == "指标设置").PerformClick();
                menu.Close();
                ModuleService.DialogHandler = null;
                var grid = LayoutService.Instance.Get(board);

                var field = grid.TemplateLayout.Columns.Single(c => c.FieldName.StartsWith("IndexData.") && c.FieldName.EndsWith("|MA5")).FieldName;
                var table = (TableControl)uc.GetType().GetField("mainView", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(uc);
                var rows = Enumerable.Range(0, table.RowCount).Select(i => (TickDeepLevelModel)table.GetRow(i)).ToList();
                // Polls at most 100 times with a 100 ms pause, about 10 seconds, until every row
                // has a result under the column's key.
                for (var i = 0; i < 100 && rows.Any(r => uc.IndexCalcService.IndexCalcResultDic.ReadCalcResult(board, r.TickEntity.CodeID.id, field.Substring(10)) == null); i++)
                {
                    Thread.Sleep(100);
                }
                Application.DoEvents();
                var text = (MethodInfo)uc.GetType().GetMethod("GetFormatDisplayText", BindingFlags.Instance | BindingFlags.NonPublic);
                // The expected MA5 is the average close of the last five of 100 history bars,
                // since skipping 95 leaves bars 96 to 100.
                var ma5 = rows.ToDictionary(r => r.TickEntity.Code, r => NativeQuoteSource.GetHistoryBars(r.TickEntity.CodeID.id, 100).Skip(95).Average(b => b.close));
                Assert.NotEmpty(rows);
                Assert.All(rows, r => Assert.Equal(uc.IndexCalcService.IndexCalcResultDic.ReadCalcResult(board, r.TickEntity.CodeID.id, field.Substring(10)).ToString(), text.Invoke(uc, new object[] { field, r })));
                // The displayed text, parsed back, must match the expected average to two decimal
                // places.
                Assert.All(rows, r => Assert.Equal(ma5[r.TickEntity.Code], double.Parse((string)text.Invoke(uc, new object[] { field, r })), 2));

                var gridView = (DataGridView)table.GetType().GetField("grid", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(table);
                // The grid column is found through the field name on its Tag, because its index
                // differs from the layout position.
                var index = gridView.Columns.Cast<DataGridViewColumn>().Single(c => ((TBControls.TableControl.Element.TableColumn)c.Tag).FieldName == field).Index;
                table.GetType().GetMethod("Grid_ColumnHeaderMouseClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(table, new object[] { gridView, new DataGridViewCellMouseEventArgs(index, -1, 0, 0, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0)) });
                Application.DoEvents();
                var sorted = Enumerable.Range(0, table.RowCount).Select(i => ma5[((TickDeepLevelModel)table.GetRow(i)).TickEntity.Code]).ToList();
                // A first header click may sort in either direction, so both orders pass. The
                // message lists the values as they appear in the grid.
                Assert.True(sorted.SequenceEqual(sorted.OrderBy(x => x)) || sorted.SequenceEqual(sorted.OrderByDescending(x => x)), string.Join(",", sorted));
            }));
        }
    }
}
