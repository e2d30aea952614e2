/*
 * A defender that cannot be killed and fires volleys of blue bullets from its shoot animation,
 * either after landing or when RespondToNearbyType reports a nearby Viking. Each tick,
 * DoCharacterLogic first picks or pauses the animation. It then fires once the shoot animation
 * reaches frame 24 and re-arms when the frame drops below 24. While falling, it keeps the fall
 * animation cycling through its later frames.
 */
using System.Collections.Generic;
using _2dGlGame.Sprites;

namespace _2dGlGame.Characters
{
    /// <summary>
    /// Defender that cannot be killed; it fires a laser when a Viking is nearby.
    /// </summary>
    public class VikingLazer : Character
    {
        /// <summary>
        /// Set after a volley and cleared whenever the shoot animation is before frame 24, so each
        /// pass through the animation fires only once.
        /// </summary>
        private bool _IsHazardDispensed = false;
        private Sprites.VikingLazerSideSprite _VikingLazerSideSprite = new Sprites.VikingLazerSideSprite();

        public VikingLazer(int[] textures, List<string> textureFileNames, SoundHelper.Sound sound)
            : base(textures, textureFileNames, sound)
        {
        }

        public void Fall()
        {
            this.SetCurrentAnimation(_VikingLazerSideSprite.FallAnimation);
        }

        public void DispenseHazard()
        {
            this.SetCurrentAnimation(_VikingLazerSideSprite.ShootAnimation);
        }

        public override void DoCharacterLogic(double elapsedSeconds, List<Level.LevelDataItem> allCharacters, List<Level.Bullet> bullets)
        {
            if (this.IsFalling)
            {
                this.CurrentAnimation = _VikingLazerSideSprite.FallAnimation;
                this.IsAnimationPaused = false;
            }
            else if (RespondToNearbyType(typeof(Viking), _VikingLazerSideSprite.ShootAnimation, allCharacters))
            {
                this.IsAnimationPaused = false;
            }
            else
            {
                this.IsAnimationPaused = true;
                // With nothing to react to, the animation is frozen on frame 8, which is below the
                // firing threshold.
                this.CurrentFrame = 8;
            }

            if (CurrentAnimation == _VikingLazerSideSprite.ShootAnimation)
            {
                if (CurrentFrame >= 24)
                {
                    if (!_IsHazardDispensed)
                    {
                        for (double y = 0.5; y <= 1.5; y += 0.1)
                        {
                            // Bullets start a quarter of the width ahead of X on the facing side
                            // (Width * 0.5 / 2) and at 0.6 of the height above Y. Each loop pass
                            // adds one bullet 0.1 faster, so the volley spreads out along the line
                            // of fire.
                            bullets.Add(new Level.Bullet() { Red = 0, Green = 0.5, Blue = 1, X = X + (Width * 0.5 / (IsFacingRight ? 2 : -2)), Y = Y + Height * 0.6, VelocityX = IsFacingRight ? y : -y, VelocityY = 0 });
                        }

                        _IsHazardDispensed = true;
                        Sound.PlaySound("Lazer.ogg");
                    }
                }
                else
                {
                    _IsHazardDispensed = false;
                }
            }
            else if (CurrentAnimation == _VikingLazerSideSprite.FallAnimation)
            {
                // Keeps the fall animation looping within its later frames: frame 32 becomes 9 and
                // frame 40 becomes 17, so playback never returns to the first eight frames.
                while (this.CurrentFrame >= 32)
                {
                    this.CurrentFrame -= 23;
                }
            }
        }
        public override void OnLand()
        {
            DispenseHazard();
        }

        public override void OnFall()
        {
            Fall();
        }

        public override void OnTurn()
        {
        }

        public override void OnIsAtExit()
        {
        }

        public override double ScaleX
        {
            get { return 1.875; }
        }

        public override double ScaleY
        {
            get { return 2.5; }
        }

        public override double FramesPerSecond
        {
            get { return 30; }
        }

        public override Sprites.Animation DefaultAnimation
        {
            get { return _VikingLazerSideSprite.ShootAnimation; }
        }

        public override List<Sprites.Sprite> Sprites
        {
            get { return new List<Sprites.Sprite>() { this._VikingLazerSideSprite }; }
        }

        public override bool IsKillable
        {
            get { return false; }
        }
    }
}
