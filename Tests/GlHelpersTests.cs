/*
 * Tests the GlHelpers functions one at a time: sprite-sheet coordinates, drawing words from a font
 * sheet, two-coloured lines, finding embedded images, quad rectangles with mouse hit tests, and
 * the map colours that become level items. The drawing tests open a splash window to get an OpenGL
 * context, clear it, and read pixels back with Game.Pixel, whose Y counts from the bottom.
 */
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Reflection;
using _2dGlGame;
using _2dGlGame.Level;
using GlHelpers;
using Tao.OpenGl;
using Xunit;

namespace GameTests
{
    public class GlHelpersTests
    {
        [Fact]
        public void FramesAreCountedAlongRowsOfTheSheetFromItsTop()
        {
            float x0, x1, y0, y1;
            // Worked: frame 31 on a sheet 15 across and 8 down is column 31 % 15 = 1 and row 31 /
            // 15 = 2 from the top, which gives x from 1/15 to 2/15 and y from 1 - 3/8 = 0.625 to 1
            // - 2/8 = 0.75.
            TextureHelper.GetTextureCoordinates(31, 15, 8, out x0, out x1, out y0, out y1);
            Assert.Equal(1f / 15, x0, 5);
            Assert.Equal(2f / 15, x1, 5);
            Assert.Equal(0.625f, y0, 5);
            Assert.Equal(0.75f, y1, 5);
            // The first row is the top of the image, not beyond it.
            TextureHelper.GetTextureCoordinates(0, 8, 6, out x0, out x1, out y0, out y1);
            Assert.Equal(5f / 6, y0, 5);
            Assert.Equal(1f, y1, 5);
        }

        [Fact]
        public void AWordIsDrawnFromEachCharactersCellOfTheFontSheet()
        {
            using (var splash = new SplashGameForm(null, 640, 480, 4))
            using (var sheet = new Bitmap(15, 8))
            {
                // One pixel a cell of the 15 by 8 sheet, its red the cell number times two.
                for (var cell = 0; cell < 120; cell++)
                {
                    // The largest red is 119 * 2 = 238, which fits in a byte, so every cell's
                    // pixel is distinct.
                    sheet.SetPixel(cell % 15, cell / 15, Color.FromArgb(cell * 2, 0, 0));
                }
                var font = new int[1];
                Gl.glGenTextures(1, font);
                Gl.glBindTexture(Gl.GL_TEXTURE_2D, font[0]);
                // Nearest filtering makes each sample return one cell's exact pixel rather than a
                // blend of its neighbours.
                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_NEAREST);
                Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_NEAREST);
                var data = TextureHelper.GetRgbaBitmapDataFromBitmap(sheet);
                Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, 15, 8, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, data.Scan0);
                // GetRgbaBitmapDataFromBitmap leaves the bits locked, so they are unlocked only
                // after glTexImage2D has copied them.
                sheet.UnlockBits(data);

