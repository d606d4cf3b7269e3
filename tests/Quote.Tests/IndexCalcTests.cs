/*
 * Tests the indicator columns of a quote board. Most tests run inside Isolated.Run, so each one
 * gets fresh singletons over its own user-data root. Start loads the templates, points the service
 * locator at a MEF container over the calculation and tactic assemblies, and returns the F.SHFE.rb
 * board. AddGroup then writes an indicator group into that board's saved layout, Field finds the
 * column key of one output, and PassEnded hooks the shared data service before a run so the end of
 * the pass can be awaited. The tests drive a pass through IndexCalcService.ManualStart or
 * FuturesQuotesViewModel.ExecuteHandler and read back the results and worker states; two tests
 * only check a view model and a tree view, without a domain.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using BriviVik.Base;
using BriviVik.Common;
using BriviVik.Common.Quote;
using BriviVik.Common.Interface;
using BriviVik.Modules.KChart.Services;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.Services.Layouts;
using DalnoTia.Modules.Quote.View.SubItems;
using DalnoTia.Modules.Quote.ViewModel.Future;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using Microsoft.Practices.ServiceLocation;
using tbnative;
using TBPlus.Services;
using Xunit;

namespace Quote.Tests
{
    public class IndexCalcTests
    {
        /// <summary>As the start does: templates, layouts and the service locator over MEF.</summary>
        private static QuotesType Start()
        {
            // The locator provider is replaced on every call, and each Isolated.Run domain starts
            // with fresh statics, so Start comes first in each body that uses the services.
            TemplateServiceTests.Load();
            var container = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(IndexCalcService).Assembly), new AssemblyCatalog(typeof(TacticManagerService).Assembly)));
            ServiceLocator.SetLocatorProvider(() => new MefServiceLocator(container));
            return TemplateServiceTests.Board("F.SHFE.rb");
        }

        /// <summary>Adds an indicator group (MA5 and the MACD signal, or the given formula) to the board's columns.</summary>
        private static QuotesIndexSettingGroup AddGroup(QuotesType board, string code = "MA", params string[] vars)
        {
            // With no vars, the MA tactic outputs only MA5. Given vars replace that list, so
            // AddGroup(board, "NOSUCH", "X") yields a single NOSUCH tactic with the output X and
            // no MACD.
            var group = new QuotesIndexSettingGroup { Name = "分组1" };
            group.IndexSetting.TacticIndexs.Add(new TacticIndex { TacticCode = code, TacticAuth = "System", Vars = (vars.Length == 0 ? new[] { "MA5" } : vars).Select(x => new FormulaVarItem { Name = x }).ToList() });
            if (vars.Length == 0)
            {
                // Only the default group gets the MACD tactic. Its SIGNAL output is declared as a
                // string plot, which is why the refresh test compares its result as text against 多
                // and 空.
                group.IndexSetting.TacticIndexs.Add(new TacticIndex { TacticCode = "MACD", TacticAuth = "System", Vars = { new FormulaVarItem("SIGNAL", NativePlotType.NativePlotType_String, default) } });
            }
            // The group is added to the layout's index groups, merged into its plots and saved, so
            // later Get calls, and a later start over the same root, see the group and its
            // columns.
            var grid = LayoutService.Instance.Get(board);
            grid.IndexGroups.Add(group);
            LayoutService.Instance.MergerIndexPlot(board, grid, null);
            LayoutService.Instance.Save(board, grid);
            return group;
        }

        /// <summary>
        /// Single requires exactly one indicator column whose key ends with "|" plus the output
        /// name. Substring(10) drops the ten-character "IndexData." prefix, so
        /// "IndexData.&lt;key&gt;|MA5" becomes "&lt;key&gt;|MA5", the form ReadCalcResult is given.
        /// </summary>
        private static string Field(QuotesType board, string var) =>
            LayoutService.Instance.Get(board).TemplateLayout.Columns.Single(c => c.FieldName.StartsWith("IndexData.") && c.FieldName.EndsWith("|" + var)).FieldName.Substring(10);

        /// <summary>Waits for the end of a refresh pass (progress 100 with no text).</summary>
        private static AutoResetEvent PassEnded()
        {
            // The event is auto-reset, so each WaitOne consumes one signal. A pass that ends with
            // a non-empty message, such as the cancellation note checked below, does not set it.
            var ended = new AutoResetEvent(false);
            // The handler stays on the singleton for the rest of the domain's life, and PassEnded
            // must be called before the run starts, or an early end is missed.
            QuoteStrategyDataService.Instance.IndexDataChanged += (s, e) =>
            {
                if (e.ProgressPercentage == 100 && string.IsNullOrEmpty(e.UserState as string))
                {
                    ended.Set();
                }
            };
            return ended;
        }

        /// <summary>
        /// Refreshes a board that carries the default group and expects every code on it to get a
        /// number for MA5 and a 多 or 空 signal.
        /// </summary>
        [Fact]
        public void Refreshing_a_board_fills_its_indicator_columns()
        {
            Isolated.Run(() =>
            {
                var board = Start();
                AddGroup(board);
                var ended = PassEnded();
                var service = new IndexCalcService("ws", QuoteStrategyDataService.Instance);

                service.ManualStart(board);

                // Waits at most ten seconds. On timeout WaitOne returns false and the test fails
                // instead of hanging.
                Assert.True(ended.WaitOne(10000));
                foreach (var code in QuotesTypeHelper.GetCodeIDs(board))
                {
                    Assert.IsType<NumberValue>(service.IndexCalcResultDic.ReadCalcResult(board, code.id, Field(board, "MA5")));
                    Assert.Contains(service.IndexCalcResultDic.ReadCalcResult(board, code.id, Field(board, "SIGNAL")).ToString(), new[] { "多", "空" });
                }
                // Once the pass has ended, the service no longer reports the board as running.
                Assert.False(service.TestRunning(board));
                service.Dispose();
            });
        }

        /// <summary>
        /// Two isolated runs share one root. The first saves a layout and rewrites it in the v1.0
        /// shape; the second starts afresh from that file alone and must still compute MA5.
        /// </summary>
        [Fact]
        public void A_v1_indicator_group_saved_with_a_board_is_migrated_on_the_next_start_and_computes()
        {
            // A fresh temporary folder for this test, handed to both runs as their user-data root.
            var root = Path.Combine(Path.GetTempPath(), "quote-v1-" + Guid.NewGuid().ToString("N"));
            try
            {
                Isolated.Run(() =>
                {
                    var board = Start();
                    AddGroup(board, "MA", "MA5");
                    // Waits until the board's layout file for the futures template exists before
                    // loading it for rewriting.
                    TemplateServiceTests.WaitFor(Path.Combine(CommonWorkDatas.Root, "Quotes", "Layouts", board.GetUniqueId(), TemplateServiceTests.FuturesTemplate.ToString("D") + ".lt"));
                    // The layout as v1.0 wrote it: the outputs by name only.
                    var file = QuotesConfigs.Layouts.GetLayoutFile(board.GetUniqueId());
                    var xml = XDocument.Load(file);
                    // Each TacticIndex loses its Vars element and keeps only the names in
                    // VarNames. For example, one var named MA5 becomes a VarNames element with a
                    // single string child, MA5.
                    foreach (var index in xml.Descendants("TacticIndex").ToList())
                    {
                        var names = index.Element("Vars").Elements().Select(x => x.Element("Name").Value).ToList();
                        index.Element("Vars").ReplaceWith(new XElement("VarNames", names.Select(x => new XElement("string", x))));
                    }
                    // Single expects exactly one IndexConfig in the layout; its version is set
                    // back to v1.0.
                    xml.Descendants("IndexConfig").Single().Element("Version").Value = "v1.0";
                    xml.Save(file);
                }, root);

                Isolated.Run(() =>
                {
                    // There is no AddGroup here, so the group can only come from the migrated
                    // file.
                    var board = Start();
                    var ended = PassEnded();
                    var service = new IndexCalcService("ws", QuoteStrategyDataService.Instance);

                    service.ManualStart(board);

                    Assert.True(ended.WaitOne(10000));
                    var id = QuotesTypeHelper.GetCodeIDs(board)[0].id;
                    Assert.IsType<NumberValue>(service.IndexCalcResultDic.ReadCalcResult(board, id, Field(board, "MA5")));
                    service.Dispose();
                }, root);
            }
            finally
            {
                // Removes the shared root and everything in it, even when an assertion failed.
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Lists every descendant of c depth-first, each child followed by its own descendants; c
        /// itself is not included.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<Control> Controls(Control c) => c.Controls.Cast<Control>().SelectMany(x => new[] { x }.Concat(Controls(x)));

        [Fact]
        public void The_refresh_setting_is_refused_without_a_board_or_with_a_period_out_of_range()
        {
            // Starts disabled, with a 60000 period and one sector. The failed confirms below must
            // leave that state as it was.
            var vm = new IndexRefreshSettingViewModel(false, 60000, new[] { new QuotesType { NativeSecDataID = "F" } });
            Assert.False(vm.ConfirmWith(true, new QuotesType[0], out var error));
            Assert.False(string.IsNullOrEmpty(error));
            // With a board given, the 1000 period alone makes the confirm fail.
            vm.Period = 1000;
            Assert.False(vm.ConfirmWith(true, new[] { new QuotesType { NativeSecDataID = "F" } }, out error));
            Assert.False(vm.Enabled);
            Assert.Single(vm.EnabledSectors);
            // Disabling needs no board and clears the sectors.
            Assert.True(vm.ConfirmWith(false, new QuotesType[0], out error));
            Assert.Empty(vm.EnabledSectors);
        }

        [Fact]
        public void The_refresh_tree_knows_a_board_with_both_ids_by_its_custom_id()
        {
            // The board carries both a custom id and a native sector id.
            var board = new QuotesType { Title = "我的", CustomQuotesID = "c1", NativeSecDataID = "F" };
            var setting = new QuotesIndexSetting { QuotesType = board };
            setting.TacticIndexs.Add(new TacticIndex { TacticCode = "MA", Vars = { new FormulaVarItem { Name = "MA5" } } });
            var view = new IndexRefreshQuotesTypesView(new[] { setting });
            // Both private methods are reached through QuoteBoardTests.Call. The leaf title is the
            // board title followed, in brackets, by the tactic code and the output joined by a
            // dot.
            Assert.False((bool)QuoteBoardTests.Call(view, "NeedSkip", board));
            Assert.Equal("我的(MA.MA5)", QuoteBoardTests.Call(view, "GetLeafNodeTitle", board));
        }

        [Fact]
        public void A_worker_is_queued_once_and_ends_complete_counting_its_runs()
        {
            Isolated.Run(() =>
            {
                var board = Start();
                var group = AddGroup(board);
                // A new, empty collection; the identity is derived from the board and the group.
                var workers = new WorkerCollection();
                var identity = IndexWorkerIdentityExtensions.Convert(board, group);
                // The second Enqueue of the same identity adds nothing, so only one worker comes
                // out.
                workers.Enqueue(identity, group);
                workers.Enqueue(identity, group);

                Assert.True(workers.TryDequeue(out var worker));
                Assert.False(workers.TryDequeue(out _));
                Assert.Equal(EWorkerStatus.Waiting, worker.Status);
                // A pending worker that was cancelled and is asked for again runs.
                workers.Enqueue(identity, group);
                // Remove reports true for the pending worker, and enqueuing it again yields a
                // worker that is not cancelled.
                Assert.True(workers.Remove(identity));
                workers.Enqueue(identity, group);
                Assert.True(workers.TryDequeue(out worker));
                Assert.False(worker.IsCancel);

                FuturesQuotesViewModel.ExecuteHandler("ws", board, CancellationToken.None);
                // A dequeued worker can still be read back by its identity.
                Assert.True(workers.ReadIndexWorker(identity, out _));
                // The run is read from the collection kept for workspace ws: it finished after
                // exactly one run and nothing is left running.
                Assert.True(IndexCalcService.WorkersOf("ws").ReadIndexWorker(identity, out var run));
                Assert.Equal(EWorkerStatus.Complete, run.Status);
                Assert.Equal(1u, run.RunTimes);
                Assert.False(IndexCalcService.WorkersOf("ws").CheckRunning(out _));
            });
        }

        [Fact]
        public void A_group_whose_formula_is_unknown_computes_nothing()
        {
            Isolated.Run(() =>
            {
                var board = Start();
                // Unknown formula NOSUCH with the output X. X still gets a column, since Field
                // finds exactly one for it.
                var group = AddGroup(board, "NOSUCH", "X");

                FuturesQuotesViewModel.ExecuteHandler("ws", board, CancellationToken.None);

                Assert.True(IndexCalcService.WorkersOf("ws").ReadIndexWorker(IndexWorkerIdentityExtensions.Convert(board, group), out var run));
                // The worker completes without a single run, and a new service over ws finds no
                // value for X.
                Assert.Equal(EWorkerStatus.Complete, run.Status);
                Assert.Equal(0u, run.RunTimes);
                Assert.Null(new IndexCalcService("ws", QuoteStrategyDataService.Instance).IndexCalcResultDic.ReadCalcResult(board, QuotesTypeHelper.GetCodeIDs(board)[0].id, Field(board, "X")));
            });
        }

        [Fact]
        public void A_stopped_run_reports_cancelled_and_leaves_no_values()
        {
            Isolated.Run(() =>
            {
                var board = Start();
                var group = AddGroup(board);
                // Keeps the first non-null message of a progress-100 event; once set, later events
                // leave it unchanged.
                string note = null;
                QuoteStrategyDataService.Instance.IndexDataChanged += (s, e) => note = note ?? (e.ProgressPercentage == 100 ? (string)e.UserState : null);
                var stopped = new CancellationTokenSource();
                stopped.Cancel();

                // The token is cancelled before the call, so the queued run is skipped, no pass
                // reports an end and the worker stays Waiting.
                FuturesQuotesViewModel.ExecuteHandler("ws", board, stopped.Token);
                Assert.Null(note);

                // Cancelled while queued: the run is skipped; cancelled while running: it stops and says so.
                var workers = IndexCalcService.WorkersOf("ws");
                Assert.True(workers.ReadIndexWorker(IndexWorkerIdentityExtensions.Convert(board, group), out var run));
                Assert.Equal(EWorkerStatus.Waiting, run.Status);
                using (var running = new CancellationTokenSource())
                {
                    // Cancels at the first progress report, so the run is stopped while it is
                    // running.
                    QuoteStrategyDataService.Instance.IndexDataChanged += (s, e) => running.Cancel();
                    FuturesQuotesViewModel.ExecuteHandler("ws", board, running.Token);
                }
                Assert.Contains("取消", note);
                // A stopped run still ends as Complete, and its end message carries 取消.
                Assert.Equal(EWorkerStatus.Complete, run.Status);
                var dic = new IndexCalcService("ws", QuoteStrategyDataService.Instance).IndexCalcResultDic;
                // The board's last code is read: with the run stopped at its first report, it has
                // no MA5 value.
                Assert.Null(dic.ReadCalcResult(board, QuotesTypeHelper.GetCodeIDs(board).Last().id, Field(board, "MA5")));
            });
        }
    }
}
