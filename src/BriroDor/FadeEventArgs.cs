/*
 * Tells OnFade listeners whether the fade-in (true) or the fade-out finished.
 */
using System;

namespace BriroDor
{
    public class FadeEventArgs : EventArgs
    {
        public bool bFadedIn;

        public FadeEventArgs(bool fadedIn)
        {
            bFadedIn = fadedIn;
        }
    }
}
