/*
 * Checks the order of GameMenu.Menu's texture list and how Show lays out the current item and the
 * row of level images. It draws into a real window and reads the pixels back.
 */
using System.Collections.Generic;
using System.Linq;
using Tao.OpenGl;
using Xunit;

namespace GameTests
{
    public class GameMenuTests
    {
        /// <summary>
        /// The host's part: a game window with the menu's textures loaded.
        /// </summary>
        private class MenuHost : _2dGlGame.GameForm
        {
            public MenuHost() : base(null, 640, 480) { }
            /// <summary>
            /// The host hands out the menu's own list, so the Textures and TextureFileNames passed
            /// to the menu line up; the empty UpdatePlay means only the test draws.
            /// </summary>
            public override List<string> TextureFileNames { get { return GameMenu.Menu.TextureFiles; } }
            public override void UpdatePlay(double elapsedSeconds) { }
        }

        [Fact]
        public void TheControlsAndShadowComeFirstThenTheLevelImagesInOrder()
        {
            var expected = new[] { "Controls.png", "Shadow.png" }
                .Concat(Enumerable.Range(1, 12).Select(i => string.Format("level{0:00}screen.png", i)));
            Assert.Equal(expected, GameMenu.Menu.TextureFiles);
        }

        [Fact]
        public void ShowDrawsTheCurrentItemLargeAndLeavesItOutOfTheRow()
        {
            using (var host = new MenuHost())
            {
                var menu = new GameMenu.Menu(host.Textures, host.TextureFileNames);
                // On a 640-wide window the row slot of level05screen.png is centred near x 109.
                foreach (var current in new[] { "level05screen.png", "level01screen.png" })
                {
                    Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);
                    menu.Show(current, host.Textures, host.TextureFileNames, 0.04, 640, 480);
                    Assert.Equal(new byte[] { 255, 255, 255 }, Game.Pixel(320, 240));
                    Assert.Equal(new byte[] { 255, 255, 255 }, Game.Pixel(320, 96));
                    // Pixel (100, 200) lies in the row slot for level05screen.png: it is dark when
                    // that image is current and left out of the row, and lit when
                    // level01screen.png is current and level05 sits in the row.
                    Assert.Equal(current == "level05screen.png" ? 0 : 255, Game.Pixel(100, 200)[0]);
                }
            }
        }
    }
}
