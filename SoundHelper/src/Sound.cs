/*
 * Plays sounds stored as embedded assembly resources through OpenAL. The constructor opens the
 * default device, makes a new context current and places the listener at the origin. The first
 * time a file name is played, it gets its own source and buffer. Later calls replay that cached
 * source, so the loop flag only takes effect on the first call. Resources ending in .ogg pass
 * through OggDecodeStream before upload. Dispose stops and deletes every source and buffer, then
 * releases the context and the device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using OggDecoder;
using Tao.OpenAl;
namespace SoundHelper
{
    public class Sound : IDisposable
    {

        /// <summary>
        /// Maps a file name to its OpenAL source id; a key is added only at the end of AddSound.
        /// </summary>
        private Dictionary<string, int> _SoundDictionary;
        /// <summary>
        /// Buffer ids, one per source, kept only so Dispose can delete them.
        /// </summary>
        private List<int> _SoundBuffers;
        private IntPtr _Context;
        private List<Assembly> _Assemblies;

        public Sound(List<Assembly> assemblies)
        {
            _Assemblies = assemblies;
            _SoundDictionary = new Dictionary<string, int>();
            _SoundBuffers = new List<int>();
            IntPtr device = Tao.OpenAl.Alc.alcOpenDevice(null);
            _Context = Tao.OpenAl.Alc.alcCreateContext(device, IntPtr.Zero);
            Tao.OpenAl.Alc.alcMakeContextCurrent(_Context);
            Tao.OpenAl.Al.alListener3f(Tao.OpenAl.Al.AL_POSITION, 0.0f, 0.0f, 0.0f);
            Tao.OpenAl.Al.alListener3f(Tao.OpenAl.Al.AL_VELOCITY, 0.0f, 0.0f, 0.0f);
            Tao.OpenAl.Al.alListener3f(Tao.OpenAl.Al.AL_ORIENTATION, 0.0f, 0.0f, -1.0f);
        }

        public void PlaySound(string fileName)
        {
            PlaySound(fileName, false);
        }

        public void PlaySound(string fileName,bool loop)
        {
            if (!_SoundDictionary.ContainsKey(fileName))
            {
                AddSound(fileName, loop);
            }
            // A repeated call restarts the same source rather than playing a second overlapping
            // copy.
            Tao.OpenAl.Al.alSourcePlay(_SoundDictionary[fileName]);
        }

        private void AddSound(string fileName, bool loop)
        {
            int source;
            Tao.OpenAl.Al.alGenSources(1, out source);
            Tao.OpenAl.Al.alSourcef(source, Tao.OpenAl.Al.AL_PITCH, 1.0f);
            Tao.OpenAl.Al.alSourcef(source, Tao.OpenAl.Al.AL_GAIN, 1.0f);
            Tao.OpenAl.Al.alSource3f(source, Tao.OpenAl.Al.AL_POSITION, 0, 0, 0);
            Tao.OpenAl.Al.alSource3f(source, Tao.OpenAl.Al.AL_VELOCITY, 0, 0, 0);
            Tao.OpenAl.Al.alSourcei(source, Tao.OpenAl.Al.AL_LOOPING, loop ? 1 : 0);

            int buffer;
            Tao.OpenAl.Al.alGenBuffers(1, out buffer);
            byte[] soundData = GetResourceSoundAsByteArray(fileName);
            // Every sound is uploaded as 16-bit stereo at 44100 Hz, so one frame is 4 bytes and
            // 176400 bytes last one second.
            Tao.OpenAl.Al.alBufferData(buffer, Tao.OpenAl.Al.AL_FORMAT_STEREO16, soundData, soundData.Length, 44100);
            Tao.OpenAl.Al.alSourcei(source, Tao.OpenAl.Al.AL_BUFFER, buffer);

            _SoundDictionary.Add(fileName, source);
            _SoundBuffers.Add(buffer);
        }

        private byte[] GetResourceSoundAsByteArray(string fileName) 
        {
            Stream s = null;
            foreach(Assembly assembly in _Assemblies)
            {
                string[] resources = assembly.GetManifestResourceNames();
                // A resource matches when its name ends with "." plus fileName, e.g.
                // "App.Sounds.beep.wav" for "beep.wav": IndexOf gives 10 and 19 - 8 - 1 is also
                // 10.
                var selectedResources = resources.Where(x => x.Contains(fileName) && x.IndexOf(string.Format(".{0}",fileName)) == x.Length - fileName.Length - 1).ToList();
                // An assembly with no match or with several matches is passed over, and the search
                // goes on to the next one.
                if(selectedResources.Count == 1)
                {
                    s = assembly.GetManifestResourceStream(selectedResources.First());
                    break;
                }
            }
            
            // The extension test ignores case, so ".OGG" is decoded too.
            if(fileName.ToLower().IndexOf(".ogg") == (fileName.Length - 4))
            {
                Stream tempStream = s;
                s = new OggDecodeStream(s, false);
                tempStream.Close();
            }
            byte[] result = new byte[(int)s.Length];
            s.Read(result, 0, (int)s.Length);
            s.Close();
            return result;
        }

        public void Dispose()
        {
            _SoundDictionary.ToList().ForEach(x => Tao.OpenAl.Al.alSourceStop(x.Value));
            Tao.OpenAl.Al.alDeleteSources(_SoundDictionary.Count, _SoundDictionary.Select(x => x.Value).ToArray());
            Tao.OpenAl.Al.alDeleteBuffers(_SoundBuffers.Count, _SoundBuffers.ToArray());
            // The device has to be fetched through the context before that context is destroyed.
            IntPtr device = Tao.OpenAl.Alc.alcGetContextsDevice(_Context);
            // A context that is still current can be neither destroyed nor closed with its device.
            if (Tao.OpenAl.Alc.alcGetCurrentContext() == _Context)
            {
                Tao.OpenAl.Alc.alcMakeContextCurrent(IntPtr.Zero);
            }
            Tao.OpenAl.Alc.alcDestroyContext(_Context);
            Tao.OpenAl.Alc.alcCloseDevice(device);
        }
    }
}
