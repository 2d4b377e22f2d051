namespace BriroDor
{
    /// <summary>
    /// The filtering agent's licence states; its third state, 2 (unknown), is neither of these.
    /// </summary>
    internal static class BrowserControl
    {
        public enum E_LICENSE_STATUS
        {
            LICENSE_STATUS_INVALID = 0,
            LICENSE_STATUS_VALID = 1
        }
    }
}
