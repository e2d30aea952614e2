using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Tao.OpenGl;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}

namespace GameTests
{
    /// <summary>
    /// Before any test: user data, snapshots and videos go to a temporary folder, never the real
    /// home, and OpenAL Soft plays into a WAV file there, since these machines have no sound card.
    /// </summary>
    internal static class TestEnvironment
    {
        public static string Folder { get; private set; }

        [ModuleInitializer]
        internal static void Initialise()
        {
            Folder = Path.Combine(Path.GetTempPath(), "2dGlGameTests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Folder);
            var openAlConfig = Path.Combine(Folder, "alsoft.conf");
            File.WriteAllText(openAlConfig, string.Format("drivers = wave\n[wave]\nfile = {0}\n", Path.Combine(Folder, "sound.wav")));
            Environment.SetEnvironmentVariable("ALSOFT_CONF", openAlConfig);
            Directory.SetCurrentDirectory(Folder);
        }

        public static string UserDataFile
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "vodans.dat"); }
        }
    }

    /// <summary>
    /// Raises a form's input events, so every handler the program hooked on them runs.
    /// </summary>
    internal static class Input
    {
        private static void Raise(Control control, string method, EventArgs e)
        {
            typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
        }

        public static void Key(Control control, Keys key)
        {
            Raise(control, "OnKeyDown", new KeyEventArgs(key));
            Raise(control, "OnKeyUp", new KeyEventArgs(key));
        }

        public static void Move(Control control, double x, double y)
        {
            Raise(control, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, (int)x, (int)y, 0));
        }

        public static void Click(Control control, double x, double y)
        {
            Move(control, x, y);
            Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, (int)x, (int)y, 0));
            Raise(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, (int)x, (int)y, 0));
        }

        public static void Focus(Control control, bool gained)
        {
            Raise(control, gained ? "OnGotFocus" : "OnLostFocus", EventArgs.Empty);
        }
    }

    internal static class Game
    {
        /// <summary>
        /// Draws frames of a fixed length, as Play does while recording.
        /// </summary>
        public static void Frames(_2dGlGame.GameForm form, double seconds, Func<bool> until = null)
        {
            for (var time = 0d; time < seconds && (until == null || !until()); time += 0.04)
            {
                form.UpdatePlay(0.04);
            }
        }

        /// <summary>
        /// The colour drawn so far at a pixel counted from the bottom-left, as red, green, blue.
        /// </summary>
        public static byte[] Pixel(int x, int y)
        {
            var rgba = new byte[4];
            Gl.glReadPixels(x, y, 1, 1, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, rgba);
            return rgba.Take(3).ToArray();
        }

        /// <summary>
        /// OpenAL source of each sound played so far, by file name.
        /// </summary>
        public static Dictionary<string, int> Sounds(SoundHelper.Sound sound)
        {
            return (Dictionary<string, int>)typeof(SoundHelper.Sound).GetField("_SoundDictionary", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(sound);
        }
    }
}
