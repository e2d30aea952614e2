/*
 * Represents one placed level item, either a plain tinted tile or a wrapper around a Character.
 * For a character, position, size, texture id and exit state are read from and written to the
 * Character itself, so both views stay in step. Draw is the per-frame entry point: it records the
 * exit and fall target, turns a character at walls, and applies gravity. It then updates the
 * character and draws it with its tint and, if killable, a health bar.
 */
using System.Collections.Generic;
using _2dGlGame.Characters;
using GlHelpers;
using Tao.OpenGl;

namespace _2dGlGame.Level
{
    public class LevelDataItem
    {
        /// <summary>
        /// FallToY is set before ApplyGravity, so a changed target starts a fall in this same
        /// frame. The character is updated after it has moved.
        /// </summary>
        public void Draw(double elapsedSeconds, double fallToY, bool isWallInfront, bool isAtExit, List<LevelDataItem> allCharacters, List<Bullet> bullets)
        {
            IsAtExit = isAtExit;

            if (IsCharacter)
            {
                if (isWallInfront)
                {
                    Character.IsFacingRight = !Character.IsFacingRight;
                }
            }

            FallToY = fallToY;

            ApplyGravity(elapsedSeconds);

            if (ItemType == LevelItemType.Character)
            {
                Character.UpdateCharacter(elapsedSeconds, allCharacters, bullets);
                Gl.glColor4d(Character.Red, Character.Green, Character.Blue, Character.Alpha);
                GlShapeHelper.DrawTexturedQuad(ScreenWidth, ScreenHeight, TextureId, Width, Height, Y, X, Character.CurrentFrame, Character.CurrentAnimation.FramesWide, Character.CurrentAnimation.FramesHigh, Character.IsFacingRight, FontTexture, false);

                // The health bar is half the item's width and sits above it at 1.1 times the
                // height, with green and red colours split by HealthPortion.
                if (Character.IsKillable)
                    GlShapeHelper.DrawUntexturedLineWithHalfHalfColours(ScreenWidth, ScreenHeight, Width * 0.5, X, Y + Height * 1.1, new double[] { 0, 1, 0, 1 }, new double[] { 1, 0, 0, 1 }, Character.HealthPortion);
            }
            else
            {
                // Tile colours are stored as bytes and scaled to 0..1; for example, 128 becomes
                // about 0.5.
                Gl.glColor4d(Red / (double)255, Green / (double)255, Blue / (double)255, 1);
                GlShapeHelper.DrawTexturedQuad(ScreenWidth, ScreenHeight, TextureId, Width, Height, Y, X, FontTexture, false);
            }
        }

        #region CTORS/FIELDS/PROPERTIES
        /// <summary>
        /// Vertical speed in units per second; positive values move up.
        /// </summary>
        private double _VelocityY;

        public LevelDataItem()
        {
        }

        public bool IsCharacter
        {
            get { return ItemType == LevelItemType.Character; }
        }

        public LevelItemType ItemType { get; set; }
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public double ScreenWidth { get; set; }
        public double ScreenHeight { get; set; }
        public Character Character { get; set; }
        public int FontTexture { get; set; }

        double _X;
        double _Y;
        double _Width;
        double _Height;
        int _TextureId;

        public double Width
        {
            get { return IsCharacter ? Character.Width : _Width; }
            set
            {
                if (IsCharacter)
                {
                    Character.Width = value;
                }
                else
                {
                    _Width = value;
                }
            }
        }

        public double Height
        {
            get { return IsCharacter ? Character.Height : _Height; }
            set
            {
                if (IsCharacter)
                {
                    Character.Height = value;
                }
                else
                {
                    _Height = value;
                }
            }
        }

        /// <summary>
        /// The setter always stores _TextureId, but a character's id is read from its current
        /// animation.
        /// </summary>
        public int TextureId
        {
            get { return IsCharacter ? Character.CurrentTextureId : _TextureId; }
            set { _TextureId = value; }
        }

        public double X
        {
            get { return IsCharacter ? Character.X : _X; }
            set
            {
                if (IsCharacter)
                {
                    Character.X = value;
                }
                else
                {
                    _X = value;
                }
            }
        }

        public double Y
        {
            get { return IsCharacter ? Character.Y : _Y; }
            set 
            { 
                if (IsCharacter) 
                {
                    Character.Y = value; 
                }
                else
                {
                    _Y = value;
                }
            }
        }

        bool _IsFalling = false;
        public bool IsFalling
        {
            get { return _IsFalling; }
            set
            {
                _IsFalling = value;

                if (IsCharacter)
                    Character.IsFalling = value;
            }
        }

        double _FallToY;
        /// <summary>
        /// A changed target on a character starts a fall from rest. Draw sets this every frame, so
        /// an unchanged target does nothing.
        /// </summary>
        public double FallToY
        {

            get { return _FallToY; }
            set
            {
                if (IsCharacter && value != _FallToY)
                {
                    IsFalling = true;
                    _VelocityY = 0;
                }

                _FallToY = value;
            }
        }

        bool _IsAtExit = false;
        /// <summary>
        /// Only true is forwarded to the character, so a character's exit flag cannot be cleared
        /// through this item.
        /// </summary>
        public bool IsAtExit
        {
            get { return IsCharacter ? Character.IsAtExit : _IsAtExit; }
            set
            {
                _IsAtExit = value;

                if (value && IsCharacter)
                    Character.IsAtExit = value;
            }
        }
        #endregion CTORS/FIELDS/PROPERTIES

        #region APPLY PHYSICS
        /// <summary>
        /// While falling, Y moves by the velocity, and a character below 0 loses all health. A dead
        /// character at rest gets a target of -ScreenHeight, which starts a fall, plus an upward
        /// kick of ScreenHeight / 2, so it hops and then drops off screen.
        /// </summary>
        private void ApplyGravity(double elapsedSeconds)
        {
            if (IsFalling)
            {
                Y += _VelocityY * elapsedSeconds;

                if (IsCharacter)
                    if (Y < 0)
                        Character.HealthPortion = 0;
            }
            else
            {
                if (IsCharacter)
                {
                    if (Character.HealthPortion <= 0)
                    {
                        FallToY = -ScreenHeight;
                        _VelocityY = (ScreenHeight / 2);
                    }
                }
            }

            // Below the target while moving down, the item lands and snaps to the target when its
            // speed is under one Height. Otherwise it bounces by dividing the velocity by -(0.0035
            // * ScreenHeight); with ScreenHeight 600, a velocity of -300 becomes about 142.9
            // upward.
            if (Y < _FallToY && _VelocityY < 0)
            {
                if (_VelocityY > -Height)
                {
                    _VelocityY = 0;
                    IsFalling = false;
                    Y = _FallToY;
                }
                else
                {
                    _VelocityY /= -(0.0035 * ScreenHeight);
                }
            }
            else if (Y > _FallToY)
            {
                // Above the target, gravity pulls down at 0.9 ScreenHeight per second squared.
                // Below it while rising or still, the item is pushed up at 0.3 ScreenHeight per
                // second squared.
                _VelocityY -= (0.9 * ScreenHeight) * (elapsedSeconds);
            }
            else if (Y < _FallToY)
            {
                _VelocityY += (0.3 * ScreenHeight) * (elapsedSeconds);
            }
        }
        #endregion APPLY PHYSICS
    }
}
