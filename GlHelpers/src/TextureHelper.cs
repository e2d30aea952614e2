using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Tao.OpenGl;

namespace GlHelpers
{
    public static class TextureHelper
    {
        /// <summary>
        /// textures[i] belongs to textureFileNames[i]. Returns false at the first file not found,
        /// leaving earlier textures loaded and later names without an image. Because each slot is
        /// found with IndexOf, a repeated file name only ever fills its first slot. An empty list
        /// gives an empty array and true.
        /// </summary>
        public static Boolean LoadPngTextures(List<String> textureFileNames, List<System.Reflection.Assembly> assemblies, out Int32[] textures)
        {
            textures = new Int32[textureFileNames.Count];
            Gl.glGenTextures(textureFileNames.Count(), textures);
            
            foreach (var textureFileName in textureFileNames)
            {
                //
                // Get bitmap from embedded resource.
                //
                var bitmap = GetBitmapFromEmbeddedResource(textureFileName, assemblies);

                //
                // Get RGBA data from bitmap.
                //
                if (bitmap != null)
                {
                    // data stays locked until after glTexImage2D, because Scan0 is only valid
                    // while the bits are locked.
                    var data = GetRgbaBitmapDataFromBitmap(bitmap);

                    //
                    // Bind to texture.
                    //
                    Gl.glBindTexture(Gl.GL_TEXTURE_2D, textures[textureFileNames.IndexOf(textureFileName)]);

                    // 
                    // Includes Anti-Alias.
                    // 
                    Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MAG_FILTER, Gl.GL_LINEAR);
                    // With no mipmaps the minifying filter must not be a mipmap mode, or the
                    // texture is incomplete; GL's default minifying filter is a mipmap mode.
                    Gl.glTexParameteri(Gl.GL_TEXTURE_2D, Gl.GL_TEXTURE_MIN_FILTER, Gl.GL_LINEAR);
                    // The 32-bit rows carry no padding, so they match GL's default unpack
                    // alignment of 4.
                    Gl.glTexImage2D(Gl.GL_TEXTURE_2D, 0, Gl.GL_RGBA, bitmap.Width, bitmap.Height, 0, Gl.GL_RGBA, Gl.GL_UNSIGNED_BYTE, data.Scan0);
                    bitmap.UnlockBits(data);
                    bitmap.Dispose();
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        

        /// <summary>
        /// Changes the bitmap passed in: it is flipped and left locked, so the caller must call
        /// UnlockBits. Rotate180FlipX is the same as a vertical flip, putting the bottom row first,
        /// where GL expects row 0.
        /// </summary>
        public static System.Drawing.Imaging.BitmapData GetRgbaBitmapDataFromBitmap(Bitmap bitmap)
        {
            //
            // Flip from Windows to OpenGL right to left, top to bottom co-ordinates system.
            //
            bitmap.RotateFlip(RotateFlipType.Rotate180FlipX);

            //
            // Get and lock bitmap from data.
            //
            var imageBounds = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // Locking as Format32bppArgb converts any source format; in memory each pixel is the
            // bytes B, G, R, A.
            System.Drawing.Imaging.BitmapData data = bitmap.LockBits(imageBounds, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);

            //
            // Get the address of the first line.
            //
            IntPtr ptr = data.Scan0;

            //
            // Declare an array to hold the bytes of the bitmap.
            //
            int bytes = Math.Abs(data.Stride) * data.Height;
            // At 32 bits per pixel the buffer length is a multiple of 4, so i + 3 stays in range.
            byte[] argbValues = new byte[bytes];

            //
            // Copy the RGB values into the array.
            //
            Marshal.Copy(ptr, argbValues, 0, bytes);

            // 
            // Switch from ARGB to RGBA format.
            // Note: there are faster transformations but this does simplifies the concept 
            // 
            for (Int32 i = 0; i < argbValues.Length; i += 4)
            { 
                var B = argbValues[i];
 
                var G = argbValues[i + 1];
                var R = argbValues[i + 2];
                var A = argbValues[i + 3];

                // Swapping bytes 0 and 2 gives R, G, B, A, the order GL_RGBA with GL_UNSIGNED_BYTE
                // reads.
                argbValues[i] = R;
                argbValues[i + 1] = G;
                argbValues[i + 2] = B;
                argbValues[i + 3] = A;
            } 
 
            // 
            // Copy the ARGB values back to the bitmap 
            // 
            Marshal.Copy(argbValues, 0, ptr, bytes);

            return data;
        }

        /// <summary>
        /// Frames are counted left to right, then row by row from the top of the image: the
        /// remainder is the column and the dividend the row. Example: frame 31 in a 15 by 8 sheet is
        /// column 1, row 2, giving X 0.0667 to 0.1333 and Y 0.625 to 0.75. A framesWide of zero
        /// throws DivideByZeroException.
        /// </summary>
        public static void GetTextureCoordinates(Int32 frameNumber,
                                                 Int32 framesWide,
                                                 Int32 framesHigh,
                                                 out Single texCoordX0,
                                                 out Single texCoordX1,
                                                 out Single texCoordY0,
                                                 out Single texCoordY1)
        {
            Single singleFrameWidth = 1f / framesWide;
            Single singleFrameHeight = 1f / framesHigh;

            Int32 remainder;
            Math.DivRem(frameNumber, framesWide, out remainder);
            Int32 dividend = frameNumber / framesWide;

            texCoordX0 = remainder * singleFrameWidth;
            texCoordX1 = texCoordX0 + singleFrameWidth;
            texCoordY0 = 1 - (dividend + 1) * singleFrameHeight;
            texCoordY1 = texCoordY0 + singleFrameHeight;
        }

        /// <summary>
        /// Assemblies are searched in list order. The first with exactly one match wins, and an
        /// assembly with several matches is skipped. Returns null if nothing matches. The stream
        /// stays open because a Bitmap built from a stream needs it for the bitmap's lifetime.
        /// </summary>
        public static Bitmap GetBitmapFromEmbeddedResource(String fileName, List<System.Reflection.Assembly> assemblies)
        {
            Stream stream = null;

            foreach (var assembly in assemblies)
            {
                var resources = assembly.GetManifestResourceNames();
                // Accepts only names ending in "." plus fileName where that is its first
                // occurrence. "App.Images.Alphanumeric.png" matches "Alphanumeric.png", but
                // "App.MyAlphanumeric.png" does not.
                var resourceNames = resources.Where(x => x.Contains(fileName) && x.IndexOf(String.Format(".{0}", fileName)) == x.Length - fileName.Length - 1).ToList();

                if (resourceNames.Count == 1)
                {
                    stream = assembly.GetManifestResourceStream(resourceNames.First());
                    break;
                }   
            }
            
            return stream == null ? null : new Bitmap(stream);
        }
    }
}
