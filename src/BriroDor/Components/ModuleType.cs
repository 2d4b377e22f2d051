/*
 * Seven module identifiers, numbered 0 to 6 in declaration order.
 */
using System.Windows.Forms;

using BriroDor;

namespace BriroDor.Components
{
    public enum ModuleType
    {
        AV,
        AS,
        FW,
        P2P,
        WL,
        BL,
        ML
    }
}
