/*
 * A front-facing sprite with fall and shoot animations. Each comes from its own sheet with the
 * same two numeric arguments, and Animations returns a new list of both on each access.
 */
using System.Collections.Generic;

namespace _2dGlGame.Sprites
{
    public class VikingNukeFrontSprite : Sprite
    {
        public override List<Animation> Animations
        {
            get
            {
                return new List<Animation>
                {
                    FallAnimation,
                    ShootAnimation
                };
            }
        }

        public Animation FallAnimation = new Animation("VikingNukeFront.Fall.png", 8, 6);
        public Animation ShootAnimation = new Animation("VikingNukeFront.Shoot.png", 8, 6);
    }
}
