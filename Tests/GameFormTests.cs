/*
 * Checks the GameForm features a player reaches through keys and window focus, with the splash
 * screen as a small real window: K saves a snapshot, TakePicture draws once and saves, B records
 * frames that E turns into a video, and losing focus minimises the window. The tests read the
 * files written to the working directory, and the video test runs ffprobe, which must be on the
 * path.
 */
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using _2dGlGame;
using Xunit;

namespace GameTests
{
    public class GameFormTests
    {
        /// <summary>
        /// Runs the message loop for the given time so that activation and resize messages reach
        /// the forms; the 10 ms sleep stops the loop from spinning.
        /// </summary>
        private static void Pump(double seconds)
        {
            var stopwatch = Stopwatch.StartNew();
            while (stopwatch.Elapsed.TotalSeconds < seconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void KSavesASnapshotOfTheWindow()
        {
            // The old file is deleted first so that one left from an earlier run cannot pass the
            // test.
            File.Delete("snapshot.png");
            using (var splash = new SplashGameForm(null, 320, 240, 4))
            {
                splash.Show();
                Input.Key(splash, Keys.K);
            }
            using (var snapshot = new Bitmap("snapshot.png"))
            {
                Assert.Equal(new Size(320, 240), snapshot.Size);
            }
        }

        [Fact]
        public void TakePictureDrawsOneFrameAndSavesIt()
        {
            var splash = new SplashGameForm(null, 320, 240, 4);
            splash.TakePicture("picture.png");
            // TakePicture disposes the form itself, so no using block wraps it.
            Assert.True(splash.IsDisposed);
            using (var picture = new Bitmap("picture.png"))
            {
                // The logo in the middle of a black window.
                Assert.Equal(Color.White.ToArgb(), picture.GetPixel(160, 120).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), picture.GetPixel(5, 5).ToArgb());
            }
        }

        [Fact]
        public void BRecordsFramesAndECompilesThemIntoOneVideo()
        {
            File.Delete("recording.mp4");
            using (var splash = new SplashGameForm(null, 320, 240, 1))
            {
                Input.Key(splash, Keys.B);
                splash.Play();
                var frames = Directory.GetFiles(".", "video_*.png").Length;
                Assert.True(frames > 25);

                Input.Key(splash, Keys.E);
                // E removes the frame images once the video is made, so no file matching video_*
                // is left.
                Assert.Empty(Directory.GetFiles(".", "video_*"));
                var probe = Process.Start(new ProcessStartInfo("ffprobe", "-v error -show_entries format=duration -of csv=p=0 recording.mp4") { UseShellExecute = false, RedirectStandardOutput = true });
                // The number is parsed with the invariant culture to match ffprobe's dot decimal;
                // the check below compares at one decimal place, so 60 frames, for example, must
                // give about 2.4 seconds.
                var duration = double.Parse(probe.StandardOutput.ReadToEnd(), System.Globalization.CultureInfo.InvariantCulture);
                // 25 frames a second of game time.
                Assert.Equal(frames / 25d, duration, 1);
            }
        }

        [Fact]
        public void LosingFocusMinimisesTheWindowAndGettingItBackRestoresIt()
        {
            using (var splash = new SplashGameForm(null, 320, 240, 4))
            using (var other = new Form())
            {
                splash.Show();
                Pump(1);
                Assert.Equal(FormWindowState.Normal, splash.WindowState);
                other.Show();
                other.Activate();
                Pump(1);
                Assert.Equal(FormWindowState.Minimized, splash.WindowState);

                other.Hide();
                splash.Activate();
                Pump(1);
                Assert.Equal(FormWindowState.Normal, splash.WindowState);
            }
        }
    }
}
