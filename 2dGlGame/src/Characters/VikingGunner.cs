/*
 * An unkillable gunner that fires single orange bullets straight ahead while its shooting
 * animation runs, and loops a fall animation while in mid-air. DoCharacterLogic first picks or
 * pauses the animation, then turns frame progress into shots. OnLand starts shooting from frame 8,
 * and OnFall starts falling.
 */
using _2dGlGame.Level;
using _2dGlGame.Sprites;
using SoundHelper;
using System.Collections.Generic;

namespace _2dGlGame.Characters
{
    public class VikingGunner : Character
    {
        public VikingGunner(int[] textures, List<string> textureFileNames, Sound sound) : base(textures, textureFileNames, sound){}

        private VikingGunnerSideSprite _VikingGunnerSideSprite = new VikingGunnerSideSprite();

        public void Fall()
        {
            SetCurrentAnimation(_VikingGunnerSideSprite.FallingAnimation);
        }

        public void Shoot()
        {
            SetCurrentAnimation(_VikingGunnerSideSprite.ShootingAnimation);
        }

        public override void DoCharacterLogic(double elapsedSeconds, List<LevelDataItem> allCharacters, List<Bullet> bullets)
        {
            if (IsFalling)
            {
                CurrentAnimation = _VikingGunnerSideSprite.FallingAnimation;
                IsAnimationPaused = false;
            }
            else if (RespondToNearbyType(typeof (Viking), _VikingGunnerSideSprite.ShootingAnimation, allCharacters))
            {

                IsAnimationPaused = false;
            }
            else
            {
                // Unlike the bio-hazard and nuke turrets, the frame is left where it stopped, so
                // shooting resumes from that point.
                IsAnimationPaused = true;
            }
            if (CurrentAnimation == _VikingGunnerSideSprite.ShootingAnimation)
            {
                // Each time the frame reaches 13, one bullet leaves half the width ahead and the
                // frame steps back 5, so the animation cycles through frames 8 to 12. A long
                // update that jumps to frame 18 fires twice: 18 → 13 → 8.
                while (CurrentFrame >= 13)
                {
                    Sound.PlaySound("Gunner.ogg");
                    bullets.Add(new Bullet
                    {
                        Red = 1,
                        Green = 0.25,
                        Blue = 0,
                        X = X + Width / (IsFacingRight ? 2 : -2),
                        Y = Y + Height * 0.6,
                        VelocityX = IsFacingRight ? 1 : -1,
                        VelocityY = 0
                    });
                    CurrentFrame -= 5;
                }

            }
            else if (CurrentAnimation == _VikingGunnerSideSprite.FallingAnimation)
            {
                // The fall animation wraps by 23 once it reaches 33, so 33 becomes 10.
                while (CurrentFrame >= 33)
                {
                    CurrentFrame -= 23;
                }
            }
        }

        public override void OnLand()
        {
            Shoot();
            // Starting at frame 8 means the first shot comes five frames after landing.
            CurrentFrame = 8;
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
            get { return _VikingGunnerSideSprite.ShootingAnimation; }
        }

        public override List<Sprite> Sprites
        {
            get { return new List<Sprite>{ _VikingGunnerSideSprite }; }
        }

        /// <summary>
        /// Because it is not killable, LevelData leaves it out of the win count, the exit check and
        /// the reward for removal.
        /// </summary>
        public override bool IsKillable { get { return false; } }
    }
}
