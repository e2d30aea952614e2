/*
 * Draws 2D points, quads, lines and polygons with immediate-mode OpenGL. Pixel sizes and positions
 * are converted into the -1 to 1 range by dividing by the screen size. All the public
 * textured-quad overloads funnel into one private worker. That worker computes vertex and texture
 * coordinates, can pick a sprite-sheet frame through TextureHelper, and can report the quad's
 * window rectangle in pixels. Untextured drawing turns GL_TEXTURE_2D off around its vertices and
 * back on afterwards, whatever its earlier state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tao.OpenGl;
using System.Drawing;

namespace GlHelpers
{
    public static class GlShapeHelper
    {
        /// <summary>
        /// Nothing in this class assigns it, so the corner labels in the textured-quad worker stay
        /// off. Even when it is on, the labels also need a font texture.
        /// </summary>
        private static Boolean ShowCoordinates = false;

        /// <summary>
        /// Maps a pixel position, measured from the bottom-left, onto the -1 to 1 range and emits
        /// one vertex, so the caller must supply glBegin and glEnd. Example: x 200 on an 800-wide
        /// screen gives -1 + 0.25 * 2 = -0.5.
        /// </summary>
        public static void DrawPoint(Double screenWidth, Double screenHeight, Double x, Double y)
        {
            //
            // Normalise co-ordinates.
            //
            Single normalisedX = -1 + (Single)x / (Single)screenWidth * 2;
            Single normalisedY = -1 + (Single)y / (Single)screenHeight * 2;

            //
            // Draw the point.
            //
            Gl.glVertex2f(normalisedX, normalisedY);
        }

        /// <summary>
        /// Passing the screen size as the quad size makes DrawUntexturedQuad span -1 to 1 on both
        /// axes, covering the viewport. The colour stays current after the call.
        /// </summary>
        public static void DrawScreenOverlay(Double screenWidth,
                                             Double screenHeight,
                                             Double red,
                                             Double green,
                                             Double blue,
                                             Double alpha)
        {
            //
            // Set the colour.
            //
            Gl.glColor4d(red, green, blue, alpha);

            //
            // Draw a quad the size of the screen.
            //
            DrawUntexturedQuad(screenWidth, screenHeight, screenWidth, screenHeight);
        }

        /// <summary>
        /// With centred set, the quad sits on the origin and bottomY and centreX are ignored.
        /// Otherwise centreX is the pixel column of the quad's centre and bottomY the pixel row of
        /// its bottom edge, both measured from the bottom-left. A negative frameNumber uses the
        /// whole texture. The result is null unless calculateRectangle is set.
        /// </summary>
        private static Rectangle? DrawTexturedQuad(
            Double screenWidth,
            Double screenHeight,
            Int32 texture,
            Double width,
            Double height,
            Double bottomY,
            Double centreX,
            Boolean centred,
            Int32 frameNumber,
            Int32 framesWide,
            Int32 framesHigh,
            Boolean flipHorizontal,
            Int32? fontTexture,
            Boolean calculateRectangle)
        {
            Rectangle? returnRectangle = null;

            //
            // If we need to draw centred then we're in pixel space, otherwise we're in map space.
            //
            Single centreAdjustmentX = centred ? 0f : -1;
            Single centreAdjustmentY = centred ? 0f : -1;

            //
            // Normalise co-ordinates and scale.
            //
            Single renderWidth = ((Single)width / (Single)screenWidth) * 2;
            Single renderHeight = ((Single)height / (Single)screenHeight) * 2;
            // Example, not centred: a 100 by 50 quad on an 800 by 600 screen at centreX 400 and
            // bottomY 300 gives renderWidth 0.25, renderHeight about 0.167, renderX 0.875 and
            // renderY 1. After the -1 adjustment, x runs from -0.125 to 0.125 and y from 0 to
            // 0.167.
            Single renderX = -renderWidth / 2 + (centred ? 0 : (Single)centreX / (Single)screenWidth * 2);
            Single renderY = centred ? -renderHeight / 2 : (Single)bottomY / (Single)screenHeight * 2;

            //
            // Figure out texture co-ordinates.
            //
            float texCoordX0 = 0f, texCoordX1 = 1f, texCoordY0 = 0f, texCoordY1 = 1f;
            if (frameNumber >= 0)
            {
                TextureHelper.GetTextureCoordinates(frameNumber, framesWide, framesHigh, out texCoordX0, out texCoordX1, out texCoordY0, out texCoordY1);
            }
            // Swapping the two X texture coordinates mirrors the image left to right without
            // moving the quad.
            if (flipHorizontal)
            {
                var tempTexCoordX0 = texCoordX0;
                texCoordX0 = texCoordX1;
                texCoordX1 = tempTexCoordX0;            
            }

            //
            // Work out screen co-ordinates.
            //
            float screenCoordX0 = centreAdjustmentX + renderX;
            float screenCoordX1 = centreAdjustmentX + renderX + renderWidth;
            float screenCoordY0 = centreAdjustmentY + renderY;
            float screenCoordY1 = centreAdjustmentY + renderY + renderHeight;

            //
            // Render appropriate texture.
            //
            Gl.glBindTexture(Gl.GL_TEXTURE_2D, texture);
            Gl.glBegin(Gl.GL_QUADS);

            // Vertices run counter-clockwise from the bottom-left, each paired with its texture
            // corner, so texture Y0 lands on the bottom edge.
            Gl.glTexCoord2f(texCoordX0, texCoordY0);
            Gl.glVertex2f(screenCoordX0, screenCoordY0);

            Gl.glTexCoord2f(texCoordX1, texCoordY0);
            Gl.glVertex2f(screenCoordX1, screenCoordY0);

            Gl.glTexCoord2f(texCoordX1, texCoordY1);
            Gl.glVertex2f(screenCoordX1, screenCoordY1);

            Gl.glTexCoord2f(texCoordX0, texCoordY1);
            Gl.glVertex2f(screenCoordX0, screenCoordY1);

            Gl.glEnd();

            //
            // If we are to calculate the rectangle.
            //
            if (calculateRectangle)
            {
                //
                // Find x and y screen co-ordinates.
                //
                var leftX = Convert.ToInt32((screenWidth / 2) + (screenCoordX0 * screenWidth / 2));
                var rightX = Convert.ToInt32((screenWidth / 2) + (screenCoordX1 * screenWidth / 2));
                // Converts back to pixels and flips Y so 0 is the top of the window, as Rectangle
                // expects; windowBottomY is therefore the larger value. Example: screenHeight 600
                // and screenCoordY0 -0.5 give 450. Convert.ToInt32 rounds halves to even.
                var windowBottomY = Convert.ToInt32(screenHeight - ((screenHeight / 2) + (screenCoordY0 * screenHeight / 2)));
                var windowTopY = Convert.ToInt32(screenHeight - ((screenHeight / 2) + (screenCoordY1 * screenHeight / 2)));

                //
                // Build our rect.
                //
                returnRectangle = new Rectangle(leftX, windowTopY, rightX - leftX, windowBottomY - windowTopY);

                //
                // Optionally show our rect co-ordinates.
                //
                if (ShowCoordinates && fontTexture != null)
                {
                    // Labels the bottom-left and top-right corners at quarter scale in opaque
                    // white, which leaves the current colour white. ShowWord passes a null font
                    // texture back into this class, so the labels cannot produce labels of their
                    // own.
                    WordHelper.ShowWord(fontTexture.Value, 
                        string.Format("{0:0.0},{1:0.0}", leftX, windowBottomY),
                        screenWidth,
                        screenHeight,
                        (screenWidth / 2) + (screenCoordX0 * screenWidth / 2),
                        (screenHeight / 2) + (screenCoordY0 * screenHeight / 2),
                        0.25f,
                        1,
                        1,
                        1,
                        1);
                    WordHelper.ShowWord(fontTexture.Value,
                        string.Format("{0:0.0},{1:0.0}", rightX, windowTopY),
                        screenWidth,
                        screenHeight,
                        (screenWidth / 2) + (screenCoordX1 * screenWidth / 2),
                        (screenHeight / 2) + (screenCoordY1 * screenHeight / 2),
                        0.25f,
                        1,
                        1, 
                        1, 
                        1);
                }
            }

            return returnRectangle;
        }

        /// <summary>
        /// Non-centred, whole-texture form, with bottomY and centreX placing the quad in pixels.
        /// </summary>
        public static Rectangle? DrawTexturedQuad(Double screenWidth,
                                       Double screenHeight,
                                       Int32 texture,
                                       Double width,
                                       Double height,
                                       Double bottomY,
                                       Double centreX,
                                       Int32? fontTexture,
                                       Boolean calculateRectangle)
        {
            return DrawTexturedQuad(screenWidth, screenHeight, texture, width, height, bottomY, centreX, false, -1, 0, 0, false, fontTexture, calculateRectangle);
        }

        /// <summary>
        /// Non-centred sprite-sheet form: frameNumber picks a cell from a framesWide by framesHigh
        /// grid.
        /// </summary>
        public static Rectangle? DrawTexturedQuad(Double screenWidth,
                                       Double screenHeight,
                                       Int32 texture,
                                       Double width,
                                       Double height,
                                       Double bottomY,
                                       Double centreX,
                                       Int32 frameNumber,
                                       Int32 framesWide,
                                       Int32 framesHigh,
                                       Boolean flipHorizontal,
                                       Int32? fontTexture,
                                       Boolean calculateRectangle)
        {
            return DrawTexturedQuad(screenWidth, screenHeight, texture, width, height, bottomY, centreX, false, frameNumber, framesWide, framesHigh, flipHorizontal, fontTexture, calculateRectangle);
        }

        /// <summary>
        /// Centred form: the quad is drawn around the middle of the viewport, so no position is
        /// taken.
        /// </summary>
        public static Rectangle? DrawTexturedQuad(Double screenWidth,
                                       Double screenHeight,
                                       Int32 texture,
                                       Double width,
                                       Double height,
                                       Int32? fontTexture,
                                       Boolean calculateRectangle)
        {
            return DrawTexturedQuad(screenWidth, screenHeight, texture, width, height, 0, 0, true, -1, 0, 0, false, fontTexture, calculateRectangle);
        }

        /// <summary>
        /// Draws a quad centred on the origin in the current colour. Each half-extent is the size
        /// divided by the screen size, so the full span in the -1 to 1 range matches width by
        /// height in pixels. Texturing is enabled on return even if it was off before.
        /// </summary>
        public static void DrawUntexturedQuad(Double screenWidth,
                                              Double screenHeight,
                                              Double width,
                                              Double height)
        {
            //
            // Normalise size and scale.
            //
            Single renderWidth = (Single)width / (Single)screenWidth;
            Single renderHeight = (Single)height / (Single)screenHeight;

            //
            // Untextured meshes need switched off while doing textured rendering.
            //
            Gl.glDisable(Gl.GL_TEXTURE_2D);

            //
            // Render vertices.
            //
            Gl.glBegin(Gl.GL_QUADS);

            Gl.glVertex2f(-renderWidth, -renderHeight);
            Gl.glVertex2f(renderWidth, -renderHeight);
            Gl.glVertex2f(renderWidth, renderHeight);
            Gl.glVertex2f(-renderWidth, renderHeight);

            Gl.glEnd();

            //
            // Turn textures rendering back on.
            //
            Gl.glEnable(Gl.GL_TEXTURE_2D);
        }

        /// <summary>
        /// Draws a horizontal line placed like a non-centred quad, with centreX and y in pixels
        /// from the bottom-left. colour1 covers the left portion and colour2 the rest. Each colour
        /// array needs at least four entries, read as red, green, blue and alpha.
        /// </summary>
        public static void DrawUntexturedLineWithHalfHalfColours(Double screenWidth,
                                                                 Double screenHeight,
                                                                 Double width,
                                                                 Double centreX,
                                                                 Double y,
                                                                 Double[] colour1,
                                                                 Double[] colour2,
                                                                 Double portionOfColour1)
        {
            //
            // What colour should be after half-way point.
            //
            var remainingColour = 1 - portionOfColour1;

            //
            // Normalise size.
            //
            Single centreAdjustmentX = -1;
            Single centreAdjustmentY = -1;
            Single renderWidth = ((Single)width / (Single)screenWidth) * 2;
            Single renderX = -renderWidth / 2 + (Single)centreX / (Single)screenWidth * 2;
            Single renderY = (Single)y / (Single)screenHeight * 2;

            //
            // Work out screen co-ordinates.
            //
            var screenCoordX0 = centreAdjustmentX + renderX;
            var screenCoordX1 = centreAdjustmentX + renderX + renderWidth;
            var screenCoordY = centreAdjustmentY + renderY;
            // Interpolates between the two ends by portionOfColour1. Example: ends at -0.5 and 0.5
            // with a portion of 0.25 give 0.75 * -0.5 + 0.25 * 0.5 = -0.25, a quarter of the way
            // along. Portions outside 0 to 1 put the split beyond an end.
            var splitX = (Single)remainingColour * screenCoordX0 + (Single)portionOfColour1 * screenCoordX1;

            //
            // Untextured meshes need switched off while doing textured rendering.
            //
            Gl.glDisable(Gl.GL_TEXTURE_2D);

            //
            // Render both halves.
            //
            Gl.glColor4d(colour1[0], colour1[1], colour1[2], colour1[3]);
            Gl.glBegin(Gl.GL_LINES);

            // GL_LINES joins vertices in pairs, so these four vertices make two segments meeting
            // at splitX. Changing the colour between the pairs is allowed inside glBegin and
            // glEnd.
            Gl.glVertex2f(screenCoordX0, screenCoordY);
            Gl.glVertex2f(splitX, screenCoordY);

            Gl.glColor4d(colour2[0], colour2[1], colour2[2], colour2[3]);
            Gl.glVertex2f(splitX, screenCoordY);
            Gl.glVertex2f(screenCoordX1, screenCoordY);

            Gl.glEnd();

            //
            // Turn textures rendering back on.
            //
            Gl.glEnable(Gl.GL_TEXTURE_2D);
        }

        /// <summary>
        /// Points get no pixel conversion, so they must already be in the coordinates the current
        /// matrices expect. GL_POLYGON fills correctly only for convex outlines.
        /// </summary>
        public static void DrawUntexturedPolygon(List<double[]> points)
        {
            //
            // Untextured meshes need switched off while doing textured rendering.
            //
            Gl.glDisable(Gl.GL_TEXTURE_2D);

            //
            // Render our stuff.
            //
            Gl.glBegin(Gl.GL_POLYGON);
            // OfType skips null entries. Each remaining array must have at least two entries, read
            // as x and y.
            points.OfType<double[]>().ToList().ForEach(p => { Gl.glVertex2d(p[0], p[1]); });
            Gl.glEnd();

            //
            // Turn textures rendering back on.
            //
            Gl.glEnable(Gl.GL_TEXTURE_2D);
        }
    }
}
