/*
 * Groups the animations each viking character kind can play. Each subclass holds its animations in
 * public fields and returns them through Animations, which Character uses to assign texture ids
 * and to gather file names for loading. Every animation here uses an 8 by 6 frame grid.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace _2dGlGame.Sprites
{
    public abstract class Sprite
    {
        /// <summary>
        /// Distinct file names across this sprite's animations.
        /// </summary>
        public List<string> TextureFileNames
        {
            get { return Animations.Select(x => x.TextureFileName).Distinct().ToList(); }
        }

        protected Sprite()
        {
        }

        public abstract List<Animation> Animations { get; }
    }

    public class VikingSideSprite : Sprite
    {
        public Animation RunAnimation = new Animation("VikingSide.Run.png", 8, 6);
        public Animation HandStandAnimation = new Animation("VikingSide.HandStand.png", 8, 6);

        /// <summary>
        /// A new list is built on each call, but it holds the field instances, so texture ids set
        /// through it stay on the fields.
        /// </summary>
        public override List<Animation> Animations
        {
            get { return new List<Animation>() { RunAnimation, HandStandAnimation }; }
        }
    }

    public class VikingFrontSprite : Sprite
    {
        public Animation SideKicksAnimation = new Animation("VikingFront.SideKicks.png", 8, 6);
        public Animation HipWiggleAnimation = new Animation("VikingFront.HipWiggle.png", 8, 6);

        public override List<Animation> Animations
        {
            get { return new List<Animation>() { SideKicksAnimation, HipWiggleAnimation }; }
        }
    }

    public class VikingDiagonalSprite : Sprite
    {
        public Animation WootWootAnimation = new Animation("VikingDiagonal.WootWoot.png", 8, 6);
        public Animation ButtSmackAnimation = new Animation("VikingDiagonal.ButtSmack.png", 8, 6);
        public Animation OhnoyoudidntAnimation = new Animation("VikingDiagonal.Ohnoyoudidnt.png", 8, 6);

        public override List<Animation> Animations
        {
            get { return new List<Animation>() { WootWootAnimation, ButtSmackAnimation, OhnoyoudidntAnimation }; }
        }
    }

    public class VikingGunnerSideSprite : Sprite
    {
        public Animation ShootingAnimation = new Animation("VikingGunnerSide.Shooting.png", 8, 6);
        public Animation FallingAnimation = new Animation("VikingGunnerSide.Falling.png", 8, 6);

        public override List<Animation> Animations
        {
            get { return new List<Animation>() { ShootingAnimation, FallingAnimation }; }
        }
    }
}
