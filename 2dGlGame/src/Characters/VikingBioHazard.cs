/*
 * An unkillable turret that, once on the ground, plays its dispense animation and fires one fan of
 * lime bullets forward per pass through it. DoCharacterLogic runs on each update and does two
 * things in order. It first picks the fall animation, the dispense animation, or a paused hold on
 * frame 8. It then acts on the current frame. OnLand and OnFall switch animations through
 * DispenseHazard and Fall. Bullets go straight into the shared list passed in, and LevelData moves
 * and draws them from there.
 */
using System.Collections.Generic;
using _2dGlGame.Level;
using _2dGlGame.Sprites;
using SoundHelper;
using Tao.OpenGl;

namespace _2dGlGame.Characters
{
    public class VikingBioHazard : Character
    {
        public VikingBioHazard(int[] textures, List<string> textureFileNames, Sound sound) : base(textures, textureFileNames, sound){}

        /// <summary>
        /// Latch that limits each pass through the dispense animation to one volley; it clears
        /// whenever that animation is below frame 24 again.
        /// </summary>
        private bool _IsHazardDispensed;

        private VikingBioHazardDiagonalSprite _VikingBioHazardDiagonalSprite = new VikingBioHazardDiagonalSprite();

        public void Fall()
        {
            SetCurrentAnimation(_VikingBioHazardDiagonalSprite.FallAnimation);
        }

        public void DispenseHazard()
        {
            SetCurrentAnimation(_VikingBioHazardDiagonalSprite.DispenseHazardAnimation);
        }

        public override void DoCharacterLogic(double elapsedSeconds, List<LevelDataItem> allCharacters, List<Bullet> bullets)
        {
            if (IsFalling)
            {
                CurrentAnimation = _VikingBioHazardDiagonalSprite.FallAnimation;
                IsAnimationPaused = false;
            }
            else if (RespondToNearbyType(typeof(Viking), _VikingBioHazardDiagonalSprite.DispenseHazardAnimation, allCharacters))
            {
                IsAnimationPaused = false;
            }
            else
            {
                IsAnimationPaused = true;
                // Holding on frame 8 also lets the latch clear on the next update while the
                // dispense animation is current, because 8 is below 24.
                CurrentFrame = 8;
            }
            if (CurrentAnimation == _VikingBioHazardDiagonalSprite.DispenseHazardAnimation)
            {
                if (CurrentFrame >= 24)
                {
                    if (!_IsHazardDispensed)
                    {
                        // Vertical velocity steps by 0.1 from -0.5 up to 0.5, which makes a fan.
                        // Each bullet starts a quarter of the width ahead on the facing side
                        // (Width*0.5/2) and at 60% of the height.
                        for (double y = -0.5; y <= 0.5; y += 0.1)
                        {
                            bullets.Add(new Bullet
                            {
                                Red = 0.5,
                                Green = 1,
                                Blue = 0,
                                X = X + Width * 0.5 / (IsFacingRight ? 2 : -2),
                                Y = Y + Height * 0.6,
                                VelocityX = IsFacingRight ? 1 : -1,
                                VelocityY = y
                            });
                        }
                        Sound.PlaySound("BioHazard.ogg");
                        _IsHazardDispensed = true;
                        
                    }
                }
                else
                {
                    _IsHazardDispensed = false;
                }

            }
            else if (CurrentAnimation == _VikingBioHazardDiagonalSprite.FallAnimation)
            {
                // Keeps the fall animation cycling through its later frames: reaching 32 wraps
                // back by 23, so frame 32 becomes 9.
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

        public override void OnTurn(){}

        public override void OnIsAtExit(){}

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
            get { return _VikingBioHazardDiagonalSprite.DispenseHazardAnimation; }
        }

        public override List<Sprite> Sprites
        {
            get { return new List<Sprite>{ _VikingBioHazardDiagonalSprite }; }
        }

        /// <summary>
        /// Because it is not killable, LevelData leaves it out of the win count, the exit check and
        /// the reward for removal.
        /// </summary>
        public override bool IsKillable { get { return false; } }
    }
}
