/*
 * Turns pixel colours from a level image into level item types, and those types into texture file
 * names. A colour lookup scans a table of RGBA keys by value, and any colour not in the table
 * becomes a Tile. Both tables are rebuilt on every property access. TextureFileNames gives each
 * file name once, so Door.png, used by both Entry and Exit, is listed a single time.
 */
using System.Collections.Generic;
using System.Linq;

namespace _2dGlGame.Level
{
    public class ColourMapper
    {
        /// <summary>
        /// The keys are byte arrays, which compare by reference, so lookups can't use the indexer.
        /// GetLevelItemTypeByColour compares each element instead.
        /// </summary>
        private static Dictionary<byte[], LevelItemType> ColourDictionary
        {
            get
            {
                var result = new Dictionary<byte[], LevelItemType>();

                //yellow - nothing
                result.Add(new byte[] { 255, 255, 0, 255 }, LevelItemType.None);

                //teal - bottom left edge
                result.Add(new byte[] { 0, 128, 128, 255 }, LevelItemType.TileBottomLeftEdge);

                //purple - bottom right edge
                result.Add(new byte[] { 128, 0, 128, 255 }, LevelItemType.TileBottomRightEdge);

                //green - door entry
                result.Add(new byte[] { 0, 255, 0, 255 }, LevelItemType.Entry);

                //red - door exit
                result.Add(new byte[] { 255, 0, 0, 255 }, LevelItemType.Exit);

                //white - platform
                result.Add(new byte[] { 255, 255, 255, 255 }, LevelItemType.Platform);

                //light blue - left edge of a platform
                result.Add(new byte[] { 0, 255, 255, 255 }, LevelItemType.PlatformLeftEdge);

                //magenta - right edge of a platform
                result.Add(new byte[] { 255, 0, 255, 255 }, LevelItemType.PlatformRightEdge);

                //olive - beam
                result.Add(new byte[] { 128, 128, 0, 255 }, LevelItemType.Beam);

                return result;
            }
        }

        /// <summary>
        /// Only None and Character have no entry here.
        /// </summary>
        private static Dictionary<LevelItemType, string> TextureDictionary
        {
            get
            {
                var result = new Dictionary<LevelItemType, string>();

                result.Add(LevelItemType.Tile, "Tile.png");
                result.Add(LevelItemType.TileBottomLeftEdge, "TileBottomLeftEdge.png");
                result.Add(LevelItemType.TileBottomRightEdge, "TileBottomRightEdge.png");

                result.Add(LevelItemType.Platform, "Platform.png");
                result.Add(LevelItemType.PlatformLeftEdge, "PlatformLeftEdge.png");
                result.Add(LevelItemType.PlatformRightEdge, "PlatformRightEdge.png");

                result.Add(LevelItemType.Entry, "Door.png");
                result.Add(LevelItemType.Exit, "Door.png");

                result.Add(LevelItemType.Beam, "Beam.png");

                return result;
            }
        }

        public static LevelItemType GetLevelItemTypeByColour(byte red, byte green, byte blue, byte alpha)
        {
            // Example: (255, 0, 0, 255) matches only the red key, so the result is Exit. (10, 10,
            // 10, 255) matches nothing.
            var results = ColourDictionary.ToList().Where(x => x.Key[0] == red && x.Key[1] == green && x.Key[2] == blue && x.Key[3] == alpha).ToList();

            // No match turns the colour into a solid Tile. This includes any listed colour whose
            // alpha isn't 255.
            if (results.Count != 1)
            {
                return LevelItemType.Tile;
            }
            else
            {
                return results.First().Value;
            }
        }

        public static string GetTextureFileNameByLevelItemType(LevelItemType levelItemType)
        {
            // Types with no texture, None and Character, give an empty string.
            if (!TextureDictionary.ContainsKey(levelItemType))
            {
                return string.Empty;
            }
            else
            {
                return TextureDictionary[levelItemType];
            }
        }

        public static string GetTextureFileNameByColour(byte red, byte green, byte blue, byte alpha)
        {
            // Any colour not in the table gives Tile, so it gets Tile.png.
            var levelItemType = GetLevelItemTypeByColour(red, green, blue, alpha);

            return GetTextureFileNameByLevelItemType(levelItemType);
        }

        public static List<string> TextureFileNames
        {
            get
            {
                // Distinct removes the repeated Door.png, so the nine entries give eight file
                // names.
                return TextureDictionary.ToList().Select(x => x.Value).Distinct().ToList();
            }
        }
    }

    /// <summary>
    /// Byte-backed. Tile is the fallback for unmapped colours and has no colour key of its own.
    /// </summary>
    public enum LevelItemType : byte
    {
        None = 0,
        Tile = 1,
        TileBottomLeftEdge = 2,
        TileBottomRightEdge = 3,
        Entry = 4,
        Exit = 5,
        Platform = 6,
        PlatformLeftEdge = 7,
        PlatformRightEdge = 8,
        Character = 9,
        Beam = 10
    }
}
