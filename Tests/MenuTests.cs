using System.Windows.Forms;
using _2dGlGame;
using Xunit;

namespace GameTests
{
    public class MenuTests
    {
        [Fact]
        public void ArrowsAndButtonsTurnTheCarouselAndOnlyTheFreeLevelsStart()
        {
            using (var menu = new CentrifugeMenu(null, 640, 480, 1))
            {
                Input.Key(menu, Keys.Left);
                Assert.Equal(12, menu.Level);
                // Levels above 3 are not in the Free Edition: Return plays Exit.ogg only.
                Input.Key(menu, Keys.Return);
                Assert.Null(menu.Win);
                Assert.Contains("Exit.ogg", Game.Sounds(menu.Sound).Keys);

                // The buttons are placed by the first frame: Prev, Play and Next, 80 apart.
                menu.UpdatePlay(0.04);
                double buttonY = 480 - 480 * 0.155 - 480 * 0.075 / 2;
                for (var click = 0; click < 4; click++)
                {
                    Input.Click(menu, 400, buttonY);
                }
                Input.Click(menu, 240, buttonY);
                Assert.Equal(3, menu.Level);
                // Straight from Play onto Prev, with no move between them: Prev still turns.
                Input.Move(menu, 320, buttonY);
                Input.Click(menu, 240, buttonY);
                Assert.Equal(2, menu.Level);
                Assert.Null(menu.Win);

                Input.Click(menu, 320, buttonY);
                Assert.True(menu.Win);
                Assert.Contains("Play.wav", Game.Sounds(menu.Sound).Keys);
                Assert.True(menu.Play());
            }
        }

        [Fact]
        public void ReturnStartsAFreeLevelAndEscapeQuits()
        {
            using (var menu = new CentrifugeMenu(null, 640, 480, 2))
            {
                Input.Key(menu, Keys.Return);
                Assert.True(menu.Win);
            }
            using (var menu = new CentrifugeMenu(null, 640, 480, 2))
            {
                Input.Key(menu, Keys.Escape);
                Assert.False(menu.Play());
            }
        }
    }
}
