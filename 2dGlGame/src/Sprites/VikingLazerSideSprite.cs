/*
 * Holds the side-view laser Viking's fall and shoot animations and returns both in a new list on
 * each Animations read.
 */
using System.Collections.Generic;

namespace _2dGlGame.Sprites
{
    public class VikingLazerSideSprite : Sprite
    {
        public Animation FallAnimation = new Animation("VikingLazerSide.Fall.png", 8, 6);
        public Animation ShootAnimation = new Animation("VikingLazerSide.Shoot.png", 8, 6);

        public override List<Animation> Animations
        {
            get { return new List<Animation> { FallAnimation, ShootAnimation }; }
        }
    }
}
