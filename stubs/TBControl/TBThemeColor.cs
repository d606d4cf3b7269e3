// Stand-in for the terminal's TBControl.Core: the theme colour table (only named by an alias here).
namespace TBControl.Core
{
    public static class TBThemeColor
    {
    }
}
