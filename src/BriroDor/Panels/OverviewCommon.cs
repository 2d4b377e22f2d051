namespace BriroDor.Panels
{
    /// <summary>
    /// Base of the overview panels.
    /// </summary>
    internal abstract class OverviewCommon : OSCPanels
    {
    }
}
