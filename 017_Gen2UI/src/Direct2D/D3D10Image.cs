using System;
using System.Windows.Interop;
using Microsoft.WindowsAPICodePack.DirectX.Direct3D10;

namespace Direct2D
{
    /// <summary>
    /// The image source Direct2DControl draws into: a D3DImage whose back buffer is a Direct3D 10
    /// texture. With the plain DirectX stand-in there is no shared surface to hand over, so the
    /// back buffer stays empty.
    /// </summary>
    public class D3D10Image : D3DImage
    {
        public void SetBackBuffer(Texture2D texture)
        {
            SetBackBuffer(D3DResourceType.IDirect3DSurface9, IntPtr.Zero);
        }
    }
}
