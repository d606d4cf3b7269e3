/*
 * Edits, per quote field, which second-level quote types belong to each first-level quote type,
 * then saves and applies the result. Init clones the global settings into allFieldSettings, a
 * private working copy, so nothing global changes until OK. Selecting a field rebuilds
 * CustomFieldSettingList with one row per first-level type. Each row is copied from the working
 * copy or newly created, and the list is pushed to the view through RefreshSettingsAction. The set
 * and delete commands edit the displayed row and put it in place of the matching working-copy
 * entry, and OK drops rows with no second-level types before saving.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.ServiceLocation;
using TBAssit;
using BriviVik.Common;
using BriviVik.Common.Interface;
using BriviVik.Common.View.Setting;
using BriviVik.Extensions;
using BriviVik.Modules.Common.Model;
using BriviVik.Modules.Common.View.Common;
using BriviVik.Modules.Entities;
using BriviVik.Modules.Model;
using BriviVik.Modules.Services;
using BriviVik.Modules.TradeUnit.Model;
using BriviVik.Modules.TradeUnit.View.User.Resource;
using BriviVik.Modules.TradeUnit.ViewModels.User.Resource;
using DalnoTia.Modules.Quote.View.Template;
using TBUtils.Common;

namespace DalnoTia.Modules.Quote.ViewModel.Setting
{
    public class QuotesCustomFieldSettingsViewModel : BriviVik.Modules.Common.ViewModels.ViewModelCore
    {
        #region Private Fields

        /// <summary>
        /// The field whose rows are shown; Init sets it to the first entry of QuoteFieldNames, and
        /// every row lookup and removal matches on its FieldID.
        /// </summary>
        private QuoteFieldName selectedQuoteFieldName;
        /// <summary>
        /// Working copy of every field's settings, cloned from SysGlobals.QuotesCustomFieldSettings
        /// in Init; only OkCmdExecute passes it on for saving.
        /// </summary>
        private List<QuotesCustomFieldSetting> allFieldSettings;
        private List<QuoteFieldName> quoteFieldNames;
        private List<QuotesCustomFieldSetting> customFieldSettingList;
        #endregion


        #region View Properties

        /// <summary>
        /// Built once on first access and then reused, so the IsEdit flags set in Init stay on the
        /// same objects the view reads.
        /// </summary>
        public List<QuoteFieldName> QuoteFieldNames => quoteFieldNames ?? (quoteFieldNames = QuoteFieldName.GetQuoteFieldNameList());

        /// <summary>
        /// Holds rows for the selected field only; the same list instance is cleared and refilled
        /// on each selection, so the view always receives one list object.
        /// </summary>
        public List<QuotesCustomFieldSetting> CustomFieldSettingList => this.customFieldSettingList ?? (this.customFieldSettingList = new List<QuotesCustomFieldSetting>());

        /// <summary>
        /// The second-level type that DelQuotesTypeCmdExecute removes; the delete command does
        /// nothing while it is null.
        /// </summary>
        public QuotesType SelectedQuotesType { get; set; }

        #endregion

        #region NormalActions
        /// <summary>
        /// Public field assigned by the view after construction; it receives CustomFieldSettingList
        /// each time the rows change.
        /// </summary>
        public Action<List<QuotesCustomFieldSetting>> RefreshSettingsAction;
        #endregion

        #region Commands

        private DevExpress.Mvvm.DelegateCommand<QuoteFieldName> selectQuoteFieldNameCmd;

        public DevExpress.Mvvm.DelegateCommand<QuoteFieldName> SelectQuoteFieldNameCmd => 
            selectQuoteFieldNameCmd ?? (selectQuoteFieldNameCmd = new DevExpress.Mvvm.DelegateCommand<QuoteFieldName>(this.SelectQuoteFieldNameCmdExecute));


        private DevExpress.Mvvm.DelegateCommand<QuotesCustomFieldSetting> setQuotesTypeCmd;

        public DevExpress.Mvvm.DelegateCommand<QuotesCustomFieldSetting> SetQuotesTypeCmd => 
            setQuotesTypeCmd ?? (setQuotesTypeCmd = new DevExpress.Mvvm.DelegateCommand<QuotesCustomFieldSetting>(this.SetQuotesTypeCmdExecute));


        private DevExpress.Mvvm.DelegateCommand<QuotesCustomFieldSetting> delQuotesTypeCmd;

        public DevExpress.Mvvm.DelegateCommand<QuotesCustomFieldSetting> DelQuotesTypeCmd => 
            delQuotesTypeCmd ?? (delQuotesTypeCmd = new DevExpress.Mvvm.DelegateCommand<QuotesCustomFieldSetting>(this.DelQuotesTypeCmdExecute));

        private DevExpress.Mvvm.DelegateCommand okCmd;

        public DevExpress.Mvvm.DelegateCommand OkCmd => 
            okCmd ?? (okCmd = new DevExpress.Mvvm.DelegateCommand(this.OkCmdExecute));

        #endregion

        #region ctor
        
        public QuotesCustomFieldSettingsViewModel()
        {
           Init();
        }
        #endregion

        #region Init

        private void Init()
        {
            // Only the first field name gets IsEdit true and becomes the selection; with an empty
            // list nothing is selected, and the select call below returns at once on null.
            for (var i = 0; i < QuoteFieldNames.Count; i++)
            {
                if (i == 0)
                {
                    QuoteFieldNames[i].IsEdit = true;
                    this.selectedQuoteFieldName = QuoteFieldNames[i];
                }
                else
                {
                    QuoteFieldNames[i].IsEdit = false;
                }
            }

            //取修改过的Setting重新取一遍：
            if (SysGlobals.QuotesCustomFieldSettings == null) CommonHelper.LoadQuotesCustomFieldSettings();
            if (allFieldSettings == null)
            {
                allFieldSettings = new List<QuotesCustomFieldSetting>();
            }
            // Clearing lets a repeat call from ResetDefault start over from
            // SysGlobals.QuotesCustomFieldSettings instead of appending to the old copy.
            allFieldSettings.Clear();
            foreach (var fieldSetting in SysGlobals.QuotesCustomFieldSettings)
            {
                // Cloned so that edits made here do not touch the global settings before OK.
                allFieldSettings.Add(fieldSetting.Clone() as QuotesCustomFieldSetting);
            }
                  
            // Fills CustomFieldSettingList during construction; its RefreshSettings call reaches
            // no handler yet, because RefreshSettingsAction can only be assigned after the
            // constructor returns.
            SelectQuoteFieldNameCmdExecute(this.selectedQuoteFieldName);
        }

        /// <summary>
        /// Called by the view once RefreshSettingsAction is set, to push the rows already built in
        /// the constructor.
        /// </summary>
        public void InitOnLoad()
        {
            RefreshSettings();
        }
        private void RefreshSettings()
        {
            RefreshSettingsAction?.Invoke(CustomFieldSettingList);
        }
        #endregion
        #region Command Methods
        private void SelectQuoteFieldNameCmdExecute(BriviVik.Modules.Common.Model.QuoteFieldName quoteFieldName)
        {
            if (quoteFieldName == null) return;

            this.selectedQuoteFieldName = quoteFieldName;
            if (selectedQuoteFieldName == null)
            {
                ClientMessage.ShowMessage("提示", tbnative.ENotifyMsgType.CommonDialog, tbnative.ENotifyMsgLevel.Serious, "请先选取分类");
                return;
            }

            if (allFieldSettings == null) allFieldSettings = new List<QuotesCustomFieldSetting>();

            // Example: with FieldID 3, only working-copy settings whose QuoteField is 3 are
            // searched below.
            var curQuotesCustomFieldSettings = allFieldSettings.Where(it => it.QuoteField == selectedQuoteFieldName.FieldID).ToList();

            this.CustomFieldSettingList.Clear();
            // Adds one row per first-level type returned, in that order; a type with no saved
            // setting still gets an empty row so it can be edited.
            foreach (var firstType in QuotesTypeHelper.GetSeverQuoteTypeList(null, true))
            {
                var setting = curQuotesCustomFieldSettings.Find(it =>
                  it.FirstQuotesType != null && it.FirstQuotesType.NativeSecDataID == firstType.NativeSecDataID);

                if (setting == null)
                {
                    setting = new QuotesCustomFieldSetting(selectedQuoteFieldName.FieldID, firstType);
                }
                else
                {
                    // Builds a new object with a cloned first-level type and a new list of the
                    // same second-level entries, so edits to the row leave the working copy alone
                    // until set or delete puts the row back.
                    QuotesCustomFieldSetting set = new QuotesCustomFieldSetting(setting.QuoteField, setting.FirstQuotesType.Clone() as QuotesType);
                    set.SecondQuoteTypes.AddRange(setting.SecondQuoteTypes);
                    setting = set;
                }
                CustomFieldSettingList.Add(setting);
            }
            RefreshSettings();
        }

        private QuotesCustomFieldSetting GetCurrentQuotesCustomFieldSetting(BriviVik.Modules.Model.QuotesType firstQuotesType)
        {
            if (this.selectedQuoteFieldName == null)
            {
                ClientMessage.ShowMessage("提示", tbnative.ENotifyMsgType.CommonDialog, tbnative.ENotifyMsgLevel.Serious, "请先选取分类");
                return null;
            }

            if (firstQuotesType == null)
            {
                ClientMessage.ShowMessage("提示", tbnative.ENotifyMsgType.CommonDialog, tbnative.ENotifyMsgLevel.Serious, "请先选取一级板块");
                return null;
            }

            // Searches the displayed rows by field and NativeSecDataID; on a miss it returns a new
            // setting that is not added to CustomFieldSettingList.
            var customFieldSetting =
                this.CustomFieldSettingList.ToList().Find(it => it.QuoteField == selectedQuoteFieldName.FieldID &&
                it.FirstQuotesType != null &&
                it.FirstQuotesType.NativeSecDataID == firstQuotesType.NativeSecDataID);

            if (customFieldSetting == null)
            {
                customFieldSetting = new QuotesCustomFieldSetting(selectedQuoteFieldName.FieldID, firstQuotesType);
            }

            return customFieldSetting;
        }

        /// <summary>
        /// Returns the displayed row for the setting's first-level type and removes the matching
        /// working-copy entry; both callers add the returned row back, which keeps one entry per
        /// field and first-level type. Nothing is removed when no row can be resolved.
        /// </summary>
        private QuotesCustomFieldSetting GetCurrentFieldSettingWithDel(BriviVik.Modules.Model.QuotesCustomFieldSetting setting)
        {
            //检查选择

            if (setting == null || setting.FirstQuotesType == null) return null;

            var currentSetting = GetCurrentQuotesCustomFieldSetting(setting.FirstQuotesType);
            if (currentSetting == null) return null;

            var oldOne = this.allFieldSettings.Find(it => it.QuoteField == selectedQuoteFieldName.FieldID && it.FirstQuotesType != null &&
                    it.FirstQuotesType.NativeSecDataID == setting.FirstQuotesType.NativeSecDataID);

            if (oldOne != null) this.allFieldSettings.Remove(oldOne);

            return currentSetting;
        }

        private void SetQuotesTypeCmdExecute(BriviVik.Modules.Model.QuotesCustomFieldSetting setting)
        {
            var currentSetting = GetCurrentFieldSettingWithDel(setting);
            if (currentSetting == null) return;

            //选择二级板块：
            var qView = new BriviVik.Modules.Common.View.Common.QuotesTypesView(false,
                showCustomType: false, callBackType: null,
                hglNativeSecDataID: setting.FirstQuotesType.NativeSecDataID,
                excludedQuotesType: null,
                showNativeQuotes: false,
                showNolatinQuotes: true,
                showNocalcQuotes: false);

            var fm = new BriviVik.Common.Interface.FormOptions("板块")
            {
                ShowDialog = true,
                ShowMaximizeBox = false,
                ShowMinimizeBox = false,
                ShowInTaskbar = false,
                FormSize = qView.Size
            };

            var moduleService = ServiceLocator.Current.GetInstance<IModuleService>();
            // A chosen type is appended only on OK and only if the row does not already list it,
            // so picking the same type twice adds no duplicate.
            if (moduleService.DialogUserControl(qView, fm) == System.Windows.Forms.DialogResult.OK)
            {
                if (qView.SelectedQuotesType != null && !currentSetting.SecondQuoteTypes.Contains(qView.SelectedQuotesType))
                {
                    currentSetting.SecondQuoteTypes.Add(qView.SelectedQuotesType);
                }
            }

            // Runs even when the dialog is cancelled, because the old entry was already removed;
            // from here on the working copy holds the displayed row itself, so later edits to that
            // row reach it directly.
            allFieldSettings.Add(currentSetting);

            this.RefreshSettings();
        }

        private void DelQuotesTypeCmdExecute(BriviVik.Modules.Model.QuotesCustomFieldSetting setting)
        {
            if (SelectedQuotesType == null) return;

            var currentSetting = GetCurrentFieldSettingWithDel(setting);
            if (currentSetting == null) return;

            // Removing a type the row does not contain leaves the row unchanged, but the row still
            // takes the place of the working-copy entry below.
            currentSetting.SecondQuoteTypes.Remove(SelectedQuotesType);

            allFieldSettings.Add(currentSetting);

            this.RefreshSettings();
        }

        private void OkCmdExecute()
        {
            if (allFieldSettings == null) allFieldSettings = new List<QuotesCustomFieldSetting>();
            // Drops rows with no second-level types, so a first-level type emptied by deletes is
            // not saved; the remaining rows are ordered by QuoteField.
            this.allFieldSettings = allFieldSettings.Where(it => it.FirstQuotesType != null && it.SecondQuoteTypes != null && it.SecondQuoteTypes.Count > 0)
                .OrderBy(it=>it.QuoteField).ToList();

            CommonHelper.SaveQuotesCustomFieldSettings(allFieldSettings);
            CommonHelper.ApplyAllQuotesCustomFieldSetting(true);
        }

        /// <summary>
        /// Calls the helper's delete and load methods, then reruns Init, which rebuilds the working
        /// copy from the global settings, resets the selection to the first field and discards
        /// unsaved edits.
        /// </summary>
        public void ResetDefault()
        {
            CommonHelper.DeleteQuotesCustomFieldSettings();
            CommonHelper.LoadQuotesCustomFieldSettings();

            this.Init();
        }
        #endregion
    }
}
