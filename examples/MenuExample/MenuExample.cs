/*
 * The key handler only moves an index into the menu's texture list. Each frame, UpdatePlay hands
 * the name at that index to Menu.Show, so a key press shows up on the next frame.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace MenuExample
{
    /// <summary>
    /// Shows GameMenu.Menu in a game window: Left and Right change the large item, Escape closes.
    /// </summary>
    public class MenuForm : _2dGlGame.GameForm
    {
        private GameMenu.Menu _Menu;
        private int _CurrentItem = 2;

        public MenuForm(int width, int height) : base(null, width, height)
        {
            _Menu = new GameMenu.Menu(Textures, TextureFileNames);
            KeyDown += MenuForm_KeyDown;
        }

        private void MenuForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Level images start at index 2, after the controls and the shadow.
            var levelCount = TextureFileNames.Count - 2;
            switch (e.KeyCode)
            {
                case Keys.Left:
                    // Adding levelCount - 1 rather than subtracting 1 keeps the left operand of %
                    // non-negative; with 12 levels, Left from index 2 gives 2 + 11 % 12 = 13, the
                    // last image.
                    _CurrentItem = 2 + (_CurrentItem - 2 + levelCount - 1) % levelCount;
                    break;
                case Keys.Right:
                    // Worked: Right from 13 gives 2 + 12 % 12 = 2, back to the first level image.
                    _CurrentItem = 2 + (_CurrentItem - 2 + 1) % levelCount;
                    break;
                case Keys.Escape:
                    Win = false;
                    break;
            }
        }

        public override List<string> TextureFileNames
        {
            get { return GameMenu.Menu.TextureFiles; }
        }

        public override void UpdatePlay(double elapsedSeconds)
        {
            _Menu.Show(TextureFileNames[_CurrentItem], Textures, TextureFileNames, elapsedSeconds, Width, Height);
        }

        [System.STAThread]
        public static void Main()
        {
            var screen = Screen.PrimaryScreen.Bounds;
            using (var menuForm = new MenuForm(screen.Width, screen.Height))
            {
                // Play runs only when the window set itself up; the using block disposes the
                // window either way.
                if (menuForm.IsValid)
                {
                    menuForm.Play();
                }
            }
        }
    }
}
