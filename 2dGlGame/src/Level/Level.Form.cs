/*
 * Runs one level. Each frame's elapsed time goes to the level data, which draws and advances the
 * characters, with rotating clouds behind and a control panel and pause button on top. Pausing
 * freezes the game by passing zero elapsed time, while the pause button keeps blinking on real
 * time. When lives run out or the level is won, Win is set for the base game loop and a red or
 * green result screen is drawn for the rest of the fade-out. The texture list combines the
 * textures of every character type with the interface textures, and the constructor resolves
 * texture ids by file name.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GlHelpers;
using Tao.OpenGl;

namespace _2dGlGame.Level
{
    public class LevelForm : GameForm
    {
        private const string WinLoseTextureFileName = "Win-Lose.png";
        private const string CloudTextureFileName = "Clouds.png";

        /// <summary>
        /// Screen rectangle of the pause button from the last draw; null until the first frame, so
        /// hover tests fail until then.
        /// </summary>
        private Rectangle? _PauseButton;
        private bool _IsMouseOverPauseButton;
        private bool _IsMouseUp = true;
        private bool _IsPaused;
        private int _WinLoseTextureId;
        private int _CloudTextureId;
        private int _FontTextureId;
        private List<string> _TextureFileNames;

        private ControlPanel _ControlPanel;

        private int _Difficulty;

        public LevelData LevelData { get; private set; }

        public bool IsPaused { get { return _IsPaused; } }
        
        public LevelForm(Form backingForm, int width, int height, string levelPngFileName, int levelNumber, int difficulty, string soundTrackEmbeddedResourceFile)
            : base(backingForm, width, height)
        {
            if (!string.IsNullOrEmpty(soundTrackEmbeddedResourceFile))
            {
                this.Sound.PlaySound(soundTrackEmbeddedResourceFile, true);
            }

            // Textures follows the order of TextureFileNames, so a file name's position gives its
            // GL texture id.
            _FontTextureId = this.Textures[this.TextureFileNames.IndexOf(WordHelper.FontTextureFileName)];
            _WinLoseTextureId = this.Textures[this.TextureFileNames.IndexOf(WinLoseTextureFileName)];
            _CloudTextureId = this.Textures[this.TextureFileNames.IndexOf(CloudTextureFileName)];

            // Difficulty is passed to the level data multiplied by five, so difficulty 2 gives 10.
            this.LevelData = new LevelData(this.TextureFileNames, this.Textures, _FontTextureId, levelPngFileName, this.Width, this.Height, difficulty * 5, this.Sound);
            this.LevelData.LevelNumber = levelNumber;

            this.KeyDown += new KeyEventHandler(LevelForm_KeyDown);
            _Difficulty = difficulty;
            _ControlPanel = new ControlPanel(this, width, height, this.Textures[this.TextureFileNames.IndexOf(Weapons.WeaponsTextureFileName)], _FontTextureId, _Difficulty);
            this.MouseDown += new MouseEventHandler(LevelForm_MouseDown);
            this.MouseUp += new MouseEventHandler(LevelForm_MouseUp);
            this.MouseMove += new MouseEventHandler(LevelForm_MouseMove);
        }

        private void LevelForm_MouseMove(object sender, MouseEventArgs e)
        {
            //not sure if the rectangle is 2d or 3d with this screen width/height
            if (_PauseButton != null && MouseHelper.IsOverRectangle(_PauseButton.Value, e.X, e.Y))
            {
                Cursor = Cursors.Hand;
                _IsMouseOverPauseButton = true;
            }
            else
            {
                _IsMouseOverPauseButton = false;
            }
        }

        private void LevelForm_MouseUp(object sender, MouseEventArgs e)
        {
            _IsMouseUp = true;
        }

        private void LevelForm_MouseDown(object sender, MouseEventArgs e)
        {
            // Toggles only on a fresh press: _IsMouseUp blocks repeats until a MouseUp arrives,
            // and the hover flag comes from the last MouseMove.
            if (_IsMouseUp && _IsMouseOverPauseButton)
            {
                _IsPaused = !_IsPaused;
                this.Sound.PlaySound("Play.wav");
            }
            _IsMouseUp = false;
        }

        private void LevelForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    // Escape ends the level as a win, so Play fades out and returns true.
                    this.Win = true;
                    break;
            }
        }

        private double _CloudRotation = 0d;
        private void DrawClouds(double elapsedSeconds)
        {
            // Turns at 25 degrees per second, wrapped to stay at or below 360.
            _CloudRotation += elapsedSeconds * 25;
            while (_CloudRotation > 360)
            {
                _CloudRotation -= 360;
            }

            Gl.glPushMatrix();

            Gl.glColor4d(1d, 1d, 1d, 1d);
            Gl.glRotated(_CloudRotation, 0, 0, 1);
            GlHelpers.GlShapeHelper.DrawTexturedQuad(1d, 1d, _CloudTextureId, 1.5d, 1.5d, -0.125, 0.5, 1,1,1, false, null, false);
            // Rotating back by twice the angle leaves the second layer at the negative angle, so
            // at 30 degrees the layers sit at 30 and -30 and turn in opposite directions.
            Gl.glRotated(-_CloudRotation * 2, 0, 0, 1);
            GlHelpers.GlShapeHelper.DrawTexturedQuad(1d, 1d, _CloudTextureId, 1.5d, 1.5d, -0.125, 0.5, 1,1,1, false, null, false);
            Gl.glPopMatrix();
        }

        public override void UpdatePlay(double elapsedSeconds)
        {
            //for the guide
            double realElapsed = elapsedSeconds;
            if (_IsPaused)
            {
                elapsedSeconds = 0;
            }

            // The base form hid the cursor; here it is shown again on every frame for the pause
            // button.
            Cursor.Show();
            DrawClouds(elapsedSeconds);
            LevelData.Draw(elapsedSeconds);
            _ControlPanel.Draw();

            //Win is set in one of following ways:
            //  Set on player's death
            if (this.LevelData.LivesRemaining > 0 && (this.LevelData.Win == null || !this.LevelData.Win.Value))
            {
                //don't update
            }
            else
            {
                // This branch keeps running on every frame of the base loop's fade-out, so the
                // result screen stays drawn until Play returns.
                if (this.LevelData.Win != null && this.LevelData.Win.Value)
                {
                    Win = true;

                    GlHelpers.GlShapeHelper.DrawScreenOverlay(Width, Height, 0, 1, 0, 0.5);
                    Gl.glColor4d(0d, 0d, 0d, 1d);
                    GlHelpers.GlShapeHelper.DrawTexturedQuad(this.Width, this.Height, _WinLoseTextureId, 220, 40, Height / 2, Width / 2, 0, 1, 2, false, null, false);
                }
                else
                {
                    // Only the first losing frame finds LevelData.Win null, so the lose sound
                    // plays once and later frames only redraw the red screen.
                    if (this.LevelData.Win == null)
                    {
                        this.Sound.PlaySound("Lose.ogg");
                        this.LevelData.Win = false;
                        Win = false;
                    }

                    GlHelpers.GlShapeHelper.DrawScreenOverlay(Width, Height, 1, 0, 0, 0.5);
                    Gl.glColor4d(0d, 0d, 0d, 1d);
                    GlHelpers.GlShapeHelper.DrawTexturedQuad(this.Width, this.Height, _WinLoseTextureId, 90, 25, Height / 2, Width / 2, 1, 1, 2, false, null, false);
                }
            }

            // Uses the real elapsed time so the button still blinks while the game is paused.
            ShowPauseButton(realElapsed);
        }

        private double _TimeTillPauseColourChange;
        private bool _DoPauseAltColour;
        private void ShowPauseButton(double elapsedSeconds)
        {
            double pauseButtonSize = Height * 0.035;
            int pauseButtonUVIndex = 3;

            if (_IsPaused)
            {
                pauseButtonUVIndex = 2;
                _TimeTillPauseColourChange -= elapsedSeconds;
                // The colour flips every 0.25 seconds; the loop catches up when a frame took
                // longer, flipping once for each quarter second that passed.
                while (_TimeTillPauseColourChange < 0)
                {
                    _TimeTillPauseColourChange += 0.25;
                    _DoPauseAltColour = !_DoPauseAltColour;
                }

                if (_DoPauseAltColour)
                {
                    Gl.glColor3d(1d, 0.25, 0.25);
                }
                else
                {
                    Gl.glColor3d(1d, 1d, 1d);
                }
            }
            else
            {
                if (_IsMouseOverPauseButton)
                {
                    Gl.glColor3d(0.75, 0.9, 1d);
                }
                else
                {
                    Gl.glColor3d(1d, 1d, 1d);
                }
            }

            // Sized at 3.5% of the height and placed at 98% of the width and 95% of the height;
            // the returned rectangle becomes the hit area for the mouse handlers.
            _PauseButton = GlShapeHelper.DrawTexturedQuad(Width, Height, GetTextureByIndex(TextureFileNames.IndexOf("Controls.png")),
                pauseButtonSize,
                pauseButtonSize,
                Height * 0.95,
                Width * 0.98,
                pauseButtonUVIndex, 2, 2, false, null, true);
        }

        /// <summary>
        /// Gets base characters + viking
        /// </summary>
        public override List<string> TextureFileNames
        {
            get
            {
                // Built once and cached. Characters are created with null textures only to read
                // the file names they need, and Union merges the lists without duplicates.
                if (_TextureFileNames == null)
                {
                    //I're be less complicated if textureassemblyname simply had an overload
                    _TextureFileNames =
                    new List<string>(
                        new Characters.Viking(null, null, this.Sound, 1d).TextureFileNames
                            .Union(new Characters.VikingGunner(null, null, this.Sound).TextureFileNames)
                            .Union(new Characters.VikingBioHazard(null, null, this.Sound).TextureFileNames)
                            .Union(new Characters.VikingLazer(null, null, this.Sound).TextureFileNames)
                            .Union(new Characters.VikingNuke(null, null, Sound).TextureFileNames)
                            .Union(ColourMapper.TextureFileNames)
                            .Union(new List<string>() { 
                            WordHelper.FontTextureFileName,
                            Weapons.WeaponsTextureFileName,
                            ControlPanel.TextureFileName,
                            WinLoseTextureFileName,
                            CloudTextureFileName,
                            "Controls.png"
                        }).Distinct());
                }
                return _TextureFileNames;
            }
        }
    }
}
