/*
 * Runs the in-level weapon shop: a translucent panel at the bottom with four priced weapon
 * buttons, plus money and score readouts at the top. The constructor draws each button once to
 * capture its screen rectangle. MouseMove then tests those rectangles against the cursor and the
 * current money to set the hovered button. A left MouseDown on a hovered button deducts the cost
 * and starts a drag, shown by a half-transparent copy that follows the cursor. The next mouse
 * press places the matching character at the cursor through LevelData.AddCharacter. Draw renders
 * the panel, buttons, drag copy and readouts on each frame.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Tao.OpenGl;
using _2dGlGame.Level;
using _2dGlGame.Characters;
using System.Drawing;
using GlHelpers;

namespace _2dGlGame.Level
{
    public class ControlPanel
    {
        #region Private methods
        private SoundHelper.Sound _Sound;
        /// <summary>
        /// Set only by MouseMove, and only for a button the player can afford while not paused and
        /// not dragging.
        /// </summary>
        private Button? _ButtonBeneathCursor = null;
        /// <summary>
        /// Non-null from the click that buys a weapon until the press that places it. The cost has
        /// already been taken from Money while this is set.
        /// </summary>
        private Button? _DraggedButton = null;
        private LevelForm _LevelForm;
        private double _ScreenWidth;
        private double _ScreenHeight;
        /// <summary>
        /// Square weapon icons, one twenty-seventh of the screen width on each side.
        /// </summary>
        private double _WeaponWidth;
        private double _WeaponHeight;
        /// <summary>
        /// The price labels sit at 1% of the screen height, and the icons at three times that.
        /// </summary>
        private double _WeaponY;		
		private int _Difficulty;
        /// <summary>
        /// Frame indexes into the weapons texture: BioHazard 0, Nuclear 1, Gun 2, Laser 3.
        /// </summary>
        private int GunFrame = 2;
        private double[] GunColour = { 1.0, 0.2, 0.0 };
        private double[] BioHazardColour = { 0.5, 1.0, 0.0 };
        private int NuclearFrame = 1;
        private double[] NuclearColour = { 1.0, 1.0, 0.0 };
        private int LaserFrame = 3;
        private double[] LaserColour = { 0.0, 0.5, 1.0 };
        private int _WeaponsTextureId;
        private int _FontTextureId;
        private List<double[]> _ControlPanelPolygon;
        private List<double[]> _ControlPanelShadowPolygon;
        private List<double[]> _MoneyPolygon;
        private List<double[]> _MoneyShadowPolygon;
        private Rectangle _GunRectangle;
        private Rectangle _BioHazardRectangle;
        private int BioHazardFrame = 0;
        private Rectangle _NuclearRectangle;
        private Rectangle _LaserRectangle;
        /// <summary>
        /// Last cursor position in window pixels, with y growing downward. It is only updated while
        /// the level's Win is null.
        /// </summary>
        private double _MouseX;
        private double _MouseY;

        #region Enums
        private enum Button
        {
            Gun,
            BioHazard,
            Laser,
            Nuclear
        }
        #endregion
        #endregion

        #region Public methods
        public static string TextureFileName { get { return "Weapons.png"; } }

        public ControlPanel(
            LevelForm levelForm,
            double screenWidth,
            double screenHeight,
            int weaponsTextureId,
            int fontTextureId,
            int difficulty
        )
        {
            
            this._Sound = levelForm.Sound;
            this._LevelForm = levelForm;
            this._ScreenWidth = screenWidth;
            this._ScreenHeight = screenHeight;
            this._WeaponsTextureId = weaponsTextureId;
            this._FontTextureId = fontTextureId;
            this._Difficulty = difficulty;
            // Example: with a 1080-pixel-wide screen the icons are 40 pixels, and the gun button
            // is centred at 540 - 2.25 × 40 = 450.
            this._WeaponWidth = screenWidth / 27.0;
            this._WeaponHeight = this._WeaponWidth;
            this._WeaponY = screenHeight / 100.0;

            DefinePanelPolygons();
            DefineMoneyPolygons();

            // Draws each button once with getRectangle set and keeps the rectangle for hit tests;
            // .Value needs a rectangle to come back. The cost argument here only changes the label
            // text drawn during this call.
            this._GunRectangle = DrawButton(Button.Gun, GunFrame, GunColour, -2.25, this._Difficulty, true).Value;
            this._BioHazardRectangle = DrawButton(Button.BioHazard, BioHazardFrame, BioHazardColour, -0.75, this._Difficulty * 3, true).Value;
            this._LaserRectangle = DrawButton(Button.Laser, LaserFrame, LaserColour, 0.75, this._Difficulty * 2, true).Value;
            this._NuclearRectangle = DrawButton(Button.Nuclear, NuclearFrame, NuclearColour, 2.25, this._Difficulty * 4, true).Value;

            // Only MouseMove and MouseDown are attached to the form's events.
            levelForm.MouseMove += new MouseEventHandler(MouseMove);
            levelForm.MouseDown +=new MouseEventHandler(MouseDown);
        }

        /// <summary>
        /// Places a dragged weapon when the left button is released and ends the drag.
        /// </summary>
        private void MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (this._DraggedButton != null)
                {
                    AddObjectToGame(this._DraggedButton.Value);
                }

                this._DraggedButton = null;
            }
        }

        /// <summary>
        /// Flips y because the mouse measures from the top while AddCharacter gets screenHeight
        /// minus y: with a 600-pixel screen, mouse y 100 becomes 500.
        /// </summary>
        private void AddObjectToGame(Button button)
        {
            switch (button)
            {
                case Button.Gun:
                    this._LevelForm.LevelData.AddCharacter(new VikingGunner( _LevelForm.Textures, _LevelForm.TextureFileNames, _Sound ), this._MouseX, this._ScreenHeight - this._MouseY);
                    break;
                case Button.BioHazard:
                    this._LevelForm.LevelData.AddCharacter(new VikingBioHazard( _LevelForm.Textures, _LevelForm.TextureFileNames, _Sound ), this._MouseX, this._ScreenHeight - this._MouseY);
                    break;
                case Button.Laser:
                    this._LevelForm.LevelData.AddCharacter(new VikingLazer( _LevelForm.Textures, _LevelForm.TextureFileNames, _Sound ), this._MouseX, this._ScreenHeight - this._MouseY);
                    break;
                case Button.Nuclear:
                    this._LevelForm.LevelData.AddCharacter(new VikingNuke( _LevelForm.Textures, _LevelForm.TextureFileNames, _Sound ), this._MouseX, this._ScreenHeight - this._MouseY);
                    break;

            }
        }

        private void MouseDown(object sender, MouseEventArgs e)
        {
            // While a weapon is being dragged, a press of any button places it and ends the
            // handler, so that same press can't start a new purchase.
            if (this._DraggedButton != null)
            {
                AddObjectToGame(this._DraggedButton.Value);
                this._DraggedButton = null;
                return;
            }

            if (this._DraggedButton == null)
            {
                // Starting a purchase needs an unset Win, a hovered button and the left button.
                if (_LevelForm.Win == null && this._ButtonBeneathCursor != null && e.Button == MouseButtons.Left)
                {
                    this._DraggedButton = this._ButtonBeneathCursor;
                    // Money is taken when the weapon is picked up, not when it is placed.
                    _LevelForm.LevelData.Money -= GetCost(this._DraggedButton.Value);
                    _LevelForm.Cursor = Cursors.NoMove2D;
                }
            }
        }

        public void MouseMove( object sender, MouseEventArgs e )
        {
            // Once the level's Win is set, the cursor position, hover and cursor shape are all
            // left as they were.
            if (_LevelForm.LevelData.Win == null)
            {
                this._MouseX = e.X;
                this._MouseY = e.Y;

                if (this._DraggedButton == null )
                {
                    if (_LevelForm.IsPaused == false)
                    {
                        // The first rectangle the cursor is over that the player can afford wins.
                        // Being over a button the player can't afford counts as no hover.
                        if (MouseHelper.IsOverRectangle(this._GunRectangle, _MouseX, _MouseY) && GetCost(Button.Gun) <= _LevelForm.LevelData.Money)
                        {
                            this._ButtonBeneathCursor = Button.Gun;
                        }
                        else if (MouseHelper.IsOverRectangle(this._BioHazardRectangle, _MouseX, _MouseY) && GetCost(Button.BioHazard) <= _LevelForm.LevelData.Money)
                        {
                            this._ButtonBeneathCursor = Button.BioHazard;
                        }
                        else if (MouseHelper.IsOverRectangle(this._LaserRectangle, _MouseX, _MouseY) && GetCost(Button.Laser) <= _LevelForm.LevelData.Money)
                        {
                            this._ButtonBeneathCursor = Button.Laser;
                        }
                        else if (MouseHelper.IsOverRectangle(this._NuclearRectangle, _MouseX, _MouseY) && GetCost(Button.Nuclear) <= _LevelForm.LevelData.Money)
                        {
                            this._ButtonBeneathCursor = Button.Nuclear;
                        }
                        else
                        {
                            this._ButtonBeneathCursor = null;
                        }
                    }
                    else
                    {
                        this._ButtonBeneathCursor = null;
                    }
                }
                else
                {
                    this._ButtonBeneathCursor = null;
                }

                // Cursor shape follows state: the move cursor while dragging, a hand over an
                // affordable button, and the default cursor otherwise.
                if (_DraggedButton != null)
                {
                    _LevelForm.Cursor = Cursors.NoMove2D;
                }
                else if (this._ButtonBeneathCursor != null)
                {
                    _LevelForm.Cursor = Cursors.Hand;
                }
                else
                {
                    _LevelForm.Cursor = Cursors.Default;
                }
            }
        }

        private void DefinePanelPolygons()
        {
            // Trapezoid in -1..1 screen space along the bottom edge: a base from x -0.3 to 0.3 at
            // y -1, and a top from -0.2 to 0.2 at y -0.79.
            this._ControlPanelPolygon = new List<double[]>(){
                new double[]{-0.3, -1.0},
                new double[]{0.3, -1.0},
                new double[]{0.2, -0.79},
                new double[]{-0.2, -0.79}};
            // The shadow widens the base corners by 3.5% (0.3 to 0.3105) and lifts the top edge to
            // -0.79 × 0.98 = -0.7742, so it shows past the panel on the sides and the top.
            this._ControlPanelShadowPolygon = new List<double[]>(){
                new double[]{_ControlPanelPolygon[0][0] * 1.035, _ControlPanelPolygon[0][1] * 1.0},
                new double[]{_ControlPanelPolygon[1][0] * 1.035, _ControlPanelPolygon[1][1] * 1.0},
                new double[]{_ControlPanelPolygon[2][0], _ControlPanelPolygon[2][1] * 0.98},
                new double[]{_ControlPanelPolygon[3][0], _ControlPanelPolygon[3][1] * 0.98}};
        }

        private void DefineMoneyPolygons()
        {
            // A smaller trapezoid hanging from the top edge, between y 0.9 and 1.0, behind the
            // money readout.
            this._MoneyPolygon = new List<double[]>(){
                new double[]{-0.15, 1.0},
                new double[]{0.15, 1.0},
                new double[]{0.1, 0.9},
                new double[]{-0.1, 0.9}};
            // The shadow widens the top corners by 7% (0.15 to 0.1605) and lowers the bottom edge
            // to 0.9 × 0.97 = 0.873, so it shows below and beside the panel.
            this._MoneyShadowPolygon = new List<double[]>(){
                new double[]{_MoneyPolygon[0][0] * 1.07, _MoneyPolygon[0][1] * 1.0},
                new double[]{_MoneyPolygon[1][0] * 1.07, _MoneyPolygon[1][1] * 1.0},
                new double[]{_MoneyPolygon[2][0], _MoneyPolygon[2][1] * 0.97},
                new double[]{_MoneyPolygon[3][0], _MoneyPolygon[3][1] * 0.97}};
        }

        /// <summary>
        /// Draws the price label and then the icon. The icon is greyed out when Money is below
        /// GetCost for that button, whatever the cost argument says. It returns the icon rectangle
        /// when getRectangle is true.
        /// </summary>
        private Rectangle? DrawButton(Button button, int frame, double[] colour, double xOffset, int cost, bool getRectangle)
        {
            double weaponX = _ScreenWidth / 2 + ( xOffset * this._WeaponWidth);

            GlHelpers.WordHelper.ShowWord(this._FontTextureId, string.Format("  ${0} ", cost), _ScreenWidth, _ScreenHeight, weaponX, this._WeaponY, 0.33, 1.0, 1.0, 1.0, 1.0 );

            if (GetCost(button) <= _LevelForm.LevelData.Money)
            {
                SetColour(button, 1.0);
            }
            else
            {
                Gl.glColor4d(0.5, 0.5, 0.5, 1.0);
            }

            return GlHelpers.GlShapeHelper.DrawTexturedQuad(this._ScreenWidth, this._ScreenHeight, this._WeaponsTextureId, this._WeaponWidth, this._WeaponHeight, this._WeaponY * 3, weaponX, frame, 2, 2, false, this._FontTextureId, getRectangle);
        }

        public void Draw()
        {
            // Shadows are drawn first in half-transparent black, and the panels go over them with
            // a faint 15% tint.
            Gl.glColor4d(0.0, 0.0, 0.0, 0.5);
            GlHelpers.GlShapeHelper.DrawUntexturedPolygon(this._ControlPanelShadowPolygon);
            GlHelpers.GlShapeHelper.DrawUntexturedPolygon(this._MoneyShadowPolygon);

            Gl.glColor4d(0.75, 1.0, 1.0, 0.15);
            GlHelpers.GlShapeHelper.DrawUntexturedPolygon(this._ControlPanelPolygon);
            GlHelpers.GlShapeHelper.DrawUntexturedPolygon(this._MoneyPolygon);

            DrawButton(Button.Gun, GunFrame, GunColour, -2.25, GetCost(Button.Gun), false);
            DrawButton(Button.BioHazard, BioHazardFrame, BioHazardColour, -0.75, GetCost(Button.BioHazard), false);
            DrawButton(Button.Laser, LaserFrame, LaserColour, 0.75, GetCost(Button.Laser), false);
            DrawButton(Button.Nuclear, NuclearFrame, NuclearColour, 2.25, GetCost(Button.Nuclear), false);

            if (this._DraggedButton.HasValue)
            {
                SetColour(this._DraggedButton.Value, 0.5);
                // The drag copy is drawn at half opacity, centred on the cursor: the flipped mouse
                // y minus half the icon height. The nested conditional picks the frame that
                // matches the dragged weapon.
                GlHelpers.GlShapeHelper.DrawTexturedQuad(this._ScreenWidth, this._ScreenHeight, this._WeaponsTextureId, this._WeaponWidth, this._WeaponHeight, this._ScreenHeight - _MouseY - (this._WeaponHeight * 0.5), this._MouseX,
                    this._DraggedButton.Value == Button.Gun ? GunFrame : (this._DraggedButton.Value == Button.BioHazard ? BioHazardFrame : (this._DraggedButton.Value == Button.Laser ? LaserFrame : NuclearFrame)), 2, 2, false, this._FontTextureId, false);
            }

            ShowMoney();
            ShowScore();
        }

        /// <summary>
        /// Prices are fixed and don't depend on the difficulty value. A value outside the four
        /// cases costs 0.
        /// </summary>
        private int GetCost(Button button)
        {
            int rc = 0;

            switch (button)
            {
                case Button.Gun:
                    rc = 400;
                    break;
                case Button.BioHazard:
                    rc = 600;
                    break;
                case Button.Laser:
                    rc = 800;
                    break;
                case Button.Nuclear:
                    rc = 1200;
                    break;
            }

            return rc;
        }

        private void ShowMoney()
        {
            // Money is drawn centred at 97% of the screen height, and the score at the same height
            // near the left edge.
            GlHelpers.WordHelper.ShowWord(this._FontTextureId, string.Format("${0}", _LevelForm.LevelData.Money), _ScreenWidth, _ScreenHeight, _ScreenWidth / 2, _ScreenHeight * 0.97, 0.333, 1.0, 1.0, 1.0, 1.0);
        }

        private void ShowScore()
        {
            GlHelpers.WordHelper.ShowWord(this._FontTextureId, string.Format("Score: {0}", _LevelForm.LevelData.Score), _ScreenWidth, _ScreenHeight, _ScreenWidth * 0.05, _ScreenHeight * 0.97, 0.333, 1.0, 1.0, 1.0, 1.0);
        }

        /// <summary>
        /// Sets the weapon's own colour with the given alpha: 1.0 for a button the player can
        /// afford, 0.5 for the drag copy.
        /// </summary>
        private void SetColour(Button button, double alpha)
        {
            switch (button)
            {
                case Button.Gun:
                    Gl.glColor4d( GunColour[0], GunColour[1], GunColour[2], alpha);
                    break;
                case Button.BioHazard:
                    Gl.glColor4d( BioHazardColour[0], BioHazardColour[1], BioHazardColour[2], alpha);
                    break;
                case Button.Laser:
                    Gl.glColor4d(LaserColour[0], LaserColour[1], LaserColour[2], alpha);
                    break;
                case Button.Nuclear:
                    Gl.glColor4d(NuclearColour[0], NuclearColour[1], NuclearColour[2], alpha);
                    break;
            }
        }

        private void ShowMousePosition()
        {
            // Shows the cursor coordinates and the hovered button's name, or "None", near the top
            // right.
            string actionName = (this._ButtonBeneathCursor.HasValue ? this._ButtonBeneathCursor.Value.ToString() : "None");
            string text = string.Format("{0}, {1}... {2}", this._MouseX, this._MouseY, actionName);

            GlHelpers.WordHelper.ShowWord(_FontTextureId, text, _ScreenWidth, _ScreenHeight, this._ScreenWidth * 0.9, this._ScreenHeight * 0.97, 0.4, 1, 1, 1, 1);
        }
        #endregion
    }
}
