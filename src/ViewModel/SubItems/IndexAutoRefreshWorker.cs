/*
 * Refreshes quote sectors for one workspace on a timer, using a refresh setting loaded from and
 * saved through CommonHelper. Each sector is an Item in a keyed collection, and its handler calls
 * FuturesQuotesViewModel.ExecuteHandler. Loading or saving the setting syncs each item's
 * AutoEnabled flag, then starts or stops one long-running loop. Each pass of the loop calls Begin
 * on the enabled items in order, refreshes strategy data, and waits for the rest of the period.
 * Single sectors can also be started and stopped on demand, each through its own cancellation
 * source.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics;

using TBUtils.Log;
using BriviVik.Modules.Model;
using BriviVik.Modules.Model.Quote;
using BriviVik.Common;
using DalnoTia.Modules.Quote.ViewModel.Future;
using TBPlus.Services;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems {
    internal sealed class IndexAutoRefreshWorker : IDisposable {

	    private readonly QuotesTypeCollection items;
	    private readonly string workspaceName;
	    /// <summary>
	    /// Private copy of the setting; null when nothing could be loaded and nothing has been
	    /// saved yet.
	    /// </summary>
	    private QuoteIndexRefreshSetting setting;
	    /// <summary>
	    /// Exists only while the loop waits between passes; cancelling it ends that wait early
	    /// without stopping the loop.
	    /// </summary>
	    private CancellationTokenSource delaySource;
	    private CancellationTokenSource tokenSource;

	    public IndexAutoRefreshWorker(string workspaceName) {

		    this.workspaceName = workspaceName;
		    items = new QuotesTypeCollection();

		    // With no stored setting, no items are created and the loop stays off until
		    // SaveViewModelSetting is called.
		    if (LoadSetting()) {
			    OperateWhenSettingChanged();
		    }
	    }

	    private bool LoadSetting() {

		    bool CopySetting(QuoteIndexRefreshSetting newSetting) {

			    if (newSetting == null) {
				    return false;
			    }

			    // Takes a fresh list of sectors so later changes to the loaded object cannot alter
			    // this copy.
			    setting = new QuoteIndexRefreshSetting() {
				    Enabled = newSetting.Enabled,
				    Period = newSetting.Period,
				    EnabledSectors = newSetting.EnabledSectors.ToList()
			    };
			    return true;
		    }

		    return CopySetting(CommonHelper.LoadQuotesIndexRefreshSetting());
	    }

	    private void OperateWhenSettingChanged() {

		    void SyncTaskWithSetting() {

			    // Used as a set keyed by sector ID; duplicate sectors in EnabledSectors make
			    // ToDictionary throw ArgumentException.
			    var dict = setting.EnabledSectors.ToDictionary(x => x, x => x, QuotesTypeEqulityComparer.Default);

			    // Items whose sector is no longer listed are switched off, not removed, because
			    // the collection refuses removal.
			    for (int i = 0; i < items.Count; i++) {
				    var item = items[i];
				    item.AutoEnabled = dict.ContainsKey(item.Type);
			    }

			    for (int i = 0; i < setting.EnabledSectors.Count; i++) {
				    var type = setting.EnabledSectors[i];
				    if (!items.TryGetValue(type, out var _)) {
					    AddCore(type).AutoEnabled = true;
				    }
			    }
		    }

		    void JudgeRun() {

			    if (setting.Enabled && setting.Period > 0) {
				    // Ends the current wait so the running loop starts its next pass at once with
				    // the new period; BeginLongRunning itself returns early when a loop is already
				    // running.
				    if (isDelayRunning) {
					    delaySource.Cancel();
				    }
				    BeginLongRunning();
			    } else {
                    StopLongRunning();
                }
		    }

            SyncTaskWithSetting();
            JudgeRun();
	    }

	    private Item AddCore(QuotesType type) {

		    var item = new Item(type, (t, token) => {
			    FuturesQuotesViewModel.ExecuteHandler(workspaceName, t, token);
		    }) {
			    // Items added later through Begin(type) for an unlisted sector start with this
			    // flag false.
			    AutoEnabled = setting != null && setting.EnabledSectors.Any(x => QuotesTypeEqulityComparer.Default.Equals(x, type))
		    };

		    items.Add(item);

		    return item;
	    }

	    #region 整体自动刷新

	    private bool isLongTaskRunning => tokenSource != null && !tokenSource.IsCancellationRequested;

        private bool isDelayRunning => delaySource != null && !delaySource.IsCancellationRequested;

        private void BeginLongRunning() {

		    if (isLongTaskRunning) {
			    return;
		    }

		    CleanTokenSource();

		    tokenSource = new CancellationTokenSource();
		    // The async lambda becomes an Action, so this Task completes at its first await, not
		    // when the loop ends; errors are caught inside the lambda instead.
		    var longRunning = new Task(async () => {

			    try {
				    await RunningHandlerAsync();
			    } catch (ObjectDisposedException) when (disposedValue) {
				    Logger.Info("Dispose 后，tokenSource 调用引发 ObjectDisposedException 异常");
			    } catch (Exception e) {
				    Logger.Error(e.ToString());
			    }

		    }, tokenSource.Token, TaskCreationOptions.LongRunning);
		    longRunning.Start();
	    }

	    private void CleanTokenSource() {
		    if (tokenSource != null) {
			    tokenSource.Cancel();
			    tokenSource.Dispose();
		    }
	    }

	    private async Task RunningHandlerAsync() {

		    // Remembers this loop's source, so on exit it cancels it only if no newer loop has
		    // replaced the field, which lets isLongTaskRunning turn false.
		    var ownSource = tokenSource;
		    try {

			    while (true) {
				    var token = tokenSource.Token;
				    token.ThrowIfCancellationRequested();

				    var sw = new Stopwatch();
				    sw.Start();
				    try {

					    // Items run one after another; each Begin returns only when its handler
					    // returns.
					    for (int index = 0; index < items.Count; index++) {
						    token.ThrowIfCancellationRequested();
						    var item = items[index];
						    if (item.AutoEnabled) {
							    item.Begin(token);
						    }

						    token.ThrowIfCancellationRequested();
					    }
					    sw.Stop();
                    } catch(Exception ex) {
					    Logger.Error("IndexAutoRefreshWorker.RunningHandlerAsync 发生异常:", ex);
                    } finally {
                        await RestoreInfoAsync();
                    }

				    token.ThrowIfCancellationRequested();
				    // Period is treated as milliseconds: with Period 60000 and a pass of 12500 ms,
				    // the wait is 47500; a pass of 70000 ms gives a negative value, so 5000 is
				    // used.
				    var wait = setting.Period - sw.Elapsed.TotalMilliseconds;
				    if (wait <= 0) {
					    wait = 5000;//防止死循环
				    }

				    // Publishing delaySource here lets JudgeRun cancel this wait; it is disposed
				    // at the end of the block and then cleared.
				    using (delaySource = new CancellationTokenSource()) {

					    try {
						    using (var source = CancellationTokenSource.CreateLinkedTokenSource(token, delaySource.Token)) {
							    await DelayAsync((long) wait, source.Token);
						    }
					    } catch(Exception inner) {
						    delaySource.Cancel();
						    Logger.Info(inner.Message);
					    }
				    }
				    delaySource = null;
			    }
		    } catch (OperationCanceledException) when (!disposedValue) {
			    Logger.Info(Modules.Quote.Properties.Resource.UserHasStoppedAutoRefreshString);
			    if (ReferenceEquals(tokenSource, ownSource)) {
				    ownSource.Cancel();
			    }
		    } catch (Exception e) when (!disposedValue) {
			    Logger.Error(e.ToString());
			    if (ReferenceEquals(tokenSource, ownSource)) {
				    ownSource.Cancel();
			    }
		    }

	    }
	    private async Task RestoreInfoAsync() {
		    await Task.Delay(100);
			QuoteStrategyDataService.Instance.RefreshData(100, string.Empty);
        }

		/// <summary>
		/// Task.Delay accepts at most int.MaxValue milliseconds, so longer waits are split into
		/// 100000 ms chunks; for example 3000000050 gives 30000 chunks, and the leftover 50 ms is
		/// not waited.
		/// </summary>
		internal static async Task DelayAsync(long left, CancellationToken t) {

		    if (left < int.MaxValue) {
			    await Task.Delay((int)left, t);
			    return;
		    }

		    var count = left / 100_000;
		    long index = 0;

		    while (index < count) {
			    // A cancellation that happens between chunks returns quietly; one that happens
			    // during a chunk throws TaskCanceledException.
			    if (t.IsCancellationRequested) {
				    return;
			    }
			    await Task.Delay(100_000, t);
				index++;
		    }
	    }

	    private void StopLongRunning() {

		    if (!isLongTaskRunning) {
			    return;
		    }

		    // The loop notices this at its next token check, or at once if it is waiting.
		    tokenSource.Cancel();
	    }

	    #endregion 整体自动刷新

	    /// <summary>
	    /// 封装了 QuotesType、token 的词典集合类
	    /// </summary>
	    private class QuotesTypeCollection : KeyedCollection<QuotesType, Item> {

		    public QuotesTypeCollection():base(QuotesTypeEqulityComparer.Default) { }

		    protected override QuotesType GetKeyForItem(Item item) => item.Type;

		    public bool TryGetValue(QuotesType type, out Item item) {
			    item = null;
			    // KeyedCollection creates its lookup dictionary only when the first item is added,
			    // so it is null while the collection is empty.
			    return Dictionary != null && Dictionary.TryGetValue(type, out item);
		    }

		    protected override void RemoveItem(int index) {
			    throw new NotSupportedException("`QuotesTypeCollection` 不支持删除");
		    }
	    }

	    /// <summary>
	    /// 封装了QuotesType, token，可以单个板块取消 task。
	    /// </summary>
	    private class Item : IDisposable {

		    public Item(QuotesType type, Action<QuotesType, CancellationToken> handler) {
			    Type = type;
			    Handler = handler;
		    }

		    public QuotesType Type { get; }

		    public bool AutoEnabled { get; set; }

		    public Action<QuotesType, CancellationToken> Handler { get; }


		    private CancellationTokenSource subTokenSource;
		    private bool disposedValue;

		    public bool IsRunning => subTokenSource != null && !subTokenSource.IsCancellationRequested;

		    /// <summary>
		    /// Links the loop token with the item's own source so that either the loop or Stop
		    /// reaches the handler; the finally block clears IsRunning unless a newer run has
		    /// replaced the source.
		    /// </summary>
		    public void Begin(CancellationToken token) {

			    if (IsRunning) {
				    return;
			    }

			    CleanTokenSource();

			    subTokenSource = new CancellationTokenSource();
			    var ownSub = subTokenSource;
			    using (var source = CancellationTokenSource.CreateLinkedTokenSource(token, subTokenSource.Token)) {
				    try {
					    Handler(Type, source.Token);
				    } catch (Exception e) {
					    Logger.Error("IndexAutoRefreshWorker.Begin.Token 发生异常:", e);
				    } finally {
					    if (ReferenceEquals(subTokenSource, ownSub)) {
						    ownSub.Cancel();
					    }
				    }
			    }
		    }

		    /// <summary>
		    /// Manual run with no loop token, used by the outer Begin(type).
		    /// </summary>
		    public void Begin() {

			    if (IsRunning) {
				    return;
			    }

			    CleanTokenSource();

			    subTokenSource = new CancellationTokenSource();
			    var ownSub = subTokenSource;
				try {
					Handler(Type, ownSub.Token);
				} catch (Exception e) {
					Logger.Error("IndexAutoRefreshWorker.Begin() 发生异常:", e);
				} finally {
					if (ReferenceEquals(subTokenSource, ownSub)) {
						ownSub.Cancel();
					}
				}
		    }

		    private void CleanTokenSource() {
			    if (subTokenSource != null) {
				    subTokenSource.Cancel();
				    subTokenSource.Dispose();
				    subTokenSource = null;
			    }
		    }

		    public void Stop() {

			    if (!IsRunning) {
				    return;
			    }

			    subTokenSource.Cancel();
		    }

		    #region IDisposable Support
		    protected virtual void Dispose(bool disposing) {
			    if (!disposedValue) {
				    if (disposing) {
					    CleanTokenSource();
				    }

				    disposedValue = true;
			    }
		    }

		    public void Dispose() {
			    Dispose(true);
		    }
		    #endregion
	    }

	    /// <summary>
	    /// Treats sectors as equal by ID, preferring NativeSecDataID over CustomQuotesID; sectors
	    /// with both IDs empty all share the default custom ID and so collide on one key.
	    /// </summary>
	    private class QuotesTypeEqulityComparer : IEqualityComparer<QuotesType> {

		    public bool Equals(QuotesType x, QuotesType y) {

			    if (ReferenceEquals(x, y)) {
				    return true;
			    }

			    return GetId(x) == GetId(y);
		    }

		    private string GetId(QuotesType x) {

			    if (!string.IsNullOrEmpty(x.NativeSecDataID)) {
				    return x.NativeSecDataID;
			    }

			    if (!string.IsNullOrEmpty(x.CustomQuotesID)) {
				    return x.CustomQuotesID;
			    }

			    Logger.FatalError("原生ID和自定义ID都为空！暂以`自定义行情板块ID`返回");
			    return CommonHelper.DefaultCustomQuoteID.ToString();
		    }

		    public int GetHashCode(QuotesType obj) => GetId(obj).GetHashCode();

			public static readonly IEqualityComparer<QuotesType> Default = new QuotesTypeEqulityComparer();
	    }

	    #region 配置

	    public IndexRefreshSettingViewModel GetViewModelSetting() {

		    if (setting != null) {
			    // Passes the stored values to a new view model; with no setting, a default view
			    // model is returned.
			    return new IndexRefreshSettingViewModel(setting.Enabled, setting.Period, setting.EnabledSectors);
		    }

		    return new IndexRefreshSettingViewModel();
	    }

	    /// <summary>
	    /// Overwrites the in-memory setting, persists it, then re-syncs the items and starts or
	    /// stops the loop to match.
	    /// </summary>
	    public void SaveViewModelSetting(IndexRefreshSettingViewModel vm) {

		    void CopySetting() {

			    if (setting == null) {
				    setting = new QuoteIndexRefreshSetting();
			    }

			    setting.Enabled = vm.Enabled;
			    setting.Period = vm.Period;
			    setting.EnabledSectors = vm.EnabledSectors.ToList();
		    }

		    CopySetting();
		    CommonHelper.SaveQuotesIndexRefreshSetting(setting);

		    OperateWhenSettingChanged();
	    }

	    #endregion 配置

	    #region 单个板块自动刷新

	    /// <summary>
	    /// A null type is reported as not held, without a lookup.
	    /// </summary>
	    private bool IsHolded(QuotesType type, out Item item) {
		    if (type == null || !this.items.TryGetValue(type, out item)) {
			    item = null;
			    return false;
		    }
		    return true;
	    }

	    public bool TestRunning(QuotesType type) {

		    if (!IsHolded(type, out var item)) {
			    return false;
		    }

		    return item.IsRunning;
	    }

	    private bool autoEnabled => setting != null && setting.Enabled;

	    public bool TestAutoEnabled(QuotesType type) {

		    if (!IsHolded(type, out var item)) {
			    return false;
		    }

		    // True only when auto refresh is on globally and this sector's item is flagged.
		    return autoEnabled && items[type].AutoEnabled;
	    }

	    /// <summary>
	    /// Creates the item if it is missing and runs its handler on the thread pool; Item.Begin
	    /// returns at once if that sector is already running.
	    /// </summary>
	    public void Begin(QuotesType type) {

		    if (!IsHolded(type, out var item)) {
			    item = AddCore(type);
		    }

		    Task.Run(async () => {
			    try {
				    item.Begin();
			    } catch(Exception e) {
				    Logger.Error("IndexAutoRefreshWorker.Begin.Type 发生异常:", e);
			    } finally {
					await RestoreInfoAsync();
				}
			});
		}

	    public void Stop(QuotesType type) {
		    if (!IsHolded(type, out var item)) {
			    return;
		    }

		    // When the loop is running this sector, the linked token passes the stop to its
		    // handler as well.
		    item.Stop();
	    }
	    #endregion 单个板块自动刷新

	    #region IDisposable Support

	    private bool disposedValue;
	    /// <summary>
	    /// Disposes every item and cancels and disposes the loop source; setting disposedValue
	    /// makes later errors from disposed sources skip the loop's logging filters.
	    /// </summary>
	    private void Dispose(bool disposing) {
		    if (!disposedValue) {

			    if (disposing) {

				    foreach (var item in items) {
					    item.Dispose();
				    }
				    CleanTokenSource();
			    }

			    disposedValue = true;
		    }
	    }

	    public void Dispose() {
		    Dispose(true);
	    }

	    #endregion
    }
}
