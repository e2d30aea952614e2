/*
 * Resets the fixed-function projection and modelview matrices for either flat 2D drawing or a
 * perspective 3D scene with linear fog, and switches depth testing to match. Each method leaves
 * the modelview matrix current and set to identity, so callers apply their own view transforms
 * afterwards.
 */
using System;
using Tao.OpenGl;

namespace GlHelpers
{
    public static class EnvironmentHelper
    {
        public static void General2D(Double width, Double height)
        {
            //
            // Project Matrix.
            //
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            Gl.glOrtho(0, width, 0, height, 0, 0);

            //
            // Model (View) Matrix.
            //
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();

            //
            // 3d stuff off.
            //
            Gl.glDisable(Gl.GL_DEPTH_TEST);
        }

        public static void General3D(Double width, Double height)
        { 
            // Uses black fog.
            General3D(width, height, 0f, 0f, 0f);
        }

        public static void General3D(Double width, Double height, float red, float green, float blue)
        {
            //
            // Project Matrix.
            //
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            // The 120 is the vertical field of view in degrees. The aspect ratio is width over
            // height, and only depths from 1 to 250 units in front of the eye survive clipping.
            Glu.gluPerspective(120, width / height, 1, 250);

            //
            // Model (View) Matrix.
            //
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();

            //
            // Setup fog.
            //
            Gl.glFogi(Gl.GL_FOG_MODE, Gl.GL_LINEAR);
            Gl.glFogfv(Gl.GL_FOG_COLOR, new[] { red, green, blue, 1f });
            Gl.glFogf(Gl.GL_FOG_DENSITY, 0.001f);
            Gl.glHint(Gl.GL_FOG_HINT, Gl.GL_NICEST);
            // With linear fog, geometry nearer than 35 units is unfogged and anything beyond 80
            // units takes the full fog colour.
            Gl.glFogf(Gl.GL_FOG_START, 35);
            Gl.glFogf(Gl.GL_FOG_END, 80);
            Gl.glEnable(Gl.GL_FOG);

            //
            // 3d stuff on.
            //
            Gl.glEnable(Gl.GL_DEPTH_TEST);
        }
    }
}
