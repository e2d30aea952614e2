/*
 * Shows a logo on the game window for a set number of seconds, or until Escape, Return or Space is
 * pressed. It then sets Win so the base loop fades out and returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Tao.OpenGl;
using GlHelpers;

namespace _2dGlGame
{
    public class SplashGameForm : GameForm
    {
        private double _NumberOfSecondsToDisplay;

        public SplashGameForm(Form backingForm, int width, int height, double numberOfSecondsToDisplay)
            : base(backingForm, width, height)
        {
            _NumberOfSecondsToDisplay = numberOfSecondsToDisplay;

            this.KeyDown += new KeyEventHandler(SplashGameForm_KeyDown);
        }

        private void SplashGameForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Return || e.KeyCode == Keys.Space)
            {
                Win = true;
            }
        }

        public override void UpdatePlay(double elapsedSeconds)
        {
            // The remaining time counts down by each frame's elapsed time; it may go negative, and
            // any value at or below zero ends the splash.
            _NumberOfSecondsToDisplay -= elapsedSeconds;

            Gl.glColor4d(1.0d, 1.0d, 1.0d, 1.0d);
            GlHelpers.GlShapeHelper.DrawTexturedQuad(this.Width, this.Height, this.GetTextureByIndex((int)Texture.JalranoLogo), 256, 256,
                GetTextureByIndex((int)Texture.Font), false);
            if (_NumberOfSecondsToDisplay <= 0)
            {
                this.Win = true;
            }
        }

        /// <summary>
        /// Each value is used directly as a position in TextureFileNames, so the enum order must
        /// match the order of _TextureFiles.
        /// </summary>
        private enum Texture
        {
            JalranoLogo,
            Font
        }

        //the way it'll works, we have to have textures first... :(
        private Dictionary<Texture, string> _TextureFiles = new Dictionary<Texture, string>()
        {
            {Texture.JalranoLogo, "Jalrano.Logo.png"},
            {Texture.Font, WordHelper.FontTextureFileName}
        };

        /// <summary>
        /// _TextureFiles is a field initializer, so it is set before the base constructor loads
        /// textures through this property.
        /// </summary>
        public override List<string> TextureFileNames
        {
            get { return _TextureFiles.Select(x => x.Value).ToList(); }
        }
    }
}
