// Stand-in for the Unity engine's audio: sources keep their state (clip, volume, playing), with
// no sound device.
namespace UnityEngine {
    public class AudioClip : Object {
        public AudioClip(string name) {
            this.name = name;
        }
    }

    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;
        public bool isPlaying;
        public Audio.AudioMixerGroup outputAudioMixerGroup;

        public void Play() {
            isPlaying = true;
        }

        /// Plays the clip over whatever the source plays; scaled by the source's volume.
        public void PlayOneShot(AudioClip clip) {
            isPlaying = true;
        }

        public void Pause() {
            isPlaying = false;
        }

        public void Stop() {
            isPlaying = false;
        }
    }
}

namespace UnityEngine.Audio {
    public class AudioMixerGroup : Object {
    }
}
