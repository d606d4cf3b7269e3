// Stand-in for the terminal's BriviVik.Modules.Model.Entities: the plot value formats of the formula engine.
namespace BriviVik.Modules.Model.Entities
{
    public enum EPlotValueFormat
    {
        FIXDOT2,
        FIXED2,
    }
}
