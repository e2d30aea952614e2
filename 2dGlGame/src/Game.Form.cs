/*
 * A borderless WinForms window that owns a Windows OpenGL device and rendering context, loads the
 * textures named by a subclass and runs the game loop until the subclass sets Win. The constructor
 * builds the context and textures and records success in IsValid. Play then hides the backing form
 * and, each frame, calls UpdatePlay with the time since the last frame, draws a black fade overlay
 * and swaps buffers; it returns Win once the fade-out has finished. The K, B and E keys capture a
 * screenshot, or a PNG frame sequence that ffmpeg joins into a video. KillGameForm releases the
 * contexts in the reverse order of their creation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Tao.OpenGl;
using System.Reflection;

namespace _2dGlGame
{
    public abstract class GameForm : Form, IDisposable
    {
        private IntPtr _DeviceContextHandle;
        private IntPtr _RenderingContextHandle;
        private Form _BackingForm;
        private int[] _Textures;

        /// <summary>
        /// While true, Play saves a numbered PNG of every frame and advances the game by a fixed 40
        /// ms instead of real time.
        /// </summary>
        private bool _IsRecordingOn;
        private long _VideoFrame;
        private const string _VideoFilePrefix = "video_";
        public SoundHelper.Sound Sound;

        public bool IsValid { get; private set; }
        public bool? Win { get; set; }
        public int[] Textures { get { return _Textures; } }
        public abstract void UpdatePlay(double elapsedSeconds);
        public abstract List<string> TextureFileNames { get; }

        /// <summary>
        /// the higher this number, the slower the fade out
        /// </summary>
        private double _FadeOut = 0.99;

        public GameForm(Form backingForm, int width, int height)
        {
            this.SetIcon();

            // Sound is created before InitialiseGameForm because that calls the subclass's
            // TextureFileNames, and LevelForm's implementation builds characters with this.Sound.
            this.Sound = new SoundHelper.Sound(new List<System.Reflection.Assembly>() { System.Reflection.Assembly.GetExecutingAssembly() });

            _BackingForm = backingForm;

            _DeviceContextHandle = IntPtr.Zero;
            _RenderingContextHandle = IntPtr.Zero;
            // On failure IsValid stays false, GL setup is skipped, and KillGameForm has already
            // hidden and closed the form.
            this.IsValid = InitialiseGameForm(width, height);

            if (this.IsValid)
            {
                ReSizeGLScene();
                InitialiseGl();
            }

            // Activation rather than keyboard focus: under a window manager Mono raises a LostFocus
            // and GotFocus pair while activating the form, which left the game minimised at start.
            this.Deactivate += new EventHandler(GameForm_LostFocus);
            this.Activated += new EventHandler(GameForm_GotFocus);

            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.GameForm_KeyDown);

            Cursor.Hide();
        }

        private void SetIcon()
        {
            System.IO.Stream iconStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("_2dGlGame.Data.Vodans.ico");
            this.Icon = new System.Drawing.Icon(iconStream);
            iconStream.Close();
        }

        protected override void Dispose(bool disposing)
        {
            this.Sound.Dispose();
            base.Dispose(disposing);
        }

        private void GameForm_GotFocus(object sender, EventArgs e)
        {
            if (this.WindowState != FormWindowState.Normal)
            {
                this.WindowState = FormWindowState.Normal;
            }
        }

        private void GameForm_LostFocus(object sender, EventArgs e)
        {
            if (this.WindowState != FormWindowState.Minimized)
            {
                this.WindowState = FormWindowState.Minimized;
            }
        }

        /// <summary>
        /// Each step needs the one before it: the device context for the pixel format, the pixel
        /// format for the rendering context, and a current rendering context for the texture
        /// uploads. The || chain stops at the first failure and tears down whatever was made.
        /// </summary>
        private bool InitialiseGameForm(int width, int height)
        {
            // Passing -1 for both sizes asks Windows to trim the process working set.
            Tao.Platform.Windows.Kernel.SetProcessWorkingSetSize(System.Diagnostics.Process.GetCurrentProcess().Handle, -1, -1);

            this.FormBorderStyle = FormBorderStyle.None;
            this.StartPosition = FormStartPosition.Manual;
            this.Width = width;
            this.Height = height;

            if (!SetDeviceContext())
            {
                return false;
            }

            Tao.Platform.Windows.Gdi.PIXELFORMATDESCRIPTOR pixelFormatDescriptor = this.CreatePixelFormatDescriptor();
            int pixelFormat;
            if (!ChoosePixelFormat(out pixelFormat, ref pixelFormatDescriptor) ||
                !Tao.Platform.Windows.Gdi.SetPixelFormat(_DeviceContextHandle, pixelFormat, ref pixelFormatDescriptor) ||
                !CreateRenderingContext() ||
                !Tao.Platform.Windows.Wgl.wglMakeCurrent(_DeviceContextHandle, _RenderingContextHandle) ||
                !LoadTextures())
            {
                KillGameForm();
                return false;
            }

            return true;
        }

        private bool SetDeviceContext()
        {
            _DeviceContextHandle = Tao.Platform.Windows.User.GetDC(this.Handle);
            if (_DeviceContextHandle == IntPtr.Zero)
            {
                KillGameForm();
                return false;
            }

            return true;
        }

        private bool ChoosePixelFormat(out int pixelFormat, ref Tao.Platform.Windows.Gdi.PIXELFORMATDESCRIPTOR pixelFormatDescriptor)
        {
            pixelFormat = Tao.Platform.Windows.Gdi.ChoosePixelFormat(_DeviceContextHandle, ref pixelFormatDescriptor);
            // ChoosePixelFormat returns 0 when no format matches the descriptor.
            return pixelFormat != 0;
        }

        private bool CreateRenderingContext()
        {
            _RenderingContextHandle = Tao.Platform.Windows.Wgl.wglCreateContext(_DeviceContextHandle);
            return _RenderingContextHandle != IntPtr.Zero;
        }

        /// <summary>
        /// Asks for a double-buffered, windowed OpenGL format with 32-bit RGBA colour and a 16-bit
        /// depth buffer; every other size and mask field is zero.
        /// </summary>
        private Tao.Platform.Windows.Gdi.PIXELFORMATDESCRIPTOR CreatePixelFormatDescriptor()
        {
            var returnValue = new Tao.Platform.Windows.Gdi.PIXELFORMATDESCRIPTOR();
            returnValue.nVersion = 1;
            returnValue.dwFlags =
                Tao.Platform.Windows.Gdi.PFD_DOUBLEBUFFER |
                Tao.Platform.Windows.Gdi.PFD_DRAW_TO_WINDOW |
                 Tao.Platform.Windows.Gdi.PFD_SUPPORT_OPENGL;

            returnValue.iPixelType = (byte)Tao.Platform.Windows.Gdi.PFD_TYPE_RGBA;
            returnValue.cColorBits = 32;
            returnValue.cRedBits = 0;
            returnValue.cRedShift = 0;
            returnValue.cGreenBits = 0;
            returnValue.cGreenShift = 0;
            returnValue.cBlueBits = 0;
            returnValue.cBlueShift = 0;
            returnValue.cAlphaBits = 0;
            returnValue.cAlphaShift = 0;
            returnValue.cAccumBits = 0;
            returnValue.cAccumRedBits = 0;
            returnValue.cAccumGreenBits = 0;
            returnValue.cAccumBlueBits = 0;
            returnValue.cAccumAlphaBits = 0;
            returnValue.cDepthBits = 16;
            returnValue.cStencilBits = 0;
            returnValue.cAuxBuffers = 0;
            returnValue.iLayerType = (byte)Tao.Platform.Windows.Gdi.PFD_MAIN_PLANE;
            returnValue.bReserved = 0;
            returnValue.dwLayerMask = 0;
            returnValue.dwVisibleMask = 0;
            returnValue.dwDamageMask = 0;

            // nSize is filled last, from the marshalled size of the struct, as the Win32
            // descriptor requires.
            returnValue.nSize = (short)System.Runtime.InteropServices.Marshal.SizeOf(returnValue);

            return returnValue;
        }

        private void ClearAnimationFiles()
        {
            // Deletes every file in the working directory whose name begins with the frame prefix,
            // including frames left by an earlier run.
            new List<string>(System.IO.Directory.GetFiles(System.IO.Directory.GetCurrentDirectory()).Where(x => System.IO.Path.GetFileName(x).StartsWith(_VideoFilePrefix)))
                .ForEach(x => System.IO.File.Delete(x));
        }

        private void CompileAnimationFilesIntoVideo()
        {
            // ffmpeg joins the frames in order at 25 a second. The video's name must not start
            // with the frame prefix, or ClearAnimationFiles deletes it too.
            System.Diagnostics.Process.Start("ffmpeg", string.Format("-y -loglevel error -framerate 25 -i {0}%06d.png -pix_fmt yuv420p recording.mp4", _VideoFilePrefix)).WaitForExit();
        }

        private void GameForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.K:
                    TakeSnapshot("snapshot.png");
                    break;
                case Keys.B:
                    // Pressing B again while recording does nothing; only the first press clears
                    // old frames and restarts numbering at zero.
                    if (!_IsRecordingOn)
                    {
                        ClearAnimationFiles();
                        _VideoFrame = 0;
                    }
                    _IsRecordingOn = true;
                    break;
                case Keys.E:
                    if (_IsRecordingOn)
                    {
                        // This waits for ffmpeg to exit, so the frames are deleted only after
                        // ffmpeg has finished with them.
                        CompileAnimationFilesIntoVideo();

                        ClearAnimationFiles();
                        _VideoFrame = 0;
                    }
                    _IsRecordingOn = false;
                    break;
            }
        }

        private bool LoadTextures()
        {
            return GlHelpers.TextureHelper.LoadPngTextures(this.TextureFileNames, new List<Assembly>()
            {
                typeof(GameForm).Assembly,
                typeof(GameMenu.Menu).Assembly,
                typeof(GlHelpers.GlShapeHelper).Assembly
            },
            out _Textures);
        }

        public virtual void ReSizeGLScene()
        {
            GlHelpers.EnvironmentHelper.General2D(this.Width, this.Height);
        }

        private void InitialiseGl()
        {
            // Modulate mode multiplies texture colours by the current glColor, which is how
            // callers tint quads. Alpha blending lets the fade overlay and transparent texture
            // areas show what lies beneath.
            Gl.glTexEnvi(Gl.GL_TEXTURE_ENV, Gl.GL_TEXTURE_ENV_MODE, Gl.GL_MODULATE);

            Gl.glEnable(Gl.GL_BLEND);
            Gl.glBlendFunc(Gl.GL_SRC_ALPHA, Gl.GL_ONE_MINUS_SRC_ALPHA);

            Gl.glClearColor(0f, 0f, 0f, 1f);
            Gl.glDisable(Gl.GL_DEPTH_TEST);
            Gl.glShadeModel(Gl.GL_SMOOTH);
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            Gl.glEnable(Gl.GL_POINT_SMOOTH);
            Gl.glEnable(Gl.GL_LINE_SMOOTH);
        }

        public void BindTexture(int texture)
        {
            // The index is a position in TextureFileNames; the subclasses rely on _Textures
            // holding the GL texture names in that same order when they look textures up with
            // IndexOf.
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, _Textures[texture]);
        }

        public int GetTextureByIndex(int textureIndex)
        {
            return _Textures[textureIndex];
        }

        private void TakeSnapshot(string fileName)
        {
            // Copies the screen area under the form rather than reading the GL buffer, so anything
            // covering the window is captured too.
            using var g = this.CreateGraphics();
            var scr = Size;
            using var b = new System.Drawing.Bitmap(scr.Width, scr.Height, g);
            using var gt = System.Drawing.Graphics.FromImage(b);

            gt.CopyFromScreen(Location.X, Location.Y, 0, 0, scr);

            b.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// This just gets an image of the game form
        /// </summary>
        public void TakePicture(string fileName)
        {
            // Renders a single frame as if one second had passed, shows it, captures the form's
            // screen area to a PNG and then closes the form.
            this.Show();
            this.Focus();
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);

            UpdatePlay(1d);
            Tao.Platform.Windows.Gdi.SwapBuffers(_DeviceContextHandle);

            using var g = this.CreateGraphics();
            var scr = Size;
            using var b = new System.Drawing.Bitmap(scr.Width, scr.Height, g);
            using var gt = System.Drawing.Graphics.FromImage(b);

            gt.CopyFromScreen(Location.X, Location.Y, 0, 0, scr);

            b.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);

            this.Close();
        }

        public bool Play()
        {
            this.Show();
            this.TopMost = true;

            this.Focus();
            Tao.Platform.Windows.Gdi.SwapBuffers(_DeviceContextHandle);
            if (_BackingForm != null)
            {
                _BackingForm.Hide();
            }

            // Hiding the backing form can take the keyboard focus from this form, so the pending
            // messages run first and the focus is given back.
            Application.DoEvents();
            this.Focus();

            DateTime dateLastUpdate = DateTime.Now;
            var elapsed = new TimeSpan(0L);
            // The loop ends only when Win is set and the fade has reached 1, so Win is never null
            // at the return. _FadeOut starts at 0.99 and is the alpha of a screen-wide black
            // overlay. While Win is null it falls by one unit per second, about 60 frames at 16 ms
            // each, to reveal the level. Once Win is set it rises by a third of the elapsed time,
            // so a fade-out from 0 takes about three seconds.
            while (this.Win == null || this._FadeOut < 1d)
            {
                Application.DoEvents();
                Gl.glLoadIdentity();
                var dateNow = DateTime.Now;

                elapsed = dateNow - dateLastUpdate;

                if (_IsRecordingOn)
                {
                    // Frame 7 is saved as video_000007.png, matching the %06d pattern that ffmpeg
                    // reads.
                    TakeSnapshot(string.Format("{0}{1}.png", _VideoFilePrefix, _VideoFrame.ToString().PadLeft(6, '0')));

                    //25 frames/sec = 1000 / 25 = 40
                    elapsed = new TimeSpan(0, 0, 0, 0, 40);

                    _VideoFrame++;
                }

                Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);

                UpdatePlay(elapsed.TotalSeconds);
                if (_FadeOut > 0d)
                {
                    GlHelpers.GlShapeHelper.DrawScreenOverlay(this.Width, this.Height, 0d, 0d, 0d, _FadeOut);
                }

                if (this.Win == null)
                {
                    if (_FadeOut > 0d)
                    {
                        _FadeOut -= elapsed.TotalSeconds;

                        if (_FadeOut < 0d)
                        {
                            _FadeOut = 0d;
                        }
                    }
                }
                else
                {
                    _FadeOut += elapsed.TotalSeconds / 3;
                }

                // Time is measured from the start of the previous iteration, so drawing and
                // capture time is counted in the next step.
                dateLastUpdate = dateNow;
                Tao.Platform.Windows.Gdi.SwapBuffers(_DeviceContextHandle);
                GC.Collect();
            }

            if (_BackingForm != null)
            {
                _BackingForm.Show();
            }
            return this.Win.Value;
        }

        /// <summary>
        /// Explicit IDisposable implementation: it frees the GL contexts and restores the backing
        /// form before the normal Form disposal, which in turn disposes Sound.
        /// </summary>
        void IDisposable.Dispose()
        {
            KillGameForm();

            if (_BackingForm != null)
            {
                _BackingForm.WindowState = FormWindowState.Normal;
            }

            this.Dispose();
        }

        /// <summary>
        /// The rendering context is deleted before the device context it was made current on is
        /// released.
        /// </summary>
        private void KillGameForm()
        {
            DeleteRenderingContext();

            ReleaseDeviceContext();

            this.Hide();

            //sometimes the code gets more or less hung at this point
            this.Close(); //<- so bludgeoning it
        }

        private void DeleteRenderingContext()
        {
            if (_RenderingContextHandle != IntPtr.Zero)
            {
                // The context is detached from the thread first so it is not current when deleted.
                Tao.Platform.Windows.Wgl.wglMakeCurrent(IntPtr.Zero, IntPtr.Zero);
                Tao.Platform.Windows.Wgl.wglDeleteContext(_RenderingContextHandle);
                _RenderingContextHandle = IntPtr.Zero;
            }
        }

        private void ReleaseDeviceContext()
        {
            if (_DeviceContextHandle != IntPtr.Zero)
            {
                if (this.Handle != IntPtr.Zero)
                {
                    Tao.Platform.Windows.User.ReleaseDC(this.Handle, _DeviceContextHandle);
                }
                _DeviceContextHandle = IntPtr.Zero;
            }
        }
    }
}
