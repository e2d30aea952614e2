/*
 * Drives a level window through its weapon buttons and clock to check the defenders: buying and
 * placing a nuke, refusing a weapon the money cannot cover, each defender type turning toward a
 * Viking on its line and firing, and holding fire when none is there. Each test builds a fresh
 * LevelForm, adds characters to its LevelData, and moves play on with Game.Frames or one
 * UpdatePlay step before it reads the state, the window pixels and the sounds played.
 */
using System;
using System.Windows.Forms;
using _2dGlGame.Characters;
using _2dGlGame.Level;
using Xunit;

namespace GameTests
{
    public class DefenderTests
    {
        // On a 640 by 480 window the weapon buttons are 640/27 wide, 1.5 widths apart, their
        // bottom at 3% of the height; the gun is 2.25 widths left of the centre, the nuke right.
        private const double GunX = 320 - 2.25 * 640 / 27, NukeX = 320 + 2.25 * 640 / 27, ButtonY = 480 - 480 * 0.03 - 640 / 27.0 / 2;

        private static LevelForm Level()
        {
            return new LevelForm(null, 640, 480, "Level01.png", 1, 1, "Track09.ogg");
        }

        [Fact]
        public void ABoughtNukeIsDroppedAtTheNextPressAndFiresUntilAVikingDiesAndPays()
        {
            using (var level = Level())
            {
                var viking = new Viking(level.Textures, level.TextureFileNames, level.Sound, 1);
                level.LevelData.AddCharacter(viking);
                // Clicking the nuke button takes its price at once and switches the cursor to
                // NoMove2D while the nuke waits to be placed.
                Input.Click(level, NukeX, ButtonY);
                Assert.Equal(400, level.LevelData.Money);
                Assert.Equal(Cursors.NoMove2D, level.Cursor);

                // Above the lower platform, right of where the Vikings land on it.
                Input.Click(level, 410, 220);
                var tinted = false;
                // Green drops to 0 only on some frames while the nuke hits, so tinted is or-ed
                // over every frame, and the run ends once the kill raises the score.
                Game.Frames(level, 60, () =>
                {
                    tinted |= viking.Green == 0;
                    return level.LevelData.Score > 0;
                });

                Assert.True(tinted);
                Assert.True(viking.HealthPortion < 1);
                Assert.Contains("Nuke.ogg", Game.Sounds(level.Sound).Keys);
                Assert.Equal(100, level.LevelData.Score);
                // The kill adds 100 to the score and to the money alike, taking the money from 400
                // to 500.
                Assert.Equal(500, level.LevelData.Money);
            }
        }

        [Fact]
        public void AWeaponTheMoneyDoesNotCoverIsGreyAndCannotBePicked()
        {
            using (var level = Level())
            {
                level.UpdatePlay(0.04);
                // Worked: GunX is about 320 - 53.3 = 266.7 and ButtonY is 480 - 14.4 - 11.85 =
                // 453.75, counted from the top; Pixel counts Y from the bottom, so it samples
                // (266, 27), inside the gun button.
                Assert.Equal(new byte[] { 255, 51, 0 }, Game.Pixel((int)GunX, 480 - (int)ButtonY));

                level.LevelData.Money = 300;
                level.UpdatePlay(0.04);
                Assert.Equal(new byte[] { 128, 128, 128 }, Game.Pixel((int)GunX, 480 - (int)ButtonY));
                Input.Click(level, GunX, ButtonY);
                Assert.Equal(300, level.LevelData.Money);
                Assert.NotEqual(Cursors.NoMove2D, level.Cursor);
            }
        }

        [Theory]
        [InlineData(typeof(VikingGunner), 1, "Gunner.ogg")]
        [InlineData(typeof(VikingBioHazard), 11, "BioHazard.ogg")]
        [InlineData(typeof(VikingLazer), 10, "Lazer.ogg")]
        [InlineData(typeof(VikingNuke), 77, "Nuke.ogg")]
        public void EachDefenderTurnsToTheNearestVikingOnItsLineAndFiresItsVolley(Type defenderType, int volley, string sound)
        {
            using (var level = Level())
            {
                var cell = level.LevelData.CellWidth;
                var defender = (Character)Activator.CreateInstance(defenderType, level.Textures, level.TextureFileNames, level.Sound);
                // Both fall half a cell onto the lower platform, the Viking left of the defender.
                level.LevelData.AddCharacter(defender, 25.5 * cell, 10.5 * cell);
                level.LevelData.AddCharacter(new Viking(level.Textures, level.TextureFileNames, level.Sound, 1), 15.5 * cell, 10.5 * cell);
                // The run stops at the first frame that has bullets, so the count is one volley
                // and not several.
                Game.Frames(level, 4, () => level.LevelData.Bullets.Count > 0);

                Assert.Equal(volley, level.LevelData.Bullets.Count);
                // The Viking at 15.5 cells is left of the defender at 25.5 cells, so the defender
                // must face left.
                Assert.False(defender.IsFacingRight);
                Assert.Contains(sound, Game.Sounds(level.Sound).Keys);
            }
        }

        [Fact]
        public void ADefenderHoldsFireWhileNoVikingIsOnItsLine()
        {
            using (var level = Level())
            {
                var cell = level.LevelData.CellWidth;
                level.LevelData.AddCharacter(new VikingGunner(level.Textures, level.TextureFileNames, level.Sound), 25.5 * cell, 10.5 * cell);
                // Y grows upward, so at 18.5 cells this Viking stands on a higher platform, off
                // the gunner's line.
                level.LevelData.AddCharacter(new Viking(level.Textures, level.TextureFileNames, level.Sound, 1), 2.5 * cell, 18.5 * cell);
                Game.Frames(level, 3);

                Assert.Empty(level.LevelData.Bullets);
            }
        }
    }
}
