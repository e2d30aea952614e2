/*
 * Builds a level from an embedded PNG, where each pixel maps to one grid cell, and then runs it
 * frame by frame. The constructor sorts every pixel by colour into tiles, platforms, beams, an
 * entry and an exit, sizing the cells so the image fills the screen. Each Draw call purges spent
 * bullets and characters, draws every item with its floor, wall and exit tests, moves the bullets,
 * shows the counters, and releases Vikings from the entry in timed waves. Money, score, lives and
 * the nullable Win flag are the state the game reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using _2dGlGame.Characters;
using GlHelpers;
using SoundHelper;
using Tao.OpenGl;
using UserData;

namespace _2dGlGame.Level
{
    public static class Weapons
    {
        public static string WeaponsTextureFileName = "Weapons.png";
    }
    public class LevelData : IDisposable
    {
        private List<LevelDataItem> _Items;

        private List<LevelDataItem> _Platforms;

        private List<LevelDataItem> _Tiles;

        private List<LevelDataItem> _Characters;

        private LevelDataItem _LevelEntryPoint;

        private LevelDataItem _LevelExitPoint;

        public int NumberOfWaves;

        public int CurrentWave;

        /// <summary>
        /// Vikings released so far in the current wave; it returns to 0 after the tenth, which also
        /// starts the gap before the next wave.
        /// </summary>
        private int _NumberOfVikingsReleased;

        /// <summary>
        /// Seconds until the next release, so the first Viking comes after 5 seconds.
        /// </summary>
        private double _TimeToNextRelease = 5;

        private int[] _Textures;

        private List<string> _TextureFileNames;

        private Sound _Sound;

        private double _HalfCellHeight;

        private double _HalfCellWidth;

        private double _TwiceCellWidth;

        private int _FontTextureId;

        private long _Score;

        /// <summary>
        /// Reduced by one on each IsAtExit call that finds a unit at the exit.
        /// </summary>
        private int _livesRemaining = 10;

        private string _LevelPngFileName;

        public LevelData(List<string> textureFileNames, int[] textures, int fontTextureId, string levelPngFileName, double screenWidth, double screenHeight, int numberOfWaves, Sound sound)
        {
            _LevelPngFileName = levelPngFileName;
            _Sound = sound;
            _Textures = textures;
            _TextureFileNames = textureFileNames;
            NumberOfWaves = numberOfWaves;
            // Starting money; each killable Viking removed away from the exit adds 100.
            Money = 1600;
            _FontTextureId = fontTextureId;
            ScreenWidth = screenWidth;
            ScreenHeight = screenHeight;
            _Items = new List<LevelDataItem>();
            _Platforms = new List<LevelDataItem>();
            _Tiles = new List<LevelDataItem>();
            using (var levelPngBitmap = TextureHelper.GetBitmapFromEmbeddedResource(levelPngFileName, new List<Assembly> { typeof(LevelData).Assembly }))
	        {
                Bullets = new List<Bullet>();
                _Characters = new List<LevelDataItem>();
                _Platforms = new List<LevelDataItem>();
                var levelPixelData = TextureHelper.GetRgbaBitmapDataFromBitmap(levelPngBitmap);
                // One pixel per cell: a 1920-wide screen and a 48-pixel-wide image give 40-unit
                // cells.
                CellWidth = screenWidth/levelPngBitmap.Width;
                CellHeight = screenHeight/levelPngBitmap.Height;
                _TwiceCellWidth = CellWidth*2;
                _HalfCellHeight = CellHeight / 2;
                _HalfCellWidth = CellWidth / 2;

                IntPtr curPixel = levelPixelData.Scan0;
                // Copies every row into one managed array, which the loop reads as consecutive
                // 4-byte pixels while tracking the column and row itself.
                int bytes  = Math.Abs(levelPixelData.Stride) * levelPixelData.Height;
                byte[] rgbaValues = new byte[bytes];
                Marshal.Copy(curPixel, rgbaValues, 0, bytes);

                double xPosition = 0;
                double yPosition = 0;

                for (var i = 0; i < rgbaValues.Length; i += 4)
                {
                    var red = rgbaValues[i];
                    var green = rgbaValues[i + 1];
                    var blue = rgbaValues[i + 2];
                    var alpha = rgbaValues[i + 3];
                    
                    // Neighbouring pixels in the byte array, falling back to the current pixel at
                    // either end; bottom-edge tiles take their colour from these.
                    var previousRed = i >= 4? rgbaValues[i-4] : red;
                    var previousGreen = i >= 4 ? rgbaValues[i - 3] : green;
                    var previousBlue = i >= 4 ? rgbaValues[i - 2] : blue;

                    var nextRed = i < rgbaValues.Length-4? rgbaValues[i+4] : red;
                    var nextGreen = i < rgbaValues.Length - 4 ? rgbaValues[i + 5] : green;
                    var nextBlue = i < rgbaValues.Length - 4 ? rgbaValues[i + 6] : blue;

                    var itemType = ColourMapper.GetLevelItemTypeByColour(red, green, blue, alpha);
                    var isAnyKindOfPlatform = itemType == LevelItemType.Platform || itemType == LevelItemType.PlatformLeftEdge || itemType == LevelItemType.PlatformRightEdge ||  itemType == LevelItemType.Beam;
                    var isEntryOrExit = itemType == LevelItemType.Entry|| itemType == LevelItemType.Exit;
                    var isBeam = itemType == LevelItemType.Beam;
                    if (itemType != LevelItemType.None)
                    {
                        var x = xPosition * CellWidth + CellWidth/2;
                        // Platforms and beams shift by half a row and the entry and exit by a full
                        // row; the entry and exit span 3×3 cells, and beams are two cells tall.
                        // Example: a platform pixel at column 2, row 10, with 40×30 cells, gives x
                        // = 2*40+20 = 100 and y = (10-0.5)*30 = 285.
                        var y = (isAnyKindOfPlatform ? yPosition - 0.5 : isEntryOrExit? yPosition - 1 : yPosition) * CellHeight;
                        var width = isEntryOrExit ? CellWidth * 3 : CellWidth;
                        var height = isEntryOrExit ? CellHeight * 3 : isBeam ? CellHeight*2 : CellHeight;

                        // Platforms and beams draw white, the exit (255,64,64) and the entry
                        // (64,255,64). Bottom right-edge and left-edge tiles copy the pixel before
                        // or after them, and everything else keeps its own colour. TextureId is
                        // found by the file name's index, so the name list and texture array must
                        // line up.
                        var levelItem = new LevelDataItem
                        {
                            ScreenWidth = this.ScreenWidth,
                            ScreenHeight = this.ScreenHeight,
                            ItemType = itemType,
                            Red = isAnyKindOfPlatform ? (byte)255 : itemType == LevelItemType.TileBottomRightEdge ? previousRed : itemType == LevelItemType.Exit ? (byte)255 : itemType == LevelItemType.Entry ? (byte)64 : itemType == LevelItemType.TileBottomLeftEdge? nextRed : isBeam? (byte)255 : red,
                            Green = isAnyKindOfPlatform ? (byte)255 : itemType == LevelItemType.TileBottomRightEdge ? previousGreen : itemType == LevelItemType.Exit ? (byte)64 : itemType == LevelItemType.Entry ? (byte)255 : itemType == LevelItemType.TileBottomLeftEdge? nextGreen : isBeam ? (byte)255 : green,
                            Blue = isAnyKindOfPlatform ? (byte)255 : itemType == LevelItemType.TileBottomRightEdge ? previousBlue : itemType == LevelItemType.Exit ? (byte)64 : itemType == LevelItemType.Entry ? (byte)64 : itemType == LevelItemType.TileBottomLeftEdge? nextBlue : isBeam ? (byte)255 : blue,
                            TextureId = textures[textureFileNames.IndexOf(ColourMapper.GetTextureFileNameByLevelItemType(itemType))],
                            X = x,
                            Y = y,
                            Width = width,
                            Height = height,
                            FallToY = y,
                            FontTexture = _FontTextureId,
                        };

                        _Items.Add(levelItem);
                        // Only plain Tile items become walls for IsWallInFront; edge tiles are
                        // drawn but not listed. If the image has several entry or exit pixels, the
                        // last one in scan order wins.
                        switch (levelItem.ItemType)
                        {
                            case LevelItemType.Tile :
                                _Tiles.Add(levelItem);
                                break;
                            case LevelItemType.Entry :
                                _LevelEntryPoint = levelItem;
                                break;
                            case LevelItemType.Exit :
                                _LevelExitPoint = levelItem;
                                break;
                            case LevelItemType.Beam :
                            case LevelItemType.Platform :
                            case LevelItemType.PlatformLeftEdge:
                            case LevelItemType.PlatformRightEdge:
                                _Platforms.Add(levelItem);
                                break;
                        }
                    }
                    xPosition ++;
                    if (xPosition >= levelPngBitmap.Width)
                    {
                        xPosition = 0;
                        yPosition ++;
                    }
                }
                levelPngBitmap.UnlockBits(levelPixelData);
	        }
        }

        public void AddCharacter(Character character, double x, double y)
        {
            var width = character.ScaleX * CellWidth;
            var height = character.ScaleY * CellHeight;
            // Units face right when the entry lies in the left half of the screen.
            character.IsFacingRight = _LevelEntryPoint.X < (ScreenWidth/2);
            // FallToY is the floor below the spawn point, computed once here; Draw passes it on
            // while the item is falling.
            var characterDataItem = new LevelDataItem
            {
                Character = character,
                ScreenWidth = this.ScreenWidth,
                ScreenHeight = this.ScreenHeight,
                ItemType = LevelItemType.Character,
                Red = 255, 
                Green = 255, 
                Blue = 255,
                TextureId = character.CurrentTextureId,
                X = x,
                Y =  y,
                Width = width,
                Height = height,
                FallToY = GetPlatformYBelow(x, y, width),
                FontTexture = _FontTextureId,
            };
            _Items.Add(characterDataItem);
            _Characters.Add(characterDataItem);
        }

        public void AddCharacter(Character character)
        {
            // Spawns 0.4 of a cell (HalfCellWidth/1.25) right of the entry centre and half a cell
            // along Y.
            AddCharacter(character, _LevelEntryPoint.X + _HalfCellWidth / 1.25, _LevelEntryPoint.Y+CellHeight/2);
        }

        public void Draw(double elapsedSeconds)
        {
            // Purging first keeps removed bullets and characters from being drawn or tested this
            // frame. Both helpers copy their matches into a list before removing them, because
            // removing from a List while LINQ enumerates it throws.
            RemoveOffScreenBullets();
            RemoveExpiredCharacters();
            // The floor Y is FallToY for falling characters, a fresh platform lookup for standing
            // ones, and the item's own Y otherwise. Only standing characters get the wall test,
            // and only killable ones the exit test; the || skips the life-costing IsAtExit call
            // once the item already reports being at the exit.
            _Items.ForEach(x => x.Draw(elapsedSeconds, x.IsCharacter ? x.IsFalling ? x.FallToY  :  GetPlatformYBelow(x.X, x.Y, x.Width) : x.Y, 
                x.IsCharacter && !x.IsFalling ? IsWallInFront(x.X, x.Y, x.Character.IsFacingRight): false, 
                x.IsCharacter && x.Character.IsKillable ? x.IsAtExit || IsAtExit(x.X, x.Y) : false, _Characters, Bullets));
            DrawBullets(elapsedSeconds);
            // A wave counter such as 3/10 sits above the entry; lives show above the exit only
            // while above zero.
            GlHelpers.WordHelper.ShowWord(_FontTextureId, string.Format("{0}/{1}",CurrentWave,NumberOfWaves), ScreenWidth, ScreenHeight, _LevelEntryPoint.X + CellWidth * 0.71,  _LevelEntryPoint.Y + CellHeight * 3.25, 0.33, 0, 1, 0, 1);
            if (_livesRemaining > 0)
            {
                GlHelpers.WordHelper.ShowWord(_FontTextureId, _livesRemaining.ToString(), ScreenWidth, ScreenHeight, _LevelExitPoint.X + CellWidth * 0.71, _LevelExitPoint.Y + CellHeight * 3.25, 0.33, 0.8, 0,0 ,1);
            }

            ReleaseWaveIfReady(elapsedSeconds);
        }

        private void ReleaseWaveIfReady(double elapsedSeconds)
        {
            // The releases keep going after the last wave begins until its tenth Viking is out,
            // because the count is then non-zero.
            if (CurrentWave < NumberOfWaves || _NumberOfVikingsReleased > 0)
            {
                if (_TimeToNextRelease <= 0)
                {
                    if (_NumberOfVikingsReleased == 0)
                        CurrentWave++;
                    // The Viking's last argument grows with the wave, so wave 3 passes 1.3.
                    AddCharacter(new Viking(_Textures, _TextureFileNames, _Sound, 1+(CurrentWave * 0.1)));
                    _NumberOfVikingsReleased ++;
                    // One second between Vikings; adding to the timer rather than assigning it
                    // carries over any overshoot below zero.
                    _TimeToNextRelease += 1;
                }
                _TimeToNextRelease -= elapsedSeconds;
                // After the tenth Viking, a 10-second gap is added and the count resets, so the
                // next release opens a new wave. Trace: wave 1 begins at about 5 s, then one
                // Viking per second until ten are out, then about 10 s of quiet.
                if (_NumberOfVikingsReleased == 10)
                {
                    _TimeToNextRelease += 10;
                    _NumberOfVikingsReleased = 0;
                }
            }
            else
            {
                // Once all waves are out, the level is won when no killable character remains.
                if (_Characters.Where(x => x.Character.IsKillable).Count() == 0)
                {
                    // The sound and the high-score save happen only on the first frame that sets
                    // Win.
                    if (!Win.HasValue)
                    {
                        _Sound.PlaySound("Win.ogg");
                        // Scores are stored per level under keys such as Level3_Score and replaced
                        // only when beaten.
                        var highScore = UserData.User.GetNumericValue(string.Format("Level{0}_Score", LevelNumber));
                        if (Score > highScore)
                        {
                            UserData.User.SetNumericValue(string.Format("Level{0}_Score", LevelNumber), Score);
                        }
                    }
                    Win = true;
                }
            }
        }

        private void DrawBullets(double elapsedSeconds)
        {
            Gl.glDisable(Gl.GL_TEXTURE_2D);
            Gl.glPointSize(4f);
            Gl.glBegin(Gl.GL_POINTS);
            Bullets.ForEach(bullet =>
            {
                // Bullets that have hit keep moving but are drawn at quarter opacity.
                if (bullet.HasHitTarget)
                {
                    Gl.glColor4d(bullet.Red, bullet.Green, bullet.Blue,0.25);
                }
                else
                {
                    Gl.glColor4d(bullet.Red, bullet.Green, bullet.Blue,1);
                }
                // Velocity is in screen sizes per second: VelocityX 1 crosses the full width in a
                // second, so at 60 fps on a 1920 width that is 32 units per frame.
                bullet.X += bullet.VelocityX * ScreenWidth * elapsedSeconds;
                bullet.Y += bullet.VelocityY * ScreenHeight * elapsedSeconds;
                GlShapeHelper.DrawPoint(ScreenWidth,ScreenHeight,bullet.X, bullet.Y);
            });
            Gl.glEnd();
            Gl.glEnable(Gl.GL_TEXTURE_2D);
        }

        private void RemoveExpiredCharacters()
        {
            // A character has expired once its Alpha reaches 0 or below.
            var expiredCharacters = _Characters.Where(x => x.Character.Alpha <= 0).ToList();

            expiredCharacters.ForEach(expiredCharacter =>
            {
                // Only killable characters that did not leave through the exit pay 100 money and
                // 100 score.
                if (expiredCharacter.Character.IsKillable && !expiredCharacter.IsAtExit)
                    {
                        Money += 100;
                        Score += 100; 
                    }
                _Characters.Remove(expiredCharacter);
                _Items.Remove(expiredCharacter);
            });
        }

        private void RemoveOffScreenBullets()
        {
            // A bullet goes once it leaves the 0..ScreenWidth by 0..ScreenHeight rectangle.
            var offScreenBullets = Bullets.Where(b => b.X < 0 || b.X > ScreenWidth || b.Y < 0 || b.Y > ScreenHeight).ToList();

            offScreenBullets.ForEach(b => Bullets.Remove(b));
        }

        private bool IsAtExit(double x, double y)
        {
            // Within one cell of the exit on both axes; every true result costs a life.
            var isAtExit =
                Math.Abs(_LevelExitPoint.X - x) < CellWidth &&
                Math.Abs(_LevelExitPoint.Y - y) < CellHeight;
            if (isAtExit)
            {
                _livesRemaining --;
            }
            return isAtExit;
        }

        private bool IsWallInFront(double x, double y, bool isFacingRight)
        {
            // A wall is a plain Tile within half a cell vertically, ahead in the facing direction,
            // and less than two cells away. Example: with 40-unit cells, a tile 70 units to the
            // right blocks a right-facing unit, but one 90 units away does not.
            return _Tiles.Where(tile => y > tile.Y - _HalfCellHeight && y < tile.Y + _HalfCellHeight)
                .Where(tile => (isFacingRight && tile.X > x) || (!isFacingRight && tile.X < x))
                .Where(tile => (isFacingRight && tile.X - x < _TwiceCellWidth) ||  (!isFacingRight && x - tile.X < _TwiceCellWidth)).Count() > 0;
        }

        private double GetPlatformYBelow(double x, double y, double width)
        {
            // Picks the highest platform whose top is at or below y, within half a cell
            // horizontally. A cell owns its left edge, so a unit exactly between two platform
            // cells stands on the right one instead of falling through.
            var platform = _Platforms.Where(platform => x >= platform.X - _HalfCellWidth && x < platform.X + _HalfCellWidth)
                                    .Where(platform => platform.Y + _HalfCellHeight <= y)
                                    .OrderByDescending(platform => platform.Y)
                                    .FirstOrDefault();
            // With no platform found, the floor is -20 cell heights, well outside the
            // 0..ScreenHeight range.
            var platformY = -20*CellHeight;
            if (platform != null)
            {
                // A beam sends the floor to the nearest platform beyond it and plays a sound each
                // time the lookup lands on the beam; if nothing lies beyond, the beam's own Y is
                // used.
                if (platform.ItemType == LevelItemType.Beam)
                {
                    platformY = GetPlatformYAbove(platform.X, platform.Y, CellWidth);
                    _Sound.PlaySound("Boing.ogg");
                }
                else
                {
                    platformY = platform.Y + _HalfCellHeight;
                }
            }
            return platformY;
        }

        private double GetPlatformYAbove(double x, double y, double width)
        {
            // Finds the platform with the nearest greater Y within half a cell horizontally and
            // returns its top; here the left bound is strict, unlike in GetPlatformYBelow.
            var platform = _Platforms.Where(platform => x > platform.X - _HalfCellWidth && x < platform.X + _HalfCellWidth)
                                    .Where(platform => platform.Y > y)
                                    .OrderBy(platform => platform.Y)
                                    .FirstOrDefault();
            var platformY = platform == null ? y : platform.Y + _HalfCellHeight;

            return platformY;
        }

        public void Dispose()
        {
            _Items.Clear();
            // After Dispose the item list is gone, so Draw and AddCharacter must not run again.
            _Items = null;
        }

        public double ScreenWidth { get; set; }
        public double ScreenHeight { get; set; }
        public double CellWidth { get; private set; }
        public double CellHeight { get; private set; }
        public List<Bullet> Bullets { get; private set; }
        public int Money { get; set; }
        /// <summary>
        /// Null while playing, and set to true on the first frame the level is won.
        /// </summary>
        public bool? Win { get; set; }

        public int LivesRemaining { get { return _livesRemaining; } }
        public long Score
        {
            get { return _Score; }
            set { _Score = value; }
        }

        public int LevelNumber { get; set; }
    }
}
