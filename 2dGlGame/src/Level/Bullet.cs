/*
 * Mutable projectile data: a colour, a position and velocity that LevelData advances each frame,
 * and a hit flag that dims its drawing.
 */
namespace _2dGlGame.Level
{
    public class Bullet
    {
        public double Red { get; set; }
        public double Green { get; set; }
        public double Blue { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double VelocityX { get; set; }
        public double VelocityY { get; set; }
        public bool HasHitTarget { get; set; }
    }
}
