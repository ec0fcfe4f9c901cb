using System.Runtime.InteropServices;

namespace Gen2Core
{
    /// <summary>
    /// Moves the mouse pointer by a relative amount (Windows user32), as a user's small move would.
    /// </summary>
    public static class VirtualMouse
    {
        const uint MOUSEEVENTF_MOVE = 0x0001;

        [DllImport("user32.dll")]
        static extern void mouse_event(uint dwFlags, int dx, int dy, uint dwData, System.UIntPtr dwExtraInfo);

        public static void Move(int dx, int dy)
        {
            mouse_event(MOUSEEVENTF_MOVE, dx, dy, 0, System.UIntPtr.Zero);
        }
    }
}
