using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using _2dGlGame;
using _2dGlGame.Level;
using GlHelpers;
using Xunit;

namespace GameTests
{
    public class GlHelpersTests
    {
        [Fact]
        public void FramesAreCountedAlongRowsOfTheSheet()
        {
            float x0, x1, y0, y1;
            TextureHelper.GetTextureCoordinates(31, 15, 8, out x0, out x1, out y0, out y1);
            Assert.Equal(1f / 15, x0, 5);
            Assert.Equal(2f / 15, x1, 5);
            Assert.Equal(0.75f, y0, 5);
            Assert.Equal(0.875f, y1, 5);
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
            Assert.Null(GlShapeHelper.DrawTexturedQuad(800, 600, 0, 100, 50, 100, 400, null, false));
            // The rectangle's border is outside it.
            Assert.True(MouseHelper.IsOverRectangle(rectangle.Value, 351, 451));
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
            Assert.Equal(LevelItemType.Tile, ColourMapper.GetLevelItemTypeByColour(140, 90, 40, 255));
            Assert.Equal(LevelItemType.Tile, ColourMapper.GetLevelItemTypeByColour(255, 255, 255, 128));

            Assert.Equal("Door.png", ColourMapper.GetTextureFileNameByColour(255, 0, 0, 255));
            Assert.Equal(string.Empty, ColourMapper.GetTextureFileNameByColour(255, 255, 0, 255));
            Assert.Single(ColourMapper.TextureFileNames, "Door.png");
        }
    }
}
