using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace Main.Game
{
    /// <summary>
    /// Single instance reached through Instance; the most recently awakened one wins.
    /// </summary>
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager Instance { get; private set; }

        void Awake()
        {
            Instance = this;

            // One looping BGM source and eight SE sources are added to this GameObject at startup.
            bgmAudioSource = gameObject.AddComponent<AudioSource>();

            for (int i = 0; i < seAudioSources.Length; i++)
            {
                seAudioSources[i] = gameObject.AddComponent<AudioSource>();
            }
        }

        public void PlayBGM(BGMType type, int worldNumber)
        {
            AudioClip audioClip = null;

            // The list is indexed by position, not by each set's WorldNubmer value.
            AudioClipSet set = audioClipSetList[worldNumber];

            switch (type)
            {
                case BGMType.Main:
                    {
                        audioClip = set.MainBgmAudioClip;
                    }
                    break;
                case BGMType.Game:
                    {
                        // A random pick can match the playing track, which then keeps playing
                        // without interruption.
                        audioClip = set.GetRandomGameBgm();
                    }
                    break;
                case BGMType.Clear:
                    {
                        StopBGM();
                    }
                    break;
            }

            // すでに再生済みの曲の場合は何もしない
            if (bgmAudioSource.clip == audioClip && bgmAudioSource.isPlaying)
            {
                return;
            }

            // Fades out over 0.1 s, then restarts at currentVolume, which undoes any level reached
            // by FadeVolume.
            bgmAudioSource.DOFade(0.0f, 0.1f).OnComplete(() =>
            {
                bgmAudioSource.clip = audioClip;
                bgmAudioSource.loop = true;
                bgmAudioSource.volume = currentVolume;
                bgmAudioSource.Play();
            });
        }

        public void StopBGM()
        {
            bgmAudioSource.Stop();
        }

        public void PlaySE(SEType type)
        {
            AudioClip audioClip = null;

            switch (type)
            {
                case SEType.Select:
                    {
                        audioClip = selectSE;
                    }
                    break;
                case SEType.ConnectOne:
                    {
                        audioClip = connectOneSE;
                    }
                    break;
                case SEType.ConnectAll:
                    {
                        audioClip = connectAllSE;
                    }
                    break;
                case SEType.Hint:
                    {
                        audioClip = hintSE;
                    }
                    break;
            }

            // Uses the first idle source; when all eight are busy the effect is dropped.
            foreach (var a in seAudioSources)
            {
                if (!a.isPlaying)
                {
                    a.PlayOneShot(audioClip);
                    break;
                }
            }

        }

        public void SetVolume(float volume)
        {
            // currentVolume is the level the next BGM change restores, and it stays 0 until this
            // is called.
            currentVolume = volume;
            bgmAudioSource.volume = volume;

            foreach (var s in seAudioSources)
            {
                s.volume = volume;
            }
        }

        public void FadeVolume(float volume, float duration = 1.0f)
        {
            // These tweens do not update currentVolume, so a later BGM switch resets the level.
            bgmAudioSource.DOFade(volume, duration);

            foreach (var s in seAudioSources)
            {
                s.DOFade(volume, duration);
            }
        }

        public enum BGMType
        {
            Main,
            Game,
            Clear
        }

        public enum SEType
        {
            Select,
            ConnectOne,
            ConnectAll,
            Hint
        }

        [System.Serializable]
        public class AudioClipSet
        {
            public int WorldNubmer;
            public AudioClip MainBgmAudioClip;
            public List<AudioClip> GameBgmAudioClipList;

            public AudioClip GetRandomGameBgm()
            {
                // An empty list yields null.
                return GameBgmAudioClipList.Random();
            }
        }

        [SerializeField]
        private List<AudioClipSet> audioClipSetList;

        [SerializeField]
        private AudioClip selectSE;

        [SerializeField]
        private AudioClip connectOneSE;

        [SerializeField]
        private AudioClip connectAllSE;

        [SerializeField]
        private AudioClip hintSE;

        AudioSource bgmAudioSource;
        readonly AudioSource[] seAudioSources = new AudioSource[8];
        
        float currentVolume = 0;
    }
}
