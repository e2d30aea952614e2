/*
 * Draws a level-selection menu with OpenGL: a centered row of small level thumbnails, the selected
 * level enlarged over a dark shadow, and three control icons below. TextureFiles fixes the name
 * order, with the two shared textures first and then the embedded resources sorted. Callers pass
 * texture ids parallel to a list of file names. The constructor resolves the shared ids, and the
 * first Show call builds a name-to-id map for all textures.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tao.OpenGl;
using GlHelpers;


namespace GameMenu {
    public class Menu {
        private static string _ControlTextureFileName = "Controls.png";
        private static string _ShadowTextureFileName = "Shadow.png";

        /// <summary>
        /// Rebuilt by reflection on every access. Union drops duplicates while keeping first
        /// occurrences, so the control and shadow names always sit at indices 0 and 1 and appear
        /// only once.
        /// </summary>
        public static List<string> TextureFiles {
            get {
                var preloadedTextures = new List<string>{_ControlTextureFileName, _ShadowTextureFileName};
                var allTexturesSorted = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceNames()
                    .Select(x => x.Replace("GameMenu.Resources.",string.Empty))
                    .OrderBy(x => x);
                return preloadedTextures.Union(allTexturesSorted).ToList();
            }
        }

        private Dictionary<string,int> _TextureDictionary = null;

        // We pre-load these textures, so the GameMenu module refers to them directly.
        private int _ControlTextureId;
        private int _ShadowTextureId;
        /// <summary>
        /// If either name is missing, IndexOf returns -1 and the array access throws.
        /// </summary>
        public Menu(int[] textures, List<string> textureFileNames) {
            _ControlTextureId = textures[textureFileNames.IndexOf(_ControlTextureFileName)];
            _ShadowTextureId = textures[textureFileNames.IndexOf(_ShadowTextureFileName)];
        }

        public void Show(string currentItem, int[] textures, List<string> textureFileNames, double elapsedSeconds, int screenWidth, int screenHeight) {
            if (_TextureDictionary == null) {
                LoadTextureDictionary(textures, textureFileNames);
            }
            Gl.glColor4d(1,1,1,1);
            double menuFrameSize = 64 ;
            // The thumbnails sit 64 + 48 + 48 = 160 units up, above the controls.
            ShowLevelImages(currentItem, elapsedSeconds, screenWidth, screenHeight, menuFrameSize + 48 + 48);
            ShowControls(screenWidth, screenHeight, menuFrameSize);
        }

        private void ShowLevelImages(string currentItem, double elapsedSeconds, int screenWidth, int screenHeight, double yOffset) {
            double bigImageWidth = (1280 * .22);
            double bigImageHeight = bigImageWidth * .75;
            double imageWidth = bigImageWidth * .5;
            double imageHeight = imageWidth * .75;
            // Indices 0 and 1 hold the shared textures, so only Count - 2 thumbnails are laid out.
            var menuWidth = Convert.ToDouble(TextureFiles.Count() - 2) * imageWidth;
            // The x positions are quad centers. With a 1280-wide screen and 3 levels, menuWidth =
            // 422.4 and xStart = 640 - 211.2 + 70.4 = 499.2, giving 499.2, 640 and 780.8.
            var xStart = Convert.ToDouble(screenWidth) / 2.0 - (menuWidth / 2 ) + imageWidth * .5;
            for (var i = 2; i < TextureFiles.Count(); i++) {
                var imageOffsetX = xStart + (imageWidth * Convert.ToDouble(i-2));
                // The selected level keeps its empty slot in the row and is drawn large below
                // instead.
                if (TextureFiles[i] != currentItem) {
                    GlShapeHelper.DrawTexturedQuad(screenWidth, screenHeight, _TextureDictionary[TextureFiles[i]], imageWidth * .9, imageHeight * .9, yOffset, imageOffsetX, null, false);
                }
            }
            // The black color tints the shadow texture. White is restored before the next quad, so
            // the big image keeps its own colors.
            Gl.glColor4d(0,0,0,1);
            GlShapeHelper.DrawTexturedQuad(screenWidth, screenHeight, _ShadowTextureId, bigImageWidth * 1.5 , bigImageHeight * 1.1, yOffset - 64, Convert.ToDouble(screenWidth) / 2, null, false);
            Gl.glColor4d(1,1,1,1);
            GlShapeHelper.DrawTexturedQuad(screenWidth, screenHeight, _TextureDictionary[currentItem], bigImageWidth * .9 , bigImageHeight * .9, yOffset - 16, Convert.ToDouble(screenWidth) / 2, null, false);

        }

        private void ShowControls(int screenWidth, int screenHeight, double yOffset) {
            var width = Convert.ToDouble(screenWidth);
            // The three icons are 80 apart around the center and differ only in the argument 0, 2
            // or 1.
            GlShapeHelper.DrawTexturedQuad(screenWidth, screenHeight, _ControlTextureId, 64, 64, yOffset, width / 2 - 80 , 0, 2, 2, false, null, true);
            GlShapeHelper.DrawTexturedQuad(screenWidth, screenHeight, _ControlTextureId, 64, 64, yOffset, width / 2, 2, 2, 2, false, null, true);
            GlShapeHelper.DrawTexturedQuad(screenWidth, screenHeight, _ControlTextureId, 64, 64, yOffset, width / 2 + 80 , 1, 2, 2, false, null, true);
        }

        private void LoadTextureDictionary(int[] textures, List<string> textureFileNames) {
            _TextureDictionary = new Dictionary<string, int>();
            // Each name is mapped to the id at its position in textureFileNames. A name missing
            // from that list makes the array access throw.
            TextureFiles.ForEach(x => _TextureDictionary.Add(x, textures[textureFileNames.IndexOf(x)]));
        }
    }
}
