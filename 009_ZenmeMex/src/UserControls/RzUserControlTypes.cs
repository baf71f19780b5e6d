/*
 * Declares a factory callback returning visual content, a sharing-click callback carrying the
 * chosen share type, and the modes of a stats widget.
 */
using System.Windows.Media;
using Ixtelin.Sharing.UI;

namespace ZenmeMex.UserControls
{
    public delegate Visual CreateContentFunction();

    public delegate void SharingItemClickDelegate(RzSharingTypes sharetype);

    public enum StatsWidgetMode
    {
        Profile = 0,
        Macro = 1,
        MouseClick = 2,
        Distance = 3,
        KeystrokeDistance = 4,
        MouseWheel = 5,
        Keystroke = 6,
        Keymaps = 7,
    }
}
