/*
 * Stores an option quotes view's pane proportions for one workspace, kept as fractions such as
 * 0.35 for bottom heights and 0.40 for right widths.
 */
namespace DalnoTia.Modules.Quote.Model
{
    public class OptionQuotesUISetting
    {
        public string WorkspaceName { get; set; }

        public double SimpleBotomHeightPct { get; set; } = 0.35;

        public double CompBotomHeightPct { get; set; } = 0.35;

        public double CompRightWidthPct { get; set; } = 0.40;

        public double CustomBotomHeightPct { get; set; } = 0.35;

        public double CustomRightWidthPct { get; set; } = 0.40;
    }
}
