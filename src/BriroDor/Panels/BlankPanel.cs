namespace BriroDor.Panels
{
    /// <summary>
    /// An empty panel, for menu entries that have no page of their own.
    /// </summary>
    internal class BlankPanel : OSCPanels
    {
        protected override void CreatePanel()
        {
        }
    }
}
