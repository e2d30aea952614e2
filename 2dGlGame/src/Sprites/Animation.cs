/*
 * Describes one sprite-sheet animation as an image file split into FramesWide by FramesHigh
 * frames, plus the texture id the Character constructor assigns.
 */
namespace _2dGlGame.Sprites
{
    public class Animation
    {
        public Animation(string textureFileName, int framesWide, int framesHigh)
        {
            TextureFileName = textureFileName;
            FramesWide = framesWide;
            FramesHigh = framesHigh;
        }

        public string TextureFileName{ get; private set; }
        public int FramesWide { get; private set; }
        public int FramesHigh { get; private set; }
        public int TextureId { get; set; }
    }
}
