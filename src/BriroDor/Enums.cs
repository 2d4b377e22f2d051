/*
 * RotationType values are +1 and -1, so casting one to int gives a direction sign;
 * TextDisplayModes is a flag set in which Both equals Percentage | Text (1 | 2 = 3).
 */
using System;

namespace BriroDor
{
    public enum RotationType
    {
        Clockwise = 1,
        CounterClockwise = -1
    }

    [Flags]
    public enum TextDisplayModes
    {
        None = 0,
        Percentage = 1,
        Text = 2,
        Both = 3
    }
}

namespace BriroDor
{
    internal static class Enums
    {
        /// <summary>
        /// Return codes of the ESE service's update commands.
        /// </summary>
        public enum ESEReturnCodes
        {
            Success = 0,
            UpdateCheckFail = 50,
            UpdateInstallFail = 51,
            /// <summary>
            /// Takes its value from an ESE constant; if that equaled 0, 50 or 51, two members would
            /// share one value and could not be told apart.
            /// </summary>
            UpToDate = (int)Components.ESE.ESE_G_UPTODATE,
            UpdateAlreadyStarted = (int)Components.ESE.ESE_G_UPDATEALREADYSTARTED,
            Unlicensed = (int)Components.ESE.ESE_G_LICENSEINVALID
        }
    }
}
