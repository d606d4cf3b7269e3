using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BriviVik.Common;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services.Futures;
using DalnoTia.Modules.Quote.Common;
using DalnoTia.Modules.Quote.Interface;
using DalnoTia.Modules.Quote.ViewModel;
using DalnoTia.Modules.Quote.ViewModel.SubItems;
using TBPlus.Modules.Entities.StrategyCreator;
using tbnative;
using Xunit;

namespace Quote.Tests
{
    public class QuoteBoardTests
    {
        /// <summary>Records what the view model hands to the screen.</summary>
        internal class BoardView : IFuturesQuotesView
        {
            public QuotesViewModel ViewModel;
            public List<TickDeepLevelModel> Bound = new List<TickDeepLevelModel>();

            public void BingDataSource(IList<TickDeepLevelModel> dataSource, NativeCodeID locateCodeID, int topIndex)
            {
                Bound = dataSource.ToList();
                ViewModel.TickDeepLevelList.Clear();
                ViewModel.TickDeepLevelList.AddRange(dataSource);
            }

            public List<TickDeepLevelModel> GetSelectedRows(bool isFocusRow = false) => Bound.Take(1).ToList();
            public bool IsDisposed => false;
            public void ShowContractTree() { }
            public void ShowPositionCalculator(NativeCodeID codeId) { }
            public void ShowPosition(List<NativeCodeID> codeIdList) { }
            public void ShowNormalPlaceOrder() { }
            public void ShowAdjustPositionPlaceOrder() { }
            public void ShowModePlaceOrder(CPatternItem item) { }
            public void ShowCoverPosition() { }
            public void ShowKLineChart() { }
            public void ShowTimeSharingChart() { }
            public void ShowCustomQuotes() { }
            public bool? ShowConfirmDialog(string msg, List<NativeCodeID> codeIdList = null) => true;
            public void ShowBatchOrder(List<NativeCodeID> codeIdList) { }
            public void SelectAndScrollToRow(int focusRowHandle, int topRowIndex) { }
            public void LocateToCode(NativeCodeID codeID, int topRowIndex) { }
            public void SaveSort() { }
            public void RestoreDefaultSort() { }
            public void UpdateDataIndex(bool isUpdateSortIndex = true) { }
            public void RefeshCustomFieldName(string msg) { }
            public virtual void OnColorStyleSetting(int msg) { }
            public void RefreshSort() { }
            public void LoadThirdQuotesTypeUI(IEnumerable<TypeItemEntity> list) { }
        }

        private static QuotesType Board(string market, string exchange)
        {
            var level1 = QuotesTypeHelper.GetAllFirstStepQuoteTypes().Single(x => x.Title == market);
            return level1.GetChildQuotesTypes().Single(x => x.Title == exchange);
        }

        private static BoardView Open(string market, string exchange)
        {
            var view = new BoardView();
            view.ViewModel = new QuotesViewModel(view);
            view.ViewModel.SetQuotesType(Board(market, exchange));
            return view;
        }

        [Fact]
        public void Second_level_board_lists_all_then_varieties_and_loads_the_chosen_rows()
        {
            using (var root = new TestRoot())
            {
                var view = Open("期货", "SHFE");
                var vm = view.ViewModel;

                Assert.Equal(new[] { "全部", "rb", "cu", "au", "ag" }, vm.CategoryItemList.Select(x => x.Text));
                Assert.Equal("全部", vm.ThirdQuotesType.Title);
                Assert.Equal(new[] { "rb2505", "rb2510", "cu2505", "au2506", "ag2506" }, view.Bound.Select(x => x.TickEntity.Code));

                vm.SelectedTypeItemCmdExecute(vm.CategoryItemList.Single(x => x.Text == "rb"));
                Assert.Equal("SHFE_rb", vm.ThirdQuotesType.TitleWithParent);
                Assert.Equal(new[] { "rb2505", "rb2510" }, view.Bound.Select(x => x.TickEntity.Code));
                Assert.True(vm.IsRealtimeQuote);
            }
        }

        [Fact]
        public void Saved_default_sort_numbers_rows_when_the_board_is_opened_again()
        {
            using (var root = new TestRoot())
            {
                var view = Open("期货", "SHFE");
                var reversed = view.ViewModel.TickDeepLevelList.AsEnumerable().Reverse().ToList();
                view.ViewModel.UpdateSortIndex(reversed, true);
                view.ViewModel.SaveSortedCodeList();

                var again = Open("期货", "SHFE");
                Assert.Equal(new[] { 5, 4, 3, 2, 1 }, again.Bound.Select(x => x.SortIndex));

                var other = Open("期货", "DCE");
                Assert.Equal(Enumerable.Range(1, other.Bound.Count), other.Bound.Select(x => x.SortIndex));
            }
        }

        [Fact]
        public void Cell_text_follows_the_field()
        {
            using (var root = new TestRoot())
            {
                var rows = Open("期货", "SHFE").Bound;
                var au = rows.Single(x => x.TickEntity.Code == "au2506");
                var board = new QuotesType { Title = "SHFE" };
                var results = new QuotesTypeIndexCalcResultDictionary();
                string Text(string field, TickDeepLevelModel row) => QuotesCellText.GetFormatDisplayText(field, row, board, results);

                Assert.Equal("au2506", Text("TickEntity.Code", au));
                Assert.Equal("612.50", Text("TickEntity.Last", au));
                Assert.Equal(au.SortIndex.ToString(), Text("SortIndex", au));
                Assert.Equal("上期所", Text("TickEntity.Exch", au));
                Assert.Equal("-", Text("IndexData.MA", au));
                Assert.Equal(string.Empty, Text("NoSuchField", au));
                Assert.Equal(0.0.ToString("P"), Text("TickEntity.FluctuationCSpread", au));

                CodeMarkHelper.SetCodeMarkContent(au.TickEntity.CodeID.id, 3, "*");
                Assert.Equal("沪金2506*", Text("TickEntity.StrSymbolName", au));
                Assert.Equal("*", Text("Mark3", au));
                Assert.Equal(string.Empty, Text("Mark2", au));

                var stock = Open("股票", "SSE").Bound.First();
                Assert.Equal("-", Text("TickEntity.OpenInt", stock));
                Assert.Equal(string.Empty, Text("TickEntity.Code", new TickDeepLevelModel()));
            }
        }

        [Fact]
        public void History_date_shows_the_snapshot_of_that_day()
        {
            using (var root = new TestRoot())
            {
                var view = Open("期货", "CFFEX");
                var vm = view.ViewModel;
                var done = new ManualResetEventSlim();
                vm.SetHistoryDate(new DateTime(2025, 3, 3), 0);
                vm.OnHistorySnapshotProgress = p =>
                {
                    if (p >= 1)
                    {
                        done.Set();
                    }
                };
                vm.SubscribeHistoryQuote(view.Bound.Select(x => x.TickEntity.CodeID).ToList());

                Assert.True(done.Wait(5000));
                Assert.False(vm.IsRealtimeQuote);
                Assert.Equal("2025-03-03", vm.DatePeriodSetting.GetQuoteDateInfo());
                var row = view.Bound.First();
                Assert.Equal(NativeQuoteSource.GetHistoryTick(row.TickEntity.CodeID.id, 20250303, 20250303).last, row.TickEntity.Last);

                vm.ClearHistoryPeriod();
                Assert.True(vm.IsRealtimeQuote);
                Assert.Same(DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(row.TickEntity.CodeID.id), view.Bound.First().TickEntity);
            }
        }
    }
}
