/*
 * Keeps a static list of open Quotes instances that every caller shares, and routes requests to
 * show a quote type. AddOpenedQuotes and RemoveClosedQuotes keep the list current as instances
 * open and close. ActivateQuotesTypeUI opens the quote page when the list has at most one entry,
 * brings the first instance's form forward and selects the type. OpenQuotesPage instead opens a
 * custom page and sends a messenger request for a new quotes pane whose settings are serialized to
 * XML.
 */
using System.Collections.Generic;
using System.Linq;
using DalnoTia.Modules.Quote.Model;
using DalnoTia.Modules.Quote.View.Group;
using BriviVik.Common;
using BriviVik.Modules.Model;

namespace DalnoTia.Modules.Quote.Common
{
    public class QuoteUCHelper
    {
        /// <summary>
        /// Lookups use only the first entry; List.Add accepts duplicates and Remove drops only the
        /// first match.
        /// </summary>
        static List<Quotes> allOpenedQuotes = new List<Quotes>();

        public static Quotes GetQuotes()
        {
            return allOpenedQuotes.FirstOrDefault();
        }

        public static void AddOpenedQuotes(Quotes quotes)
        {
            if (quotes == null)
                return;
            allOpenedQuotes.Add(quotes);
        }

        public static void RemoveClosedQuotes(Quotes quotes)
        {
            if (quotes == null)
                return;
            allOpenedQuotes.Remove(quotes);
        }

        public static void ActivateQuotesTypeUI(QuotesType quotesType, tbnative.NativeCodeID codeID)
        {
            if (quotesType == null)
                return;

            // With zero or one entry the quote page is opened, and then the list is read again, so
            // an empty list still ends the call early.
            if (allOpenedQuotes.Count <= 1)
                AppHelper.CMainForm?.OpenPage(ModuleItemConstant.FormQuotePage, isMessageBoxEnabled:false);

            var quotes = allOpenedQuotes.FirstOrDefault();
            if (quotes == null)
                return;

            ShowPageForm(quotes.FindForm());

            quotes.SelectQuotesType(quotesType, codeID);
        }

        public static void OpenQuotesPage(QuotesType quotesType,tbnative.NativeCodeID codeID)
        {
            if (quotesType == null)
                return;

            AppHelper.CMainForm?.OpenPage(ModuleItemConstant.CustomPage, isMessageBoxEnabled: false, isSwitchLockStatus: true);

            void AddQuotes()
            {
                // The shared constant is cloned so that assigning SettingsXml changes only this
                // new pane's item.
                var mi = ModuleItemConstant.Quotes.Clone() as ModuleItem;
                var quotesSetting = new QuotesSetting()
                {
                    QuotesTypeList = new List<QuotesType>() { quotesType },
                    SelectedQuotesType = quotesType,
                    SelectedCodeID = codeID
                };
                mi.SettingsXml = Serializer.XmlSerializer(quotesSetting);
                DevExpress.Mvvm.MessengerExtensions.Send<ModuleItem>(DevExpress.Mvvm.Messenger.Default, mi, TBUtils.Common.MessageIDs.AddModulePane);
                AppHelper.CMainForm.SwithLockStatus(true);
            }
            AddQuotes();
            ShowPageForm(AppHelper.CMainForm.CurrentPageForm);

        }

        static void ShowPageForm(System.Windows.Forms.Form form)
        {
            if (form != null && !form.IsDisposed)
            {
                // A hidden form is shown first so that Activate can bring it to the front.
                if (!form.Visible) form.Show();
                
                form.Activate();
            }
        }

    }
}
