/*
 * Plays whole levels through LevelForm to check a lone Viking's route on each map, the timing of
 * the waves, the pause button, winning and losing, and leaving with Escape. Game.Frames moves play
 * on and stops early once its optional check returns true. The results are read from LevelData,
 * the window pixels, the sounds played and the saved user data.
 */
using System.Windows.Forms;
using _2dGlGame.Characters;
using _2dGlGame.Level;
using Xunit;

namespace GameTests
{
    public class LevelTests
    {
        private static LevelForm Level(string map = "Level01.png", int levelNumber = 1)
        {
            return new LevelForm(null, 640, 480, map, levelNumber, 1, "Track09.ogg");
        }

        [Theory]
        [InlineData("Level01.png")]
        [InlineData("Level02.png")]
        [InlineData("Level03.png")]
        public void AVikingLeftAloneWalksFallsTurnsRidesTheBeamAndCostsALifeAtTheExit(string map)
        {
            using (var level = Level(map))
            {
                Assert.True(level.IsValid);
                var viking = new Viking(level.Textures, level.TextureFileNames, level.Sound, 1);
                level.LevelData.AddCharacter(viking);
                level.UpdatePlay(0.04);
                var startY = viking.Y;
                var lowestY = viking.Y;
                var turns = 0;
                var facingRight = viking.IsFacingRight;
                Game.Frames(level, 90, () =>
                {
                    lowestY = System.Math.Min(lowestY, viking.Y);
                    // Counts each frame on which the facing differs from the frame before.
                    turns += viking.IsFacingRight == facingRight ? 0 : 1;
                    facingRight = viking.IsFacingRight;
                    return viking.IsAtExit;
                });

                Assert.True(viking.IsAtExit);
                Assert.Equal(9, level.LevelData.LivesRemaining);
                // Y grows upward: dropping more than two cell heights below the start proves a
                // fall, and rising more than two cell heights above the lowest point afterwards
                // proves the beam lifted it.
                Assert.True(lowestY < startY - 2 * level.LevelData.CellHeight, "it fell to a lower platform");
                Assert.True(turns > 0, "it turned at a wall");
                Assert.True(viking.Y > lowestY + 2 * level.LevelData.CellHeight, "the beam lifted it to the exit");
                Assert.Contains("Boing.ogg", Game.Sounds(level.Sound).Keys);
                Assert.Contains("Exit.ogg", Game.Sounds(level.Sound).Keys);
            }
        }

        [Fact]
        public void DifficultyOneReleasesFiveWavesOfTenVikingsASecondApart()
        {
            using (var level = Level())
            {
                Assert.Equal(5, level.LevelData.NumberOfWaves);
                Game.Frames(level, 4.9);
                Assert.Equal(0, level.LevelData.CurrentWave);
                // Ten releases a second apart, then ten seconds before the next wave.
                Game.Frames(level, 19.5);
                Assert.Equal(1, level.LevelData.CurrentWave);
                Game.Frames(level, 1);
                Assert.Equal(2, level.LevelData.CurrentWave);
            }
        }

        [Fact]
        public void ThePauseButtonFreezesTheSceneAndFlashesUntilPressedAgain()
        {
            using (var level = Level())
            {
                level.UpdatePlay(0.04);
                // The button sits at 98% of the width and 95% of the height, 3.5% of the height
                // wide; window Y counts from the top.
                double x = 640 * 0.98, size = 480 * 0.035, y = 480 - 480 * 0.95 - size / 2;
                // Worked: x = 627.2 and size = 16.8, so y = 480 - 456 - 8.4 = 15.6 from the top,
                // the centre of the button.
                Input.Click(level, x, y);
                Assert.True(level.IsPaused);

                // Ten paused seconds must not move the waves on.
                Game.Frames(level, 10);
                Assert.Equal(0, level.LevelData.CurrentWave);
                var colours = new System.Collections.Generic.HashSet<string>();
                for (var frame = 0; frame < 10; frame++)
                {
                    level.UpdatePlay(0.04);
                    // Pixel counts Y from the bottom, so it samples at 456 + 8.4 = 464.4; two
                    // distinct colours over ten frames show the button flashing.
                    colours.Add(string.Join(",", Game.Pixel((int)x, (int)(480 * 0.95 + size / 2))));
                }
                Assert.Equal(2, colours.Count);

                Input.Click(level, x, y);
                Assert.False(level.IsPaused);
                Game.Frames(level, 5.5);
                // The first wave begins between 4.9 and 5.5 seconds of running play, so reaching
                // it only now shows that the paused time was not counted.
                Assert.Equal(1, level.LevelData.CurrentWave);
            }
        }

        [Fact]
        public void AWinSavesTheTopScoreOnlyWhenHigher()
        {
            foreach (var score in new[] { 700, 300 })
            {
                using (var level = Level("Level02.png", 2))
                {
                    // With CurrentWave set to its last value, a single update decides the win at
                    // the chosen score.
                    level.LevelData.CurrentWave = level.LevelData.NumberOfWaves;
                    level.LevelData.Score = score;
                    level.UpdatePlay(0.04);

                    Assert.True(level.Win);
                    Assert.Contains("Win.ogg", Game.Sounds(level.Sound).Keys);
                    // The saved score carries over between the two passes, so the lower win of 300
                    // leaves 700 in place.
                    Assert.Equal(700, UserData.User.GetNumericValue("Level2_Score"));
                }
            }
        }

        [Fact]
        public void NoLivesLeftLosesTheLevel()
        {
            using (var level = Level())
            {
                // Win stays null while the level is undecided; with no defenders placed, the
                // Vikings keep taking lives until none are left.
                Game.Frames(level, 120, () => level.Win != null);

                Assert.False(level.Win);
                Assert.Equal(0, level.LevelData.LivesRemaining);
                Assert.Contains("Lose.ogg", Game.Sounds(level.Sound).Keys);
                // After a loss Play returns false, while Escape in the next test makes it return
                // true.
                Assert.False(level.Play());
            }
        }

        [Fact]
        public void EscapeEndsTheLevel()
        {
            using (var level = Level())
            {
                Input.Key(level, Keys.Escape);
                Assert.True(level.Play());
            }
        }
    }
}
