// Stand-in for the Windows API Code Pack core assembly (Microsoft.WindowsAPICodePack):
// PowerManager as the controller uses it. The monitor is reported on and the change event never
// fires, so the backlight-off-when-idle handling stays idle. Plain .NET, loads on Mono.
using System;

namespace Microsoft.WindowsAPICodePack.ApplicationServices
{
    public static class PowerManager
    {
        public static bool IsMonitorOn { get { return true; } }

        public static event EventHandler IsMonitorOnChanged
        {
            add { }
            remove { }
        }
    }
}
