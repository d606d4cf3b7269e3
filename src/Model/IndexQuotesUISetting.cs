/*
 * Plain settable data holder pairing a width value with a QuotesSetting.
 */
using DevExpress.Mvvm;

namespace  DalnoTia.Modules.Quote.Model
{
   public class IndexQuotesUISetting
    {
       public double RightWidthPct { get; set; }

       public QuotesSetting QuotesSetting { get; set; }
    }
}
