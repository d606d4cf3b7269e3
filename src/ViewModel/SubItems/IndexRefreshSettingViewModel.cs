/*
 * Holds the enabled flag, refresh period and selected quote types for index refresh. New values
 * are applied only through ConfirmWith, which checks the period range and sector list when
 * enabling, records the outcome in Succeed and, on success, replaces the sector list in place.
 * Cancel only marks Succeed false.
 */
using DevExpress.Mvvm;
using System.Collections.Generic;
using System.Linq;
using BriviVik.Modules.Model;
using DalnoTia.Modules.Quote.Properties;

namespace DalnoTia.Modules.Quote.ViewModel.SubItems
{
    /// <summary>
    /// 指数刷新设置视图模型
    /// </summary>
    public class IndexRefreshSettingViewModel : BindableBase
    {
        /// <summary>
        /// the default period, in milliseconds.
        /// </summary>
        public const double DefaultPeriod = 60000;
        /// <summary>
        /// mininum period, in milliseconds.
        /// </summary>
        public const double MinPeriod = 5000;
        /// <summary>
        /// maxmum period, in milliseconds.
        /// </summary>
        public const double MaxPeriod = 1000 * 60 * 60;

        readonly List<QuotesType> enabledSectors;
        public IndexRefreshSettingViewModel()
            : this(false, DefaultPeriod, Enumerable.Empty<QuotesType>()) { }
        public IndexRefreshSettingViewModel(bool enabled, double period, IEnumerable<QuotesType> sectors)
        {
            this.Enabled = enabled;
            this.Period = period;
            // A null sequence becomes an empty list. Otherwise the sectors are copied into a list
            // this object owns.
            this.enabledSectors = sectors == null ? new List<QuotesType>() : sectors.ToList();
        }

        public bool Enabled { get => GetProperty(() => Enabled); set => SetProperty(() => Enabled, value); }
        public double Period { get => GetProperty(() => Period); set => SetProperty(() => Period, value); }

        public IEnumerable<QuotesType> EnabledSectors => enabledSectors;

        /// <summary>
        /// Checks the current Period property rather than a parameter, so Period must be set before
        /// the call. When enabled is false, no checks run. The range is inclusive: with enabled
        /// true, 3000 fails because it is below 5000, while 5000 and 3,600,000 both pass.
        /// </summary>
        public bool ConfirmWith(bool enabled, IList<QuotesType> confirmSectors, out string error)
        {
            if (enabled)
            {
                if (Period < MinPeriod || Period > MaxPeriod)
                {
                    this.Succeed = false;
                    error = string.Format(Resource.PeriodRequirementFormatString, MinPeriod, MaxPeriod);
                    return false;
                }
                if (confirmSectors.Count == 0)
                {
                    this.Succeed = false;
                    error = Resource.NoQuotesTypeCannotBeginString;
                    return false;
                }
            }

            this.Enabled = enabled;
            // Clear and AddRange refill the same list instance that EnabledSectors exposes instead
            // of replacing it.
            this.enabledSectors.Clear();
            this.enabledSectors.AddRange(confirmSectors);
            this.Succeed = true;
            error = null;
            return true;
        }

        public void Cancel()
        {
            this.Succeed = false;
        }

        public bool Succeed { get; private set; }
    }
}
