/*
 * Starts the game full screen. It waits for non-zero screen bounds, covers the desktop with a
 * black borderless form, then shows a splash form followed by a loop of menu and level forms sized
 * to the screen. Each form is played and disposed in turn through ShowGameForm, and the menu's Win
 * result decides whether another level follows.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using _2dGlGame;
using _2dGlGame.Level;

namespace _2dGlGame
{
    static class Program
    {
        [STAThread]
        public static void Main(string[] commandLineArguments)
        {
            //get screen bounds
            var screen = Screen.FromHandle(Process.GetCurrentProcess().Handle).Bounds;
            while (screen.Width == 0)
            {
                screen = Screen.FromHandle(Process.GetCurrentProcess().Handle).Bounds;
            }
            //show background while loading
            Form backingForm = ShowBackingForm(screen.Width, screen.Height);


            BeginGame(backingForm, screen.Width, screen.Height);
        }


        private static Form ShowBackingForm(int width, int height)
        {
            //create a new full screen form that is black, as a backing form.  this is necessary to block the desktop before anything is loaded.
            Form backingForm = new Form
            {
                BackColor = Color.Black,
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.Manual,
                Width = width,
                Height = height
            };
            backingForm.Show();
            backingForm.Focus();
            return backingForm;
        }

        private static void BeginGame(Form backingForm, int width, int height)
        {
            ShowGameForm(new SplashGameForm(backingForm, width, height, 4));
            var continueGame = true;
            var level = 1;
            while (continueGame)
            {
                // The menu opens at the last level played and reports the chosen level; a null or
                // false Win ends the loop.
                var gameMenu = new CentrifugeMenu(backingForm, width, height, level);
                ShowGameForm(gameMenu);
                continueGame = gameMenu.Win ?? false;
                if (continueGame)
                {
                    level = gameMenu.Level;
                    // Level files use two-digit numbers, so level 3 loads Level03.png.
                    ShowGameForm(new LevelForm(backingForm, width, height, string.Format("Level{0}.png", level.ToString().PadLeft(2,'0')), level, 1, "Track09.ogg"));
                }
            }

        }

        /// <summary>
        /// Play runs only for a valid form; the form is disposed either way, and a garbage
        /// collection is forced before the next one.
        /// </summary>
        private static bool ShowGameForm(GameForm gameForm)
        {
            var win = false;
            using (gameForm)
            {
                if (gameForm.IsValid)
                {
                    win = gameForm.Play();
                }
            }
            GC.Collect();
            return win;
        }

    }
}
