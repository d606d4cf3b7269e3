/*
 * UI tests for the option quote views: the T-quote grid, the two-leg composition with its order
 * panel and profit chart, refusal of incomplete orders, and the composition calculator. The static
 * constructor points ServiceLocator at a MEF container before any test runs. Each test hosts a
 * control through Show, reaches private members through Field, and drives the view models
 * directly. Where a test replaces the global ModuleService.DialogHandler or ClientMessage.Shown,
 * it puts null back in a finally block so the replacement cannot reach later tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BriviVik.Common;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Entities.Option;
using BriviVik.Modules.Services.Futures;
using BriviVik.Modules.Services.Option;
using DalnoTia.Modules.Quote.View.Group;
using DalnoTia.Modules.Quote.View.Option;
using Microsoft.Practices.ServiceLocation;
using tbnative;
using Xunit;

namespace Quote.Tests
{
    public class OptionQuotesTests
    {
        /// <summary>
        /// Runs once, before the first test of this class, so every service resolved through
        /// ServiceLocator here comes from a container built from ModuleService's assembly alone.
        /// </summary>
        static OptionQuotesTests()
        {
            var catalog = new System.ComponentModel.Composition.Hosting.AssemblyCatalog(typeof(ModuleService).Assembly);
            var container = new System.ComponentModel.Composition.Hosting.CompositionContainer(catalog);
            ServiceLocator.SetLocatorProvider(() => new MefServiceLocator(container));
        }

        /// <summary>
        /// Reads a private instance field by name through reflection. If no non-public instance
        /// field of that name is found on the owner's runtime type, GetField returns null and the
        /// call throws. A wrong T throws InvalidCastException.
        /// </summary>
        internal static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// Docks the control in a 1300×800 form, shows it and pumps pending messages once before
        /// the test reads it. The caller owns the form and disposes it through its using block, and
        /// the control is the form's first child.
        /// </summary>
        internal static Form Show(Control control)
        {
            var form = new Form { Width = 1300, Height = 800 };
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void T_quote_lists_calls_and_puts_by_strike_with_greeks_and_follows_the_chosen_underlying()
        {
            using (new TestRoot())
            using (var form = Show(new OptionQuotes()))
            {
                var quotes = (OptionQuotes)form.Controls[0];
                var rows = quotes.ViewModel.DisplayTickEntities;
                Assert.Equal("m2505", quotes.ViewModel.SelectedTarget.CodeID.code);
                Assert.Equal(9, rows.Count);
                // Compares the strikes with the same strikes sorted descending, so any rise in
                // price further down the list fails.
                Assert.Equal(rows.Select(r => r.PairTickID.Price).OrderByDescending(x => x), rows.Select(r => r.PairTickID.Price));
                Assert.All(rows, r => Assert.True(r.Call.GetContractProperty().NativeCodeProperty.isCall && !r.Put.GetContractProperty().NativeCodeProperty.isCall));
                // With strikes running from high to low, the last row holds the lowest strike: its
                // call delta must exceed 0.5 while its put delta stays negative.
                var low = rows.Last();
                Assert.True(low.ContractCall.Delta > 0.5 && low.ContractPut.Delta < 0 && low.ContractCall.InnerVol > 5);
                // Only the call delta column is switched on, yet the put delta column is expected
                // to become visible with it, so the two are kept paired.
                Field<DevExpress.XtraGrid.Columns.GridColumn>(quotes, "colDelta_C").Visible = true;
                Assert.True(Field<DevExpress.XtraGrid.Columns.GridColumn>(quotes, "colDelta_P").Visible);

                // rows was taken before the switch, so the next assertion passes only if the same
                // DisplayTickEntities collection is refilled for m2509 rather than replaced.
                quotes.ViewModel.SelectedTarget = quotes.ViewModel.TargetList.First(t => t.CodeID.code == "m2509");
                Assert.Equal(new[] { 3100.0, 3000, 2900 }, rows.Select(r => r.PairTickID.Price));
                Assert.Equal("m2509", quotes.ViewModel.TargetTick.Code);
            }
        }

        [Fact]
        public void Two_leg_composition_totals_its_greeks_draws_its_profit_and_places_one_order_per_leg_and_account()
        {
            using (new TestRoot())
            using (var form = Show(new OptionQuotesGroup()))
            {
                var group = (OptionQuotesGroup)form.Controls[0];
                Field<TabControl>(group, "tabControlQuote").SelectedIndex = (int)EOptionShowType.Composition;
                Application.DoEvents();
                var quotes = Field<OptionQuotes>(group, "compQuote");
                var order = Field<CompositionOrder>(group, "compOrder");
                var rows = quotes.ViewModel.DisplayTickEntities;
                // Buying the 3000 call and selling the 3100 call makes a call spread, so the
                // summary delta must be positive and profit and loss both bounded.
                var buy = rows.First(r => r.PairTickID.Price == 3000).CheckStautsBuyCall;
                var sell = rows.First(r => r.PairTickID.Price == 3100).CheckStautsSellCall;
                // Each cell is marked chosen before it is passed to
                // ActionAddOrUpdateCompositionOrder, which adds it as a leg in the order panel's
                // CompositionOrderList.
                foreach (var cell in new[] { buy, sell })
                {
                    cell.Choosed = true;
                    quotes.ViewModel.ActionAddOrUpdateCompositionOrder(cell);
                }

                var legs = order.ViewModel.CompositionOrderList;
                Assert.Equal(2, legs.Count);
                Assert.Equal(legs.Sum(l => l.Delta), order.ViewModel.COSummaryItem.Delta, 6);
                Assert.True(order.ViewModel.COSummaryItem.Delta > 0);
                var chart = Field<OptionProfitChart>(group, "profitChart");
                Assert.Equal(40, chart.ViewModel.MaxValidDays);
                Assert.Single(chart.ViewModel.CP.GetBreakevenPointList());
                // The probability below the breakeven is split at its point; the summary's extremes are the chart's.
                Assert.InRange(Field<TB.TradeChart.DefinedShape.ProbabilityShape>(chart, "probabilityShape").EquiPointDic.Values.Single().Percent, 0.01, 0.99);
                Assert.Equal(chart.ViewModel.CP.CreatePoints().Max(p => p.Y), order.ViewModel.COSummaryItem.MaxProfit, 6);
                Assert.Equal(chart.ViewModel.CP.CreatePoints().Min(p => p.Y), order.ViewModel.COSummaryItem.MaxLoss, 6);
                Assert.True(order.ViewModel.COSummaryItem.MaxProfit > 0 && order.ViewModel.COSummaryItem.MaxLoss < 0);

                // PlacedOrders may already hold orders from earlier tests, so the count is taken
                // first and only orders past it are checked.
                var placed = DataManager.Instance.TradeCenterClr.PlacedOrders.Count;
                // The order button opens a confirmation form. The handler presses its btnConfirm
                // and returns OK, and the finally block clears the handler even if the click
                // throws.
                ModuleService.DialogHandler = f =>
                {
                    f.Controls.Find("btnConfirm", true).OfType<Button>().Single().PerformClick();
                    return DialogResult.OK;
                };
                try
                {
                    Field<Button>(order, "btnOrder").PerformClick();
                }
                finally
                {
                    ModuleService.DialogHandler = null;
                }
                // Orders can arrive after the click returns, so this polls up to 50 times at 100
                // ms, about 5 seconds, and stops as soon as 4 new orders exist. Fewer than 4 fails
                // the assertion below.
                for (var i = 0; i < 50 && DataManager.Instance.TradeCenterClr.PlacedOrders.Count < placed + 4; i++)
                {
                    Thread.Sleep(100);
                }
                var orders = DataManager.Instance.TradeCenterClr.PlacedOrders.Skip(placed).ToList();
                // Four orders means one per leg and account: two legs times two distinct accounts,
                // with the sell leg giving 2 of them.
                Assert.Equal(4, orders.Count);
                Assert.Equal(2, orders.Select(o => o.tradeAcc.Account).Distinct().Count());
                Assert.Equal(2, orders.Count(o => o.detail.direct == tbnative.FutureBiz.Direct.Sell));
            }
        }

        [Fact]
        public void Order_without_legs_or_without_an_account_is_refused()
        {
            using (new TestRoot())
            using (var form = Show(new CompositionOrder()))
            {
                var order = (CompositionOrder)form.Controls[0];
                var messages = new List<string>();
                // Messages are collected instead of shown, and every dialog is counted and
                // cancelled, so a refusal by message can be told apart from one that opens a
                // dialog.
                TBUtils.Common.ClientMessage.Shown = (t, m) => messages.Add(m);
                var dialogs = 0;
                ModuleService.DialogHandler = f => { dialogs++; return DialogResult.Cancel; };
                try
                {
                    order.ViewModel.PlaceOrderCmdExecute();
                    Assert.Empty(messages);

                    var option = DataManager.Instance.DataCenter.MarketDataDeepLevelData.GetTickEntity(NativeQuoteSource.FindProperty("m2505-C-3000").codeId.id);
                    // A chosen open-long cell whose tick comes from the lambda, so the leg takes
                    // the m2505-C-3000 quote rather than the new TShapeTickEntity.
                    var cell = new CheckableWrappedTick(new TShapeTickEntity(), ChooseBuySellType.OpenLongType, () => option) { Choosed = true };
                    order.ViewModel.AddOrUpdateCompositionOrder(cell);
                    var accounts = Field<DevExpress.XtraEditors.CheckedComboBoxEdit>(order, "comboBoxTradeAccList");
                    // Unchecking every account leaves a leg but no account. Placing must then be
                    // refused with the single account message, before any dialog opens.
                    foreach (var item in accounts.Properties.Items)
                    {
                        accounts.SetChecked(item, false);
                    }
                    order.ViewModel.PlaceOrderCmdExecute();
                    Assert.Equal(new[] { "请先选取交易账户" }, messages);
                    Assert.Equal(0, dialogs);
                }
                finally
                {
                    // Both hooks are reset even when an assertion fails.
                    TBUtils.Common.ClientMessage.Shown = null;
                    ModuleService.DialogHandler = null;
                }
            }
        }

        [Fact]
        public void Calculator_adds_options_counts_repeats_and_totals_premium_and_greeks()
        {
            using (new TestRoot())
            using (var form = Show(new CompositionCalc()))
            {
                var calc = (CompositionCalc)form.Controls[0];
                var call = NativeQuoteSource.FindProperty("m2505-C-3000").codeId;
                var put = NativeQuoteSource.FindProperty("m2505-P-3000").codeId;
                // The repeated call is merged into its first row, so three ids give two rows: the
                // call with Number 2, then the put.
                calc.AddData(new List<NativeCodeID> { call, put, call });

                var list = calc.ViewModel.CompositionCalcList;
                Assert.Equal(2, list.Count);
                Assert.Equal(2, list[0].Number);
                Assert.True(list[0].FutureRoyalty > 0 && list[0].Delta > 0 && list[1].Delta < 0);
                Assert.Equal(list.Sum(x => x.CurrentRoyalty), calc.ViewModel.CompositionCalcSummary.CurrentRoyalty, 6);
                Assert.Equal(list.Sum(x => x.Delta), calc.ViewModel.CompositionCalcSummary.Delta, 6);

                // Removing the put leaves only the call, so the summary delta drops to the call
                // row's delta.
                calc.ViewModel.DeleteCompositionCalcItem(list[1]);
                Assert.Equal(list[0].Delta, calc.ViewModel.CompositionCalcSummary.Delta, 6);

                // Quotes recompute the totals until the calculator is closed.
                var updates = 0;
                // The recompute hook is swapped for a counter. Pushing a tick for the call through
                // AddTickDeepLevel must reach it while the calculator is alive.
                calc.ViewModel.ActionUpdateSummaries = () => updates++;
                var quotes = DataManager.Instance.DataCenter.MarketDataDeepLevelData;
                quotes.AddTickDeepLevel(new[] { NativeQuoteSource.GetTick(call.id) });
                Assert.True(updates > 0);
                // After Dispose the calculator no longer reacts to quotes, so the same tick push
                // leaves the counter at 0.
                calc.Dispose();
                updates = 0;
                quotes.AddTickDeepLevel(new[] { NativeQuoteSource.GetTick(call.id) });
                Assert.Equal(0, updates);
            }
        }
    }
}
