using System.Windows;

namespace LordaTra
{
    // Lets the other windows tell the main window (Window1) about device events.
    static class AppEvents
    {
        // A window owned, directly or through other windows, by Window1 has connected a device
        // (Window6 -> Window3 -> Window1): show Window1 as connected.
        public static void SignalAppConnect(Window window)
        {
            while (!(window is Window1))
            {
                window = window.Owner;
            }
            ((Window1)window).NowConnected();
        }
    }
}
