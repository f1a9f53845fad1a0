/*
 * Creates itself on first use of Instance as a GameObject kept across scenes, with two
 * AudioSources added in Awake: a looping one for music and one that plays effects with PlayOneShot
 * so they can overlap. MuteSFX silences only PlaySFX.
 */
using UnityEngine;

/// <summary>
/// 배경음 / 효과음 관리 (씬 전환에도 유지)
/// </summary>
public class AudioMgr : MonoBehaviour
{
    static AudioMgr inst_ = null;

    /// <summary>
    /// 효과음 끄기
    /// </summary>
    public bool MuteSFX = false;

    AudioSource bgm_ = null;
    AudioSource sfx_ = null;

    public static AudioMgr Instance
    {
        get
        {
            if (null == inst_)
            {
                // AddComponent runs Awake right away, so both sources exist before Instance
                // returns.
                GameObject go = new GameObject("AudioMgr");
                DontDestroyOnLoad(go);
                inst_ = go.AddComponent<AudioMgr>();
            }
            return inst_;
        }
    }

    void Awake()
    {
        bgm_ = gameObject.AddComponent<AudioSource>();
        bgm_.loop = true;
        sfx_ = gameObject.AddComponent<AudioSource>();
    }

    public void PlaySFX(AudioClip _clip)
    {
        if (MuteSFX || null == _clip)
            return;
        sfx_.PlayOneShot(_clip);
    }

    public void PlayBGM(AudioClip _clip)
    {
        bgm_.clip = _clip;
        bgm_.Play();
    }

    public void StopBGM()
    {
        bgm_.Stop();
    }

    public void SetBgmVolume(float _volume)
    {
        bgm_.volume = _volume;
    }
}
