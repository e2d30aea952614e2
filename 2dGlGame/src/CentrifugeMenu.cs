/*
 * Shows the level-select menu: twelve level panels on a ring that turns in 3D over a spinning
 * cloud backdrop, with a title logo and play, previous and next buttons. Mouse and key handlers
 * only change _LevelNumber or set Win, and UpdatePlay redraws everything from that state each
 * frame. DrawCentrifuge eases startAngle toward the angle for _LevelNumber, so a step glides the
 * ring round rather than snapping it. DrawButtons stores each button's screen rectangle every
 * frame, and the mouse handlers test against those rectangles; until the first frame they are null
 * and no hover is detected.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Tao.OpenGl;
using GlHelpers;
using System.Drawing;

namespace _2dGlGame
{
    internal class CentrifugeMenu : GameForm
    {
        #region Private methods

        private const string CloudTextureFileName = "DarkClouds.png";
        /// <summary>
        /// Levels numbered above this count are dimmed, can't be played, and show the not-available
        /// line in place of a top score.
        /// </summary>
        private int NumberOfLevelsAllowed = 3;

        /// <summary>
        /// Zero-based step count that is never wrapped, so it can go below 0 or above 11; Level
        /// folds it into 1..12. Leaving it unwrapped keeps the target angle continuous, so stepping
        /// from level 12 to level 1 turns the ring one more 30-degree step instead of spinning it
        /// all the way back.
        /// </summary>
        private int _LevelNumber;
        /// <summary>
        /// Null until DrawButtons runs for the first time; after that, refreshed every frame from
        /// the drawn quad.
        /// </summary>
        private Rectangle? _PlayButton = null;
        private Rectangle? _PrevButton = null;
        private Rectangle? _NextButton = null;
        private bool _isOverPlayButton;
        private bool _isOverPrevButton;
        private bool _isOverNextButton;
        private bool _IsMouseDown;
        private int _CloudTextureId;
        /// <summary>
        /// Current ring angle in degrees. DrawCentrifuge moves it a fraction of the way toward the
        /// target on every frame.
        /// </summary>
        private float startAngle;
        private double _CloudRotation;
        /// <summary>
        /// Cleared on KeyDown and set again on KeyUp, so holding a key down steps only one level
        /// and ignores auto-repeat.
        /// </summary>
        private bool _LeftKeyUp = true;
        private bool _RightKeyUp = true;

        /// <summary>
        /// Keys 1 to 12 match the range Level returns, so the lookup in DrawCentrifuge always finds
        /// an entry.
        /// </summary>
        private Dictionary<int, string> _Titles = new Dictionary<int, string>()
        {
            {1, "Niflheim"},
            {2, "Muspelheim"},
            {3, "Hel"},
            {4, "Svartalfheim"},
            {5, "Jotunheim"},
            {6, "Nidavellir"},
            {7, "Midgard"},
            {8, "Utgard"},
            {9, "Vanaheim"},
            {10, "Alfheim"},
            {11, "Valhalla"},
            {12, "Asgard"}
        };
        #endregion

        #region Public methods
        public CentrifugeMenu( Form backingForm, int width, int height, int startLevel ) : base( backingForm, width, height )
        {
            Sound.PlaySound("Track06.ogg", true);

            // Setting startAngle to this step's own target angle makes the ring open already
            // facing the start level, with no spin-in.
            this._LevelNumber = startLevel - 1;
            this.startAngle = 360 - this._LevelNumber * 30;
            this.KeyDown += new KeyEventHandler(CentrifugeMenu_KeyDown);
            this.KeyUp +=new KeyEventHandler(CentrifugeMenu_KeyUp);
            this.MouseUp += new MouseEventHandler(CentrifugeMenu_MouseUp);
            this.MouseDown += new MouseEventHandler(CentrifugeMenu_MouseDown);
            this.MouseMove += new MouseEventHandler(CentrifugeMenu_MouseMove);
            // Finds the cloud texture by its position in TextureFileNames, so Textures must hold
            // the loaded ids in that list's order.
            this._CloudTextureId = this.Textures[this.TextureFileNames.IndexOf(CloudTextureFileName)];
        }

        private void CentrifugeMenu_MouseMove(object sender, MouseEventArgs e)
        {
            // All three flags are cleared first and at most one is set again. Play wins over Prev
            // and Next where rectangles overlap.
            this._isOverPlayButton = false;
            this._isOverPrevButton = false;
            this._isOverNextButton = false;

            if ( this._PlayButton != null
                && MouseHelper.IsOverRectangle( this._PlayButton.Value, e.X, e.Y ) 
                && this.Level <= this.NumberOfLevelsAllowed)
            {
                this.Cursor = Cursors.Hand;
                this._isOverPlayButton = true;
            }
            else if (this._PrevButton != null && MouseHelper.IsOverRectangle(this._PrevButton.Value, e.X, e.Y))
            {
                this.Cursor = Cursors.Hand;
                this._isOverPrevButton = true;
            }
            else if (this._NextButton != null && MouseHelper.IsOverRectangle(this._NextButton.Value, e.X, e.Y))
            {
                this.Cursor = Cursors.Hand;
                this._isOverNextButton = true;
            }
            else
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void CentrifugeMenu_MouseDown(object sender, MouseEventArgs e)
        {
            // Only the first press before a MouseUp acts, so a held button can't step through
            // several levels.
            if (this._IsMouseDown == false)
            {
                // Win must still be null, so a second click after Play neither replays the sound
                // nor sets Win again.
                if (this._isOverPlayButton && this.Win == null && this.Level <= NumberOfLevelsAllowed)
                {
                    DoPlaySound();
                    this.Win = true;
                }
                else if (this._isOverPrevButton)
                {
                    _LevelNumber--;
                    DoLevelSelectSound();
                }
                else if (this._isOverNextButton)
                {
                    _LevelNumber++;
                    DoLevelSelectSound();
                }
            }
            // Set after the checks, so the press that sets it is still handled.
            this._IsMouseDown = true;
        }

        private void CentrifugeMenu_MouseUp(object sender, MouseEventArgs e)
        {
            this._IsMouseDown = false;
        }

        private void CentrifugeMenu_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Left)
            {
                this._LeftKeyUp = true;
            }
            if (e.KeyCode == Keys.Right)
            {
                this._RightKeyUp = true;
            }
        }

        private void CentrifugeMenu_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    // Escape sets Win to false, while Play sets it to true.
                    this.Win = false;
                    break;
                case Keys.Left:
                    if (this._LeftKeyUp)
                    {
                        _LevelNumber--;
                        DoLevelSelectSound();
                        this._LeftKeyUp = false;
                    }
                    break;
                case Keys.Right:
                    if (this._RightKeyUp)
                    {
                        _LevelNumber++;
                        DoLevelSelectSound();
                        this._RightKeyUp = false;
                    }
                    break;
                case Keys.Return:
                    if (this.Win == null && this.Level <= NumberOfLevelsAllowed)
                    {
                        DoPlaySound();
                        this.Win = true;
                    }
                    else if (this.Level > 3)
                    {
                        DoLevelNotAvailableSound();
                    }
                    break;
            }
        }

        private void DoPlaySound()
        {
            Sound.PlaySound("Play.wav");
        }

        private void DoLevelSelectSound()
        {
            Sound.PlaySound("LevelSelect.wav");
        }

        private void DoLevelNotAvailableSound()
        {
            Sound.PlaySound("Exit.ogg");
        }


        /// <summary>
        /// Disposes the form through using even when IsValid is false, in which case it returns
        /// false without calling Play. GC.Collect then runs after the form is disposed.
        /// </summary>
        private static bool ShowGameForm(GameForm gameForm)
        {
            bool rc = false;
            using (gameForm)
            {
                if (gameForm.IsValid)
                {
                    rc = gameForm.Play();
                }
            }
            GC.Collect();

            return rc;
        }

        private void DrawClouds( double elapsedSeconds )
        {
            // Turns the clouds at 25 degrees per second. The loop keeps the value in (0, 360]: for
            // example, 370.5 becomes 10.5.
            this._CloudRotation += elapsedSeconds * 25.0;
            while (this._CloudRotation > 360.0)
            {
                this._CloudRotation -= 360.0;
            }

            Gl.glPushMatrix();
            Gl.glColor4d(1.0, 1.0, 1.0, 1.0);
            Gl.glRotated(this._CloudRotation, 0.0, 0.0, 1.0);
            GlHelpers.GlShapeHelper.DrawTexturedQuad(1.0, 1.0, _CloudTextureId, 1.5, 1.5, -0.125, 0.5, 1, 1, 1, false, null, false);
            // Clearing depth here stops the first cloud quad from hiding the second one through
            // the depth test.
            Gl.glClear(Gl.GL_DEPTH_BUFFER_BIT);
            // Rotating by -2R on top of +R leaves the second layer at -R, so the two cloud layers
            // turn in opposite directions.
            Gl.glRotated(-this._CloudRotation * 2.0, 0.0, 0.0, 1.0);
            GlHelpers.GlShapeHelper.DrawTexturedQuad(1.0, 1.0, _CloudTextureId, 1.5, 1.5, -0.125, 0.5, 1, 1, 1, false, null, false);
            Gl.glPopMatrix() ;
        }

        /// <summary>
        /// Order matters. Clouds are drawn first as a 2D backdrop, then the ring in 3D, then the
        /// logo and buttons in 2D on top. The depth clears around DrawCentrifuge stop the cloud
        /// depth from hiding the ring, and stop the ring's depth from hiding the overlay.
        /// </summary>
        public override void UpdatePlay(double elapsedSeconds)
        {
            // Shows the system cursor on every frame.
            System.Windows.Forms.Cursor.Show();

            Gl.glClearColor(0.87f, 0.874f, 0.886f, 1.0f);
            Gl.glClear(Gl.GL_COLOR_BUFFER_BIT | Gl.GL_DEPTH_BUFFER_BIT);

            GlHelpers.EnvironmentHelper.General2D( this.Width, this.Height );

            this.DrawClouds(elapsedSeconds);

            GlHelpers.EnvironmentHelper.General3D(this.Width, this.Height, 0.557f, 0.671f, 0.671f);
            
            Gl.glClear(Gl.GL_DEPTH_BUFFER_BIT);
            DrawCentrifuge(elapsedSeconds);
            Gl.glClear(Gl.GL_DEPTH_BUFFER_BIT);

            GlHelpers.EnvironmentHelper.General2D(this.Width, this.Height);

            DrawLogo();
            DrawButtons();
        }

        private void DrawLogo()
        {
            // Texturing is switched off so the plain quads draw in flat colour, and switched on
            // again before the textured title.
            Gl.glDisable(Gl.GL_TEXTURE_2D);
            Gl.glPushMatrix();

            Gl.glTranslatef(0f, 0.9f, 0f);

            Gl.glColor3d(0.2f, 0.2f, 0.2f);
            DrawPlainQuad(1f, 0.1f);
            // The translations add up. The top dark bar sits at y 0.9, the two coloured blocks at
            // y 0.68 (x -0.5 and then x 0.5), and the bottom dark bar at y 0.9 - 0.22 - 1.58 =
            // -0.9, back at x 0.
            Gl.glTranslatef(-0.5f, -0.22f, 0f);

            Gl.glColor3d(0.746f, 0.617f, 0.957f);
            DrawPlainQuad(0.5f, 0.12f);
            Gl.glTranslatef(1f, 0f, 0f);

            Gl.glColor3d(0.852f, 0.758f, 1);
            DrawPlainQuad(0.5f, 0.12f);

            Gl.glTranslatef(-0.5f, -1.58f, 0f);

            Gl.glColor3d(0.2f, 0.2f, 0.2f);
            DrawPlainQuad(1f, 0.1f);

            Gl.glPopMatrix();

            Gl.glEnable(Gl.GL_TEXTURE_2D);

            Gl.glColor3d(1.0, 1.0, 1.0);

            // Texture index 12 is Title.png. It is drawn 6 times as wide as it is tall, with its
            // height set to 12% of the screen height.
            GlShapeHelper.DrawTexturedQuad(this.Width, this.Height, this.GetTextureByIndex(12), this.Height * 0.120 * 6, this.Height * 0.120, this.Height * 0.78, this.Width / 2, null, false);
        }

        private void DrawButtons()
        {
            // All three buttons use the same square size, 7.5% of the screen height, and come from
            // texture index 13, Controls.png.
            double buttonHeight = this.Height * 0.075;

            if (this._isOverPlayButton)
            {
                Gl.glColor3d(0.75, 0.9, 1.0);
            }
            else if (this.Level <= this.NumberOfLevelsAllowed)
            {
                Gl.glColor3d(1.0, 1.0, 1.0);
            }
            else
            {
                // A locked level shows the play button at 30% opacity.
                Gl.glColor4d(1.0, 1.0, 1.0, 0.3);
            }
            // The final true returns the drawn rectangle, and it is kept for the hit tests in
            // CentrifugeMenu_MouseMove. Play uses frame 2, previous frame 0 and next frame 1 of
            // the same texture.
            this._PlayButton = GlShapeHelper.DrawTexturedQuad(this.Width, this.Height, this.GetTextureByIndex(13), buttonHeight, buttonHeight, this.Height * 0.155, this.Width / 2, 2, 2, 2, false, null, true);
            // Resets to opaque white so the 0.3 alpha set for a locked level doesn't carry over to
            // later drawing.
            Gl.glColor4d(1.0, 1.0, 1.0, 1.0);

            if (this._isOverPrevButton)
            {
                Gl.glColor3d(0.75, 0.9, 1.0);
            }
            else
            {
                Gl.glColor3d(1.0, 1.0, 1.0);
            }
            // Previous and next sit 80 pixels to the left and right of the screen centre.
            this._PrevButton = GlShapeHelper.DrawTexturedQuad(this.Width, this.Height, this.GetTextureByIndex(13), buttonHeight, buttonHeight, this.Height * 0.155, this.Width / 2 - 80, 0, 2, 2, false, null, true);

            if (this._isOverNextButton)
            {
                Gl.glColor3d(0.75, 0.9, 1.0);
            }
            else
            {
                Gl.glColor3d(1.0, 1.0, 1.0);
            }
            this._NextButton = GlShapeHelper.DrawTexturedQuad(this.Width, this.Height, this.GetTextureByIndex(13), buttonHeight, buttonHeight, this.Height * 0.155, this.Width / 2 + 80, 1, 2, 2, false, null, true);
        }

        /// <summary>
        /// Draws a quad centred on the current origin with the given half-sizes: width 1 spans x
        /// from -1 to 1.
        /// </summary>
        private void DrawPlainQuad(float width, float height)
        {
            Gl.glBegin( Gl.GL_QUADS );
            Gl.glVertex2f(-width, -height);
            Gl.glVertex2f(width, -height);
            Gl.glVertex2f(width, height);
            Gl.glVertex2f(-width, height);
            Gl.glEnd();
        }

        private void DrawCentrifuge(double elapsedSeconds)
        {
            Gl.glEnable(Gl.GL_TEXTURE_2D);
            // Puts the panel for the current step at 360 degrees. For step n, panel i is drawn at
            // angle 360 - 30n + 30i, so panel n itself comes out at 360 and faces the camera.
            float targetAngle = 360 - (this._LevelNumber * 30);
            Gl.glPushMatrix();
            Gl.glTranslatef(0.0f, -10.0f, -90.0f);

            var angleDifference = targetAngle - this.startAngle;
            // Closes a part of the gap on each frame: with a 30 degree gap and 0.016 s elapsed,
            // the ring turns 30 × 0.016 × 4 ≈ 1.9 degrees, and later steps shrink as the gap does.
            this.startAngle += (angleDifference * (float)elapsedSeconds  * 4);



            float angle = this.startAngle;
            for (int i = 0; i < 12; i++)
            {
                Gl.glPushMatrix();
                // Each panel turns about the vertical axis and is then pushed 65 units out, which
                // places the twelve panels on a ring of radius 65 spaced 30 degrees apart.
                Gl.glRotatef(angle, 0.0f, 1.0f, 0.0f);
                Gl.glTranslatef(0.0f, 0.0f, 65.0f);

                // The half-sizes 16 by 9 give a 32 by 18 panel, and panel i shows texture i, the
                // level-screen image for that level.
                this.ShowMenuItem(i, 16, 9);

                // Level is 1-based and i is 0-based, so only the selected level's panel gets the
                // title and status text.
                if (i + 1 == this.Level)
                {
                    // The title goes 21 units above the panel centre. The status line then goes 3
                    // units lower, at 18.
                    Gl.glTranslatef(0f, 21f, 0f);
                    GlHelpers.WordHelper.ShowWord(GetTextureByIndex(14), this._Titles[this.Level], this.Width, this.Height, this.Width, 0, 30.0d, 0.05, 0.0, 0.2, 1.0);
                    Gl.glTranslatef(0f, -3f, 0f);
                    if (this.Level > this.NumberOfLevelsAllowed)
                    {
                        GlHelpers.WordHelper.ShowWord(GetTextureByIndex(14), "Not available in Free Edition", this.Width, this.Height, this.Width, 0, 20, 0.0, 0.0, 0.0, 1.0);
                    }
                    else
                    {
                        // The top score is read under the key "Level{n}_Score", for example
                        // "Level2_Score" for level 2.
                        var score = UserData.User.GetNumericValue(string.Format("Level{0}_Score", this.Level));
                        GlHelpers.WordHelper.ShowWord(GetTextureByIndex(14), string.Format("Top Score: {0}", score), this.Width, this.Height, this.Width, 0, 20, 0.0, 0.0, 0.0, 1.0);
                    }
                }

                angle += 30;
                Gl.glPopMatrix();

            }

            Gl.glPopMatrix();
        }

        void ShowMenuItem(int menuItemNumber, float width, float height)
        {
            Gl.glColor3d(1.0, 1.0, 1.0);
            // Binds the texture whose index equals the item number, so the first twelve
            // TextureFileNames entries must be the level screens in order.
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, this.GetTextureByIndex(menuItemNumber));

            Gl.glBegin(Gl.GL_QUADS);
            Gl.glTexCoord2f(0, 0);
            Gl.glVertex2f(-width, -height);

            Gl.glTexCoord2f(1, 0);
            Gl.glVertex2f(width, -height);

            Gl.glTexCoord2f(1, 1);
            Gl.glVertex2f(width, height);

            Gl.glTexCoord2f(0, 1);
            Gl.glVertex2f(-width, height);

            Gl.glEnd();
        }

        /// <summary>
        /// Builds a new list on every get. Index order matters: 0 to 11 are the level screens, 12
        /// is the title, 13 the controls, 14 the font, and the cloud texture is found with IndexOf.
        /// </summary>
        public override List<string> TextureFileNames
        {
            get
            {
                return new List<string>()
                {
                    "level01screen.png",
                    "level02screen.png",
                    "level03screen.png",
                    "level04screen.png",
                    "level05screen.png",
                    "level06screen.png",
                    "level07screen.png",
                    "level08screen.png",
                    "level09screen.png",
                    "level10screen.png",
                    "level11screen.png",
                    "level12screen.png",
                    "Title.png",
                    "Controls.png",
                    "Alphanumeric.png",
                    CentrifugeMenu.CloudTextureFileName
                };
            }
        }

        /// <summary>
        /// Folds the unbounded _LevelNumber into 1..12: -1 becomes 11 and returns 12, and 13
        /// becomes 1 and returns 2.
        /// </summary>
        public int Level
        {
            get
            {
                int concreteIndex = this._LevelNumber;
                while (concreteIndex < 0)
                {
                    concreteIndex += 12;
                }
                while (concreteIndex > 11)
                {
                    concreteIndex -= 12;
                }
                concreteIndex += 1;
                return concreteIndex;

            }
        }

        #endregion
    }
}
