/*
 * Draws text by treating the font texture as a sprite sheet of 15 by 8 cells. Each character is
 * looked up as a frame number and drawn as its own textured quad through GlShapeHelper, side by
 * side along one row. Character size comes from the screen size times a scale factor. The row is
 * placed around x, with y as its bottom edge.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GlHelpers
{
    public static class WordHelper
    {
        /// <summary>
        /// The sheet's name for TextureHelper's embedded-resource lookup, which matches it against
        /// the end of the resource names.
        /// </summary>
        public static String FontTextureFileName { get { return "Alphanumeric.png"; } }
        /// <summary>
        /// Maps each drawable character to its frame number in the 15-wide sheet, counted as in
        /// TextureHelper.GetTextureCoordinates. A character with no entry makes ShowWord throw
        /// KeyNotFoundException partway through, after the earlier characters are already drawn.
        /// </summary>
        private static Dictionary<char, Int32> _CharacterDictionary = new Dictionary<char, Int32>
        {
            { 'A', 31 },
            { 'B', 32 },
            { 'C', 33 },
            { 'D', 34 },
            { 'E', 35 },
            { 'F', 36 },
            { 'G', 37 },
            { 'H', 38 },
            { 'I', 39 },
            { 'J', 40 },
            { 'K', 41 },
            { 'L', 42 },
            { 'M', 43 },
            { 'N', 46 },
            { 'O', 47 },
            { 'P', 48 },
            { 'Q', 49 },
            { 'R', 50 },
            { 'S', 51 },
            { 'T', 52 },
            { 'U', 53 },
            { 'V', 54 },
            { 'W', 55 },
            { 'X', 56 },
            { 'Y', 57 },
            { 'Z', 58 },
            { 'a', 61 },
            { 'b', 62 },
            { 'c', 63 },
            { 'd', 64 },
            { 'e', 65 },
            { 'f', 66 },
            { 'g', 67 },
            { 'h', 68 },
            { 'i', 69 },
            { 'j', 70 },
            { 'k', 71 },
            { 'l', 72 },
            { 'm', 73 },
            { 'n', 76 },
            { 'o', 77 },
            { 'p', 78 },
            { 'q', 79 },
            { 'r', 80 },
            { 's', 81 },
            { 't', 82 },
            { 'u', 83 },
            { 'v', 84 },
            { 'w', 85 },
            { 'x', 86 },
            { 'y', 87 },
            { 'z', 88 },
            { '0', 91 },
            { '1', 92 },
            { '2', 93 },
            { '3', 94 },
            { '4', 95 },
            { '5', 96 },
            { '6', 97 },
            { '7', 98 },
            { '8', 99 },
            { '9', 100 },
            { ' ', 101 },
            { '!', 102 },
            { '@', 103 },
            { '/', 106 },
            { '$', 107 },
            { '%', 108 },
            { ':', 109 },
            { '&', 110 },
            { '*', 111 },
            { '(', 112 },
            { ')', 113 },
            { '-', 114 },
            { '<', 115 },
            { '?', 116 },
            { ',', 117 },
            { '.', 118 }
        };

        public static void ShowWord(Int32 textureId, String word, Double screenWidth, Double screenHeight, Double x, Double y, Double scale, Double red, Double green, Double blue, Double alpha)
        {
            // This colour stays current after the call returns.
            Tao.OpenGl.Gl.glColor4d(red, green, blue, alpha);

            //
            // Determine width height based on word size.
            //
            var characterWidth = GetCharacterWidth(screenWidth, scale);
            var characterHeight = GetCharacterHeight(screenHeight, scale);
            var wordWidth = characterWidth * word.Count();
            // Each quad is positioned by its centre, so the first character is centred half the
            // word width left of x and each later one a character width further right. Example: an
            // 800-wide screen at scale 0.25 gives characters about 4.67 wide, so two characters
            // are centred near x - 4.67 and x.
            var initialX = wordWidth / 2;

            //
            // Enumerate our string, display each letter.
            //
            for (Int32 i = 0; i < word.Length; i++)
            {
                // The 15 by 8 grid passed below must match the font sheet's layout for the
                // dictionary's frame numbers to land on the right cells.
                Char wordChar = word[i];
                
                //
                // Draw character.
                //
                GlShapeHelper.DrawTexturedQuad(screenWidth,
                                               screenHeight,
                                               textureId,
                                               characterWidth,
                                               characterHeight,
                                               y,
                                               x - initialX + (i * characterWidth),
                                               _CharacterDictionary[wordChar],
                                               15,
                                               8,
                                               false,
                                               null,
                                               false);
            }
        }

        private static Double GetCharacterWidth(Double screenWidth, Double scale)
        {
            // Example: a screen 856 wide at scale 1 gives characters 20 pixels wide.
            return screenWidth / 42.8 * scale;
        }

        private static Double GetCharacterHeight(Double screenHeight, Double scale)
        {
            // Example: a screen 384 high at scale 1 gives characters 20 pixels high.
            return screenHeight / 19.2 * scale;
        }
    }
}
