using System.Drawing;

namespace BriroDor
{
	internal delegate void DelegateFont(Font font);
	internal delegate void DelegateGeneric();
    internal delegate void DelegateSB(string s, bool b);
    internal delegate void DelegateSS(string s1, string s2);
    internal delegate void DelegateInt(int i);   
    internal delegate void DelegateString(string s);
    internal delegate void DelegateLSS(long l, string s1, string s2);
    internal delegate void DelegateSSI(string s1, string s2, int i);
    internal delegate void DelegateISB(int i, string s, bool b);
    internal delegate void DelegateToggle(bool bEnable);
}