                // Characters 640/42.8 wide and 480/19.2 high; the first is centred half the word's
                // width left of x 320.
                Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);
                WordHelper.ShowWord(font[0], "wxy", 640, 480, 320, 100, 1, 1, 1, 1, 1);
                // Worked: a character is about 14.95 pixels wide, so the three centres fall near
                // 297.6, 312.6 and 327.6; halving the red read there gives back the cell numbers.
                Assert.Equal(new[] { 85, 86, 87 }, new[] { 298, 313, 328 }.Select(x => Game.Pixel(x, 112)[0] / 2));
            }
        }

        [Fact]
        public void AHalfAndHalfLineIsAsLongAsAskedAndChangesColourAtItsPortion()
        {
            using (var splash = new SplashGameForm(null, 640, 480, 4))
            {
                // 200 pixels about x 320, the first quarter green, the rest red.
                Gl.glClear(Gl.GL_COLOR_BUFFER_BIT);
                GlShapeHelper.DrawUntexturedLineWithHalfHalfColours(640, 480, 200, 320, 100.5, new double[] { 0, 1, 0, 1 }, new double[] { 1, 0, 0, 1 }, 0.25);
                // The line runs from x 220 to 420 and its first quarter, 220 to 270, is green, so
                // 225 is green, 275 and 415 are red, and 425 lies past the end and stays black; y
                // 100.5 centres the line on pixel row 100.
                Assert.Equal(new byte[] { 0, 255, 0 }, Game.Pixel(225, 100));
                Assert.Equal(new byte[] { 255, 0, 0 }, Game.Pixel(275, 100));
                Assert.Equal(new byte[] { 255, 0, 0 }, Game.Pixel(415, 100));
                Assert.Equal(new byte[] { 0, 0, 0 }, Game.Pixel(425, 100));
            }
        }

        [Fact]
        public void AnEmbeddedImageIsFoundByItsWholeNameInTheFirstAssemblyHoldingIt()
        {
            var assemblies = new List<Assembly> { typeof(GameForm).Assembly, typeof(GameMenu.Menu).Assembly };
            // Clouds.png is not DarkClouds.png, and "louds.png" names neither.
            Assert.NotNull(TextureHelper.GetBitmapFromEmbeddedResource("Clouds.png", assemblies));
            Assert.Null(TextureHelper.GetBitmapFromEmbeddedResource("louds.png", assemblies));
            Assert.NotNull(TextureHelper.GetBitmapFromEmbeddedResource("Controls.png", assemblies));
            Assert.Null(TextureHelper.GetBitmapFromEmbeddedResource("Alphanumeric.png", assemblies));
        }

        [Fact]
        public void ADrawnQuadReportsItsWindowRectangleWithYFromTheTop()
        {
            var rectangle = GlShapeHelper.DrawTexturedQuad(800, 600, 0, 100, 50, 100, 400, null, true);
            Assert.Equal(new Rectangle(350, 450, 100, 50), rectangle);
            // The last argument decides whether a rectangle is returned at all.
            Assert.Null(GlShapeHelper.DrawTexturedQuad(800, 600, 0, 100, 50, 100, 400, null, false));
            // The rectangle's border is outside it.
            Assert.True(MouseHelper.IsOverRectangle(rectangle.Value, 351, 451));
            // 350 is the left edge itself, so only points strictly inside the rectangle count.
            Assert.False(MouseHelper.IsOverRectangle(rectangle.Value, 350, 451));
        }

        [Fact]
        public void MapColoursGiveLevelItemsAndAnyOtherColourIsATile()
        {
            Assert.Equal(LevelItemType.None, ColourMapper.GetLevelItemTypeByColour(255, 255, 0, 255));
            Assert.Equal(LevelItemType.Platform, ColourMapper.GetLevelItemTypeByColour(255, 255, 255, 255));
            Assert.Equal(LevelItemType.PlatformLeftEdge, ColourMapper.GetLevelItemTypeByColour(0, 255, 255, 255));
            Assert.Equal(LevelItemType.PlatformRightEdge, ColourMapper.GetLevelItemTypeByColour(255, 0, 255, 255));
            Assert.Equal(LevelItemType.Beam, ColourMapper.GetLevelItemTypeByColour(128, 128, 0, 255));
            Assert.Equal(LevelItemType.Entry, ColourMapper.GetLevelItemTypeByColour(0, 255, 0, 255));
            Assert.Equal(LevelItemType.Exit, ColourMapper.GetLevelItemTypeByColour(255, 0, 0, 255));
            Assert.Equal(LevelItemType.TileBottomLeftEdge, ColourMapper.GetLevelItemTypeByColour(0, 128, 128, 255));
            Assert.Equal(LevelItemType.TileBottomRightEdge, ColourMapper.GetLevelItemTypeByColour(128, 0, 128, 255));
            // A colour not in the table, and a table colour that is not fully opaque, both fall
            // back to Tile.
            Assert.Equal(LevelItemType.Tile, ColourMapper.GetLevelItemTypeByColour(140, 90, 40, 255));
            Assert.Equal(LevelItemType.Tile, ColourMapper.GetLevelItemTypeByColour(255, 255, 255, 128));

            Assert.Equal("Door.png", ColourMapper.GetTextureFileNameByColour(255, 0, 0, 255));
            Assert.Equal(string.Empty, ColourMapper.GetTextureFileNameByColour(255, 255, 0, 255));
            // Single with a value checks that Door.png appears exactly once in the list.
            Assert.Single(ColourMapper.TextureFileNames, "Door.png");
        }
    }
}
