/*
 * A character that picks its animation from three sprite sheets (side, diagonal and front) and
 * moves sideways only while its run animation plays. Event hooks called by the base class
 * (landing, falling, turning, reaching the exit) switch to a set animation and jump to a fixed
 * frame. One speed multiplier scales both the distance moved and the animation frame rate, so the
 * steps stay in time with the frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _2dGlGame.Sprites;
using _2dGlGame.Level;
using SoundHelper;

namespace _2dGlGame.Characters
{
    public class Viking : Character
    {
        /// <summary>
        /// Starts at 1, but the constructor always replaces it with the value passed in.
        /// </summary>
        private double _SpeedMultiplier = 1;

        private VikingSideSprite _VikingSideSprite = new VikingSideSprite();
        private VikingDiagonalSprite _VikingDiagonalSprite = new VikingDiagonalSprite();
        private VikingFrontSprite _VikingFrontSprite = new VikingFrontSprite();

        public Viking(int[] textures, List<string> textureFileNames, Sound sound, double speedMultiplier) : base(textures, textureFileNames, sound)
        {
            _SpeedMultiplier = speedMultiplier;
        }

        public void HandStand()
        {
            SetCurrentAnimation(_VikingSideSprite.HandStandAnimation);
        }

        public void Run()
        {
            SetCurrentAnimation(_VikingSideSprite.RunAnimation);
        }

        public void ButtSmack()
        {
            SetCurrentAnimation(_VikingDiagonalSprite.ButtSmackAnimation);
        }

        public void OhNoYouDidnt()
        {
            SetCurrentAnimation(_VikingDiagonalSprite.OhnoyoudidntAnimation);
        }

        public void WootWoot()
        {
            SetCurrentAnimation(_VikingDiagonalSprite.WootWootAnimation);
        }

        public void HipWiggle()
        {
            SetCurrentAnimation(_VikingFrontSprite.HipWiggleAnimation);
        }

        public void SideKicks()
        {
            SetCurrentAnimation(_VikingFrontSprite.SideKicksAnimation);
        }

        /// <summary>
        /// Builds a new list on each access, in the order side, diagonal, front.
        /// </summary>
        public override List<Sprite> Sprites
        {
            get
            {
                return new List<Sprite>
                {
                    _VikingSideSprite,
                    _VikingDiagonalSprite,
                    _VikingFrontSprite
                };
            }
        }

        /// <summary>
        /// Inclusive frame ranges of the run animation in which the Viking moves at full pace; in
        /// any other frame it moves at a quarter of that pace.
        /// </summary>
        private List<int[]> RunningFrames = new List<int[]>()
        {
            new int[] { 0, 8 },
            new int[] { 16, 33 },
            new int[] { 40, 48 }
        };

        public override void DoCharacterLogic(double elapsedSeconds, List<LevelDataItem> allCharacters, List<Bullet> bullets)
        {
            // Only the run animation moves the character; every other animation leaves X
            // unchanged.
            if (_VikingSideSprite.RunAnimation == CurrentAnimation)
            {
                if (IsFalling)
                {
                    // The run check has already passed, so this tick still moves X. From the next
                    // tick on, the run condition fails and the Viking stops moving.
                    WootWoot();
                }

                // Example: facing right at frame 20, which lies in {16, 33}, so the factor is 1.
                // With 0.5 s elapsed, Width 10 and multiplier 1, X grows by 0.5*2*1*10*1 = 10. At
                // frame 10 the factor is .25, giving 2.5.
                X += elapsedSeconds * (IsFacingRight ? 2 : -2) * (RunningFrames.Where(x => x[0] <= CurrentFrame && x[1] >= CurrentFrame).Count() > 0 ? 1 : .25) * Width * _SpeedMultiplier;
            }
        }

        public override double ScaleX
        {
            get
            {
                return 1.875;
            }
        }

        public override double ScaleY
        {
            get
            {
                return 2.5;
            }
        }

        public override double FramesPerSecond
        {
            get
            {
                // 30 frames per second at multiplier 1, 60 at multiplier 2, matching the movement
                // scaling.
                return 30*_SpeedMultiplier;
            }
        }

        public override Animation DefaultAnimation
        {
            get
            {
                return _VikingSideSprite.RunAnimation;
            }
        }

        public override void OnLand()
        {
            OhNoYouDidnt();
            // The frame is set after the switch, so the landing animation starts at frame 12 and
            // not at its first frame.
            CurrentFrame = 12;
        }

        public override void OnFall()
        {
            WootWoot();
            CurrentFrame = 24;
        }

        public override void OnTurn()
        {
            HandStand();
            CurrentFrame = 4;
        }

        public override void OnIsAtExit()
        {
            // The exit sound plays, then the Viking switches to the front hip-wiggle animation.
            Sound.PlaySound("Exit.ogg");
            HipWiggle();
        }

        public override bool IsKillable
        {
            get
            {
                return true;
            }
        }
    }
}
