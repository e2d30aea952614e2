using System.Windows.Forms;
using _2dGlGame;
using Tao.OpenAl;
using Xunit;

namespace GameTests
{
    public class SoundTests
    {
        private static void AssertPlaying(int source, bool looping, int bytes)
        {
            int state, loops, buffer, size;
            Al.alGetSourcei(source, Al.AL_SOURCE_STATE, out state);
            Al.alGetSourcei(source, Al.AL_LOOPING, out loops);
            Al.alGetSourcei(source, Al.AL_BUFFER, out buffer);
            Al.alGetBufferi(buffer, Al.AL_SIZE, out size);
            Assert.Equal(Al.AL_PLAYING, state);
            Assert.Equal(looping ? 1 : 0, loops);
            Assert.Equal(bytes, size);
        }

        [Fact]
        public void TheMenuLoopsItsOggTrackAndPlaysAWaveOnce()
        {
            using (var menu = new CentrifugeMenu(null, 640, 480, 1))
            {
                Input.Key(menu, Keys.Right);
                var sources = Game.Sounds(menu.Sound);

                // Half a second of 16-bit stereo at 44100 Hz, decoded from Ogg Vorbis.
                AssertPlaying(sources["Track06.ogg"], true, 88200);
                // A WAV file is uploaded whole.
                AssertPlaying(sources["LevelSelect.wav"], false, 44144);
                // A name is found only after a dot: "ay.wav" is not Play.wav.
                Assert.ThrowsAny<System.Exception>(() => menu.Sound.PlaySound("ay.wav"));
            }
        }
    }
}
