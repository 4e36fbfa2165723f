using System.Collections.Generic;
using UnityEngine;

namespace EduUtils.Sound
{
    /// <summary>
    /// Plays the games' sounds: one AudioSource per channel, on a GameObject it makes itself.
    /// A new sound on a channel takes the place of the one playing there.
    /// </summary>
    public class SoundManager
    {
        private static SoundManager instance;

        private readonly Dictionary<string, AudioSource> channels = new Dictionary<string, AudioSource>();

        private GameObject host;

        /// <summary>
        /// Forgets the manager made before (by an earlier game) with its channels and clips;
        /// the next getInstance makes a new one.
        /// </summary>
        public static void reset()
        {
            if (instance != null && instance.host != null)
            {
                Object.Destroy(instance.host);
            }
            instance = null;
        }

        /// <summary>
        /// The one manager, made on first use.
        /// </summary>
        public static SoundManager getInstance()
        {
            if (instance == null)
            {
                instance = new SoundManager();
            }
            return instance;
        }

        /// <summary>
        /// Registers a clip on a channel (made if new).
        /// </summary>
        /// <param name="clip">The clip to play later.</param>
        /// <param name="channel">The channel it plays on, e.g. "SFX".</param>
        /// <returns>The registered clip, to hand to Play.</returns>
        public SoundClip addSound(AudioClip clip, string channel)
        {
            Source(channel);
            return new SoundClip(clip, channel);
        }

        /// <summary>
        /// Plays a registered clip through its channel's AudioSource.
        /// </summary>
        /// <returns>The sound being played.</returns>
        public AudibleSound Play(SoundClip sound)
        {
            AudioSource source = Source(sound.channel);
            source.clip = sound.clip;
            source.Play();
            return new AudibleSound(sound);
        }

        /// <summary>
        /// The AudioSource of a channel; the GameObject holding the sources is made again when the
        /// old one was destroyed (e.g. with the scene it was in).
        /// </summary>
        private AudioSource Source(string channel)
        {
            if (host == null)
            {
                host = new GameObject("SoundManager");
                channels.Clear();
            }
            AudioSource source;
            if (!channels.TryGetValue(channel, out source))
            {
                source = host.AddComponent<AudioSource>();
                channels[channel] = source;
            }
            return source;
        }
    }

    /// <summary>
    /// A clip registered with the SoundManager, and its channel.
    /// </summary>
    public class SoundClip
    {
        internal readonly AudioClip clip;

        internal readonly string channel;

        internal SoundClip(AudioClip clip, string channel)
        {
            this.clip = clip;
            this.channel = channel;
        }
    }

    /// <summary>
    /// A sound being played.
    /// </summary>
    public class AudibleSound
    {
        private readonly SoundClip sound;

        internal AudibleSound(SoundClip sound)
        {
            this.sound = sound;
        }

        /// <summary>
        /// The length of the sound's clip, in seconds.
        /// </summary>
        public float Length
        {
            get
            {
                return sound.clip.length;
            }
        }
    }
}
