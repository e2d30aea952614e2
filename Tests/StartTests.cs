using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using _2dGlGame;
using Xunit;

namespace GameTests
{
    public class StartTests
    {
        private static void PressKey(string key)
        {
            Process.Start(new ProcessStartInfo("xdotool", "key " + key) { UseShellExecute = false }).WaitForExit();
        }

        private static Color ScreenPixel(int x, int y)
        {
            using (var screen = new Bitmap(1, 1))
            using (var graphics = Graphics.FromImage(screen))
            {
                graphics.CopyFromScreen(x, y, 0, 0, new Size(1, 1));
                return screen.GetPixel(0, 0);
            }
        }

        [Fact]
        public void TheGameShowsTheSplashThenTheMenuAndEscapeOnTheMenuQuits()
        {
            var bounds = Screen.PrimaryScreen.Bounds;
            var start = new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "2dGlGame.exe")) { UseShellExecute = false, RedirectStandardError = true };
            using (var game = Process.Start(start))
            {
                game.ErrorDataReceived += (sender, e) => { };
                game.BeginErrorReadLine();
                Thread.Sleep(3000);
                // The logo in the middle of the black screen.
                Assert.Equal(Color.White.ToArgb(), ScreenPixel(bounds.Width / 2, bounds.Height / 2).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), ScreenPixel(5, 5).ToArgb());

                // Escape ends the splash early; Escape on the menu quits, both after a fade.
                PressKey("Escape");
                Thread.Sleep(5500);
                // The menu's dark bar along the top; the splash alone would still be black here.
                Assert.False(game.HasExited);
                Assert.InRange(ScreenPixel(5, 5).R, 30, 60);
                PressKey("Escape");
                Assert.True(game.WaitForExit(15000));
                Assert.Equal(0, game.ExitCode);
            }
        }

        [Fact]
        public void TheSplashEndsByItselfWhenItsTimeRunsOut()
        {
            using (var splash = new SplashGameForm(null, 320, 240, 0.5))
            {
                var stopwatch = Stopwatch.StartNew();
                Assert.True(splash.Play());
                // Half a second of logo, then the fade from where the fade-in had got to.
                Assert.InRange(stopwatch.Elapsed.TotalSeconds, 2, 8);
            }
        }
    }
}
