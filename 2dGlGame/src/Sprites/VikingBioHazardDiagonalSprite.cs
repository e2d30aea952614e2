/*
 * Holds the diagonal bio-hazard Viking's fall and dispense animations and returns both in a new
 * list on each Animations read.
 */
using System.Collections.Generic;

namespace _2dGlGame.Sprites
{
    public class VikingBioHazardDiagonalSprite : Sprite
    {
        public Animation FallAnimation = new Animation("VikingBioHazardDiagonal.Fall.png", 8, 6);
        public Animation DispenseHazardAnimation = new Animation("VikingBioHazardDiagonal.DispenseHazard.png", 8, 6);

        public override List<Animation> Animations
        {
            get { return new List<Animation> { FallAnimation, DispenseHazardAnimation }; }
        }
    }
}
