// Stand-in for Windows' platform layer (Tao.Platform.Windows over kernel32, user32, gdi32 and WGL),
// with only the members GameForm calls. Windows is the host these machines lack: the OpenGL
// context is made over GLX on the X11 window that Mono's Windows Forms creates, whose id is the
// form's Handle. A "device context" here is that window id.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Tao.Platform.X11;

namespace Tao.Platform.Windows
{
    public static class Kernel
    {
        /// <summary>
        /// Linux has no working set to trim, so there is nothing to do.
        /// </summary>
        public static bool SetProcessWorkingSetSize(IntPtr process, int minimumWorkingSetSize, int maximumWorkingSetSize)
        {
            return true;
        }
    }

    public static class User
    {
        public static IntPtr GetDC(IntPtr windowHandle)
        {
            return Gdi.Display == IntPtr.Zero ? IntPtr.Zero : windowHandle;
        }

        public static int ReleaseDC(IntPtr windowHandle, IntPtr deviceContext)
        {
            return 1;
        }
    }

    public static class Gdi
    {
        public const int PFD_DOUBLEBUFFER = 0x00000001;
        public const int PFD_DRAW_TO_WINDOW = 0x00000004;
        public const int PFD_SUPPORT_OPENGL = 0x00000020;
        public const int PFD_TYPE_RGBA = 0;
        public const int PFD_MAIN_PLANE = 0;

        [StructLayout(LayoutKind.Sequential)]
        public struct PIXELFORMATDESCRIPTOR
        {
            public short nSize;
            public short nVersion;
            public int dwFlags;
            public byte iPixelType;
            public byte cColorBits;
            public byte cRedBits;
            public byte cRedShift;
            public byte cGreenBits;
            public byte cGreenShift;
            public byte cBlueBits;
            public byte cBlueShift;
            public byte cAlphaBits;
            public byte cAlphaShift;
            public byte cAccumBits;
            public byte cAccumRedBits;
            public byte cAccumGreenBits;
            public byte cAccumBlueBits;
            public byte cAccumAlphaBits;
            public byte cDepthBits;
            public byte cStencilBits;
            public byte cAuxBuffers;
            public byte iLayerType;
            public byte bReserved;
            public int dwLayerMask;
            public int dwVisibleMask;
            public int dwDamageMask;
        }

        [DllImport("libX11.so.6")]
        private static extern IntPtr XOpenDisplay(IntPtr displayName);

        [DllImport("libX11.so.6")]
        private static extern int XDefaultScreen(IntPtr display);

        private static IntPtr _Display;
        /// <summary>
        /// One connection to the X server named by DISPLAY, opened on first use.
        /// </summary>
        internal static IntPtr Display
        {
            get
            {
                if (_Display == IntPtr.Zero)
                {
                    _Display = XOpenDisplay(IntPtr.Zero);
                }
                return _Display;
            }
        }

        /// <summary>
        /// Pixel format n is the GLX visual at n - 1; each window keeps the format set on it.
        /// </summary>
        internal static readonly List<IntPtr> Visuals = new List<IntPtr>();
        internal static readonly Dictionary<IntPtr, int> WindowFormats = new Dictionary<IntPtr, int>();

        /// <summary>
        /// Asks GLX for a visual with what the descriptor asks: RGBA, double buffering and its
        /// depth bits. Returns 0 when there is none.
        /// </summary>
        public static int ChoosePixelFormat(IntPtr deviceContext, ref PIXELFORMATDESCRIPTOR pixelFormatDescriptor)
        {
            var attributes = new List<int>();
            if (pixelFormatDescriptor.iPixelType == PFD_TYPE_RGBA)
            {
                attributes.Add(Glx.GLX_RGBA);
            }
            if ((pixelFormatDescriptor.dwFlags & PFD_DOUBLEBUFFER) != 0)
            {
                attributes.Add(Glx.GLX_DOUBLEBUFFER);
            }
            attributes.AddRange(new[] { Glx.GLX_DEPTH_SIZE, pixelFormatDescriptor.cDepthBits, 0 });

            var visual = Glx.glXChooseVisual(Display, XDefaultScreen(Display), attributes.ToArray());
            if (visual == IntPtr.Zero)
            {
                return 0;
            }
            Visuals.Add(visual);
            return Visuals.Count;
        }

        public static bool SetPixelFormat(IntPtr deviceContext, int pixelFormat, ref PIXELFORMATDESCRIPTOR pixelFormatDescriptor)
        {
            if (pixelFormat < 1 || pixelFormat > Visuals.Count)
            {
                return false;
            }
            WindowFormats[deviceContext] = pixelFormat;
            return true;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct XWindowAttributes
        {
            public int x, y, width, height, border_width, depth;
            public IntPtr visual, root;
            public int c_class, bit_gravity, win_gravity, backing_store;
            public IntPtr backing_planes, backing_pixel;
            public int save_under;
            public IntPtr colormap;
            public int map_installed, map_state;
            public IntPtr all_event_masks, your_event_mask, do_not_propagate_mask;
            public int override_redirect;
            public IntPtr screen;
        }

        [DllImport("libX11.so.6")]
        private static extern int XGetWindowAttributes(IntPtr display, IntPtr window, out XWindowAttributes attributes);

        private const int IsViewable = 2;
        private static readonly HashSet<IntPtr> SwappedWindows = new HashSet<IntPtr>();

        /// <summary>
        /// On Windows a shown window is on screen at once. Under X the window manager maps it a
        /// little later, and a frame swapped before that is lost, so the first swap of each window
        /// waits, two seconds at most, until the window can be seen. It pumps the forms' messages
        /// meanwhile, which also sends Windows Forms' own map request to the X server.
        /// </summary>
        public static bool SwapBuffers(IntPtr deviceContext)
        {
            if (SwappedWindows.Add(deviceContext))
            {
                var giveUp = DateTime.Now.AddSeconds(2);
                XWindowAttributes attributes;
                while ((XGetWindowAttributes(Display, deviceContext, out attributes) == 0 || attributes.map_state != IsViewable) && DateTime.Now < giveUp)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
            }
            Glx.glXSwapBuffers(Display, deviceContext);
            return true;
        }
    }

    public static class Wgl
    {
        public static IntPtr wglCreateContext(IntPtr deviceContext)
        {
            int pixelFormat;
            if (!Gdi.WindowFormats.TryGetValue(deviceContext, out pixelFormat))
            {
                return IntPtr.Zero;
            }
            return Glx.glXCreateContext(Gdi.Display, Gdi.Visuals[pixelFormat - 1], IntPtr.Zero, true);
        }

        /// <summary>
        /// Zero for both releases the current context.
        /// </summary>
        public static bool wglMakeCurrent(IntPtr deviceContext, IntPtr renderingContext)
        {
            return Glx.glXMakeCurrent(Gdi.Display, deviceContext, renderingContext);
        }

        public static bool wglDeleteContext(IntPtr renderingContext)
        {
            Glx.glXDestroyContext(Gdi.Display, renderingContext);
            return true;
        }
    }
}
