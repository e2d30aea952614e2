/*
 * An unkillable turret that, once on the ground, plays its shoot animation and releases one large
 * yellow burst per pass through it. The burst is built as a grid of horizontal and vertical
 * velocities. The flow matches VikingBioHazard: DoCharacterLogic picks the fall animation, the
 * shoot animation or a paused hold on frame 8, then acts on the frame. OnLand and OnFall switch
 * animations through DispenseHazard and Fall.
 */
using System.Collections.Generic;
using _2dGlGame.Level;
using _2dGlGame.Sprites;
using SoundHelper;
using Tao.OpenGl;

namespace _2dGlGame.Characters
{
    public class VikingNuke : Character
    {
        public VikingNuke(int[] textures, List<string> textureFileNames, Sound sound) : base(textures, textureFileNames, sound){}

        /// <summary>
        /// Set after a burst and cleared whenever the shoot animation is below frame 24, giving one
        /// burst per cycle.
        /// </summary>
        private bool _IsHazardDispensed;

        private VikingNukeFrontSprite _VikingNukeFrontSprite = new VikingNukeFrontSprite();

        public void Fall()
        {
            SetCurrentAnimation(_VikingNukeFrontSprite.FallAnimation);
        }

        public void DispenseHazard()
        {
            SetCurrentAnimation(_VikingNukeFrontSprite.ShootAnimation);
        }

        public override void DoCharacterLogic(double elapsedSeconds, List<LevelDataItem> allCharacters, List<Bullet> bullets)
        {
            if (IsFalling)
            {
                CurrentAnimation = _VikingNukeFrontSprite.FallAnimation;
                IsAnimationPaused = false;
            }
            else if (RespondToNearbyType(typeof(Viking), _VikingNukeFrontSprite.ShootAnimation, allCharacters))
            {
                IsAnimationPaused = false;
            }
            else
            {
                IsAnimationPaused = true;
                CurrentFrame = 8;
            }
            if (CurrentAnimation == _VikingNukeFrontSprite.ShootAnimation)
            {
                if (CurrentFrame >= 24)
                {
                    if (!_IsHazardDispensed)
                    {
                        // The outer loop gives horizontal speeds -0.5, -0.35, -0.2, -0.05, 0.1,
                        // 0.25 and 0.4, and the inner loop gives vertical speeds from -0.25
                        // towards 0.25 in 0.05 steps. Negative factors send bullets backwards, so
                        // the burst spreads to both sides. Facing left negates both components,
                        // which mirrors the pattern.
                        for (double factor = -0.5; factor <= 0.5; factor += 0.15)
                        {
                            for (double y = -0.25; y <= 0.25; y+= 0.05)
                            {
                                bullets.Add(new Bullet
                                {
                                    Red = 1,
                                    Green = 1,
                                    Blue = 0,
                                    X = X + Width * 0.5 / (IsFacingRight ? 2 : -2),
                                    Y = Y + Height * 0.6,
                                    VelocityX = IsFacingRight ? factor : -factor,
                                    VelocityY = IsFacingRight ? y : -y
                                });
                            }
                        }
                        // Setting the latch here stops later updates at frame 24 or above from
                        // firing again.
                        _IsHazardDispensed = true;
                        Sound.PlaySound("Nuke.ogg");
                        
                    }
                }
                else
                {
                    _IsHazardDispensed = false;
                }

            }
            else if (CurrentAnimation == _VikingNukeFrontSprite.FallAnimation)
            {
                // The fall animation wraps by 23 once it reaches 32, so frame 32 becomes 9.
                while (CurrentFrame >= 32)
                {
                    CurrentFrame -= 23;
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

        public override void OnTurn() { }

        public override void OnIsAtExit() { }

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

        public override Animation DefaultAnimation
        {
            get { return _VikingNukeFrontSprite.ShootAnimation; }
        }

        public override List<Sprite> Sprites
        {
            get { return new List<Sprite>{ _VikingNukeFrontSprite }; }
        }

        /// <summary>
        /// Because it is not killable, LevelData leaves it out of the win count, the exit check and
        /// the reward for removal.
        /// </summary>
        public override bool IsKillable { get { return false; } }
    }
}
