/*
 * Plays numbered sound effects through one AudioSource added on first use, and plays nothing while
 * effects are off. A looped sound replaces the source's clip, so only one loops at a time, while a
 * one-shot plays over it.
 */
using UnityEngine;

public class SoundManager : SingletonMonoBehaviour<SoundManager>
{
    public static SoundManager Instance => Get();

    public SoundSettings Settings = new SoundSettings();

    private AudioSource source;

    /// <summary>
    /// 播放 Resources/Sound/sfx_{index}
    /// </summary>
    public void PlaySound(int index, bool loop)
    {
        if (!Settings.SfxOn)
            return;
        AudioClip clip = Singleton<ResourceLoadManager>.Get().GetAudioClip("Sound/sfx_" + index);
        if (source == null)
            source = gameObject.AddComponent<AudioSource>();
        if (loop)
        {
            source.clip = clip;
            source.loop = true;
            source.Play();
        }
        else
        {
            source.PlayOneShot(clip);
        }
    }
}
