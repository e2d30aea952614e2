/*
 * Drives a game character's per-frame state: hit tint, fade, bullet damage, facing and
 * sprite-sheet animation. The constructor links every animation of the subclass's Sprites to a
 * loaded texture id by matching file names. Each frame, UpdateCharacter eases the tint and alpha,
 * applies bullet strikes when the character is killable, runs the subclass's DoCharacterLogic, and
 * then advances the animation frame. Subclasses supply the sprites, default animation, frame rate
 * and the OnFall, OnLand, OnTurn and OnIsAtExit hooks that the property setters fire.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GlHelpers;
using Tao.OpenGl;
using _2dGlGame.Level;
using _2dGlGame.Sprites;
using SoundHelper;

namespace _2dGlGame.Characters
{
    public abstract class Character
    {
        public Character(int[] textures, List<string> textureFileNames, Sound sound)
        {
            Sound = sound;

            // textures and textureFileNames are parallel lists, so a file's id is taken from that
            // file's index. Each animation's file name must appear in the list, or IndexOf returns
            // -1 and the array access throws. When either list is null, texture ids stay 0.
            if (textures != null && textureFileNames != null)
            {
                Sprites.SelectMany(x => x.Animations).ToList().ForEach(x => x.TextureId = textures[textureFileNames.IndexOf(x.TextureFileName)]);
            }
        }

        #region PUBLIC METHODS

        public void UpdateCharacter(double elapsedSeconds, List<LevelDataItem> allCharacters, List<Bullet> bullets)
        {
            // A hit sets Green and Blue to 0, which leaves the character red. Both recover at 0.9
            // per second and are clamped to 1 together; for example, 0.5 s after a hit each is
            // 0.45, and both are restored after about 1.1 s.
            if (Green < 1 || Blue < 1)
            {
                Green += 0.9 * elapsedSeconds;
                Blue += 0.9 * elapsedSeconds;

                if (Green > 1 || Blue > 1)
                {
                    Green = 1;
                    Blue = 1;
                }
            }

            // The character fades out at 0.9 per second once it is at the exit or out of health.
            // Otherwise it fades in from its starting Alpha of 0.01. Only the upper bound is
            // clamped here.
            if (IsAtExit || HealthPortion <= 0)
            {
                Alpha -= 0.9 * elapsedSeconds;
            }
            else if (Alpha < 1)
            {
                Alpha += 0.9 * elapsedSeconds;
            }

            if (Alpha > 1)
                Alpha = 1;

            // Damage is applied before DoCharacterLogic, so the subclass sees this frame's
            // HealthPortion.
            if (IsKillable)
            {
                CalculateBulletStrikes(bullets);
            }

            DoCharacterLogic(elapsedSeconds, allCharacters, bullets);

            // The countdown is topped up by one frame period rather than reset, so leftover time
            // carries over, and at most one frame advances per call. For example, at 24 frames per
            // second the period is about 0.0417 s.
            if (CurrentAnimation != null && !IsAnimationPaused)
            {
                _CountDownToFrameChange -= elapsedSeconds;

                if (_CountDownToFrameChange <= 0)
                {
                    CurrentFrame++;

                    // Frames count from 1. On an 8 by 6 sheet, reaching 48 ends the animation and
                    // hands back to DefaultAnimation at frame 1.
                    if (CurrentFrame >= (CurrentAnimation.FramesWide * CurrentAnimation.FramesHigh) )
                    {
                        CurrentAnimation = DefaultAnimation;
                        CurrentFrame = 1;
                    }	

                    _CountDownToFrameChange += (1 / FramesPerSecond);	
                }
            }
        }

        /// <summary>
        /// The hit box is centred on X with Width and runs from Y up to Y + Height. Each striking
        /// bullet removes 0.01 of health and is marked HasHitTarget, so no later check counts it
        /// again. A character with no health takes no more hits; from full health it takes about
        /// 100.
        /// </summary>
        private void CalculateBulletStrikes(List<Bullet> bullets)
        {
            if (HealthPortion > 0)
            {
                List<Bullet> strikingBullets = bullets.Where(b => !b.HasHitTarget && b.X >= X - Width / 2 && b.X <= X + Width / 2 && b.Y <= Y + Height && b.Y >= Y).ToList();

                if (strikingBullets.Count() > 0)
                {
                    Green = 0;
                    Blue = 0;
                }

                strikingBullets.ForEach(bullet => { HealthPortion -= 0.01; bullet.HasHitTarget = true; });
            }
        }


        /// <summary>
        /// Restarts the given animation at frame 1, with a full frame period before the first
        /// change.
        /// </summary>
        public void SetCurrentAnimation(Animation animation)
        {
            CurrentAnimation = animation;
            CurrentFrame = 1;

            _CountDownToFrameChange = (1 / FramesPerSecond);
        }

        /// <summary>
        /// Turns toward the nearer matching character on the same line and switches to
        /// responseAnimation without resetting CurrentFrame; equal distances face right. Returns
        /// false and changes nothing while falling or when no match exists on either side.
        /// </summary>
        public bool RespondToNearbyType(Type type, Animation responseAnimation, List<LevelDataItem> allCharacters)
        {
            bool valueReturned = true;

            if (!IsFalling)
            {
                double? distanceToLeft = DistanceToVisibleType(allCharacters, false, type);
                double? distanceToRight = DistanceToVisibleType(allCharacters, true, type);

                if (distanceToLeft != null && distanceToRight != null)
                {
                    if (distanceToLeft.Value < distanceToRight.Value)
                    {
                        IsFacingRight = false;
                    }
                    else
                    {
                        IsFacingRight = true;
                    }
                }
                else if (distanceToLeft != null)
                {
                    IsFacingRight = false;
                }
                else if (distanceToRight != null)
                {
                    IsFacingRight = true;
                }
                else
                {
                    valueReturned = false;
                }
            }
            else
            {
                valueReturned = false;
            }

            if (valueReturned)
            {
                CurrentAnimation = responseAnimation;
            }

            return valueReturned;
        }

        /// <summary>
        /// Finds the nearest character of exactly the given runtime type on one side; subclasses do
        /// not match. A tile counts as on the same line when its Y is within this character's
        /// Height of Y. Returns the horizontal distance, or null if there is none; the character
        /// itself never matches, since its X is not strictly left or right of itself.
        /// </summary>
        private double? DistanceToVisibleType(List<LevelDataItem> allCharacters, bool toRight, Type type)
        {
            LevelDataItem foundTile = allCharacters.Where
                (
                tile => tile.IsCharacter && tile.Character.GetType() == type   // Must be of type Type
                ).Where
                (
                tile => Y > tile.Y - Height && Y < tile.Y + Height	// Same Line
                ).Where
                (
                tile => (toRight && tile.X > X) || (!toRight && tile.X < X)       // If looking Right, must be to the right
                ).OrderBy(tile => Math.Abs(X - tile.X))               // Sort by Distance
                .FirstOrDefault();                                      // Nearest Object

            if (foundTile == null)
                return null;
            else
                return Math.Abs(X - foundTile.X);
        }

        #endregion PUBLIC METHODS

        #region FIELDS/PROPERTIES
        /// <summary>
        /// Seconds left before the next frame change.
        /// </summary>
        private double _CountDownToFrameChange;
        private Animation _CurrentAnimation;
        private bool _IsFalling = false;
        private bool _IsFacingRight = false;
        private bool _IsAtExit = false;

        public double Red = 1;
        public double Green = 1;
        public double Blue = 1;
        public double Alpha = 0.01;

        public double HealthPortion = 1;

        /// <summary>
        /// Falls back to DefaultAnimation whenever no animation has been set.
        /// </summary>
        public Animation CurrentAnimation
        {
            get
            {
                if (_CurrentAnimation == null)
                    _CurrentAnimation = DefaultAnimation;

                return _CurrentAnimation;
            }
            set
            {
                _CurrentAnimation = value;
            }
        }
        /// <summary>
        /// Every assignment fires OnFall or OnLand, even when the value is unchanged.
        /// </summary>
        public bool IsFalling
        {
            get { return _IsFalling; }
            set
            {
                _IsFalling = value;

                if (value)
                    OnFall();
                else
                    OnLand();
            }
        }
        /// <summary>
        /// OnTurn runs on every assignment and before the new value is stored, so it sees the old
        /// facing.
        /// </summary>
        public bool IsFacingRight
        {
            get { return _IsFacingRight; }
            set
            {
                OnTurn();

                _IsFacingRight = value;
            }
        }
        /// <summary>
        /// OnIsAtExit fires only on a change from false to true.
        /// </summary>
        public bool IsAtExit
        {
            get { return _IsAtExit; }
            set
            {
                if (value && _IsAtExit == false)
                {
                    OnIsAtExit();
                }

                _IsAtExit = value;
            }
        }

        /// <summary>
        /// Distinct file names across all sprites, the same names the constructor looks up.
        /// </summary>
        public List<string> TextureFileNames
        {
            get { return Sprites.SelectMany(x => x.TextureFileNames).Distinct().ToList(); }
        }

        public int CurrentFrame { get; set; }
        public int CurrentTextureId
        {
            get
            {
                return CurrentAnimation.TextureId;
            }
        }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public bool IsAnimationPaused { get; set; }

        public Sound Sound { get; private set; }

        #endregion FIELDS/PROPERTIES

        #region ABSTRACT METHODS/PROPERTIES
        public abstract void DoCharacterLogic(double elapsedSeconds, List<LevelDataItem> allCharacters, List<Bullet> bullets);
        public abstract void OnLand();
        public abstract void OnFall();
        public abstract void OnTurn();
        public abstract void OnIsAtExit();
        public abstract double ScaleX { get; }
        public abstract double ScaleY { get; }
        public abstract double FramesPerSecond { get; }
        public abstract List<Sprite> Sprites { get; }
        public abstract Animation DefaultAnimation { get; }
        public abstract bool IsKillable { get; }
        #endregion ABSTRACT METHODS/PROPERTIES
    }
}
