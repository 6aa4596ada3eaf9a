/*
 * Plays background music and one-shot effects through two AudioSources it adds to its own
 * GameObject, and stores the on/off settings in PlayerPrefs. OrderMusic, RepeatMusic and
 * RandomMusic each pick a track and record a play type. Update restarts music through that play
 * type whenever the music source is audible and stopped and no effect is pending. PlayEffect stops
 * the music and sets a flag; Update clears the flag once the effect ends, after which the music
 * resumes. A music volume of zero doubles as the music-off state that Update checks.
 */
using UnityEngine;

public class SoundControl: MonoBehaviour {
    /// <summary>
    /// Set to the latest instance in Awake, giving other scripts static access.
    /// </summary>
    public static SoundControl Instance;
    public GameObject EffctOpenBtn;
    public GameObject EffctCloseBtn;
    public GameObject MusicOpenBtn;
    public GameObject MusicCloseBtn;
    /// <summary>
    /// 特效列表
    /// </summary>
    public AudioClip[] EffctAssets;
    /// <summary>
    /// 音乐列表
    /// </summary>
    public AudioClip[] MusicAssets;

    /// <summary>
    /// PlayerPrefs keys: a stored 1 means the source is audible and 0 means muted; a missing key
    /// counts as audible.
    /// </summary>
    private static string EffctKey = "Effct";
    private static string MusicKey = "Music";

    private AudioSource EffctAudio;
    private AudioSource MusicAudio;
    /// <summary>
    /// 目前是否在播放短音
    /// </summary>
    private bool _effct_flag;
    /// <summary>
    /// 音乐播放下标
    /// </summary>
    private int _music_index;
    /// <summary>
    /// 播放音乐的方式
    /// </summary>
    private PlayType _play_type;

    private void Awake() {
        // 初始化一些数据
        Instance = this;
        // _music_index starts at -1, so the first OrderMusic plays track 0; with play type None,
        // Update's PlayMusic does nothing until a music method sets a type.
        _music_index = -1;
        _effct_flag = false;
        _play_type = PlayType.None;
        // Two separate sources let effects and music keep their own clip and volume.
        EffctAudio = gameObject.AddComponent<AudioSource>();
        EffctAudio.playOnAwake = false;
        MusicAudio = gameObject.AddComponent<AudioSource>();
        MusicAudio.playOnAwake = false;
        InitSoundBtn();
    }

    private void Update() {
        // Music restarts only when no effect is pending, the music volume is not zero (music
        // switched on) and the source has stopped, as after a track ends.
        if (!_effct_flag && MusicAudio.volume != 0f && !MusicAudio.isPlaying) {
            PlayMusic();
        }
        // 短音频播放结束后，允许背景音乐恢复
        if (_effct_flag && !EffctAudio.isPlaying) {
            _effct_flag = false;
        }
    }

    /// <summary>
    /// 顺序播放音乐
    /// </summary>
    public void OrderMusic() {
        if (MusicAssets.Length == 0) {
            return;
        }
        _music_index += 1;
        // Wraps to the first track: with 3 tracks, index 2 advances to 3 and resets to 0.
        if (_music_index == MusicAssets.Length) {
            _music_index = 0;
        }
        _play_type = PlayType.Order;
        PlaySound(MusicAudio, MusicAssets[_music_index]);
    }

    /// <summary>
    /// 单曲循环
    /// </summary>
    public void RepeatMusic() {
        if (MusicAssets.Length == 0) {
            return;
        }
        // Before any track has played the index is -1, so repeat starts at track 0; otherwise the
        // current track replays.
        if (_music_index < 0) {
            _music_index = 0;
        }
        _play_type = PlayType.Repeat;
        PlaySound(MusicAudio, MusicAssets[_music_index]);
    }

    /// <summary>
    /// 随机
    /// </summary>
    public void RandomMusic() {
        int count = MusicAssets.Length;
        if (count == 0) {
            return;
        }
        // Random.Range with int bounds excludes the upper bound, giving 0 to count - 1; the same
        // track can come up twice in a row.
        _music_index = Random.Range(0, count);
        _play_type = PlayType.Random;
        PlaySound(MusicAudio, MusicAssets[_music_index]);
    }

    /// <summary>
    /// 播放音乐
    /// </summary>
    private void PlayMusic() {
        // Called by Update once music has stopped: Order moves to the next track, Repeat replays,
        // Random draws again, and None leaves music silent.
        switch (_play_type) {
            case PlayType.Order:
                OrderMusic();
                break;
            case PlayType.Repeat:
                RepeatMusic();
                break;
            case PlayType.Random:
                RandomMusic();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 播放短音频
    /// </summary>
    public void PlayEffect(string name) {
        // Music stops even when effect volume is zero and resumes once Update sees the effect
        // source has stopped; a name with no matching clip plays nothing, and the flag clears on
        // the next Update.
        _effct_flag = true;
        MusicAudio.Stop();
        PlaySound(EffctAudio, GetEffctAudio(name));
    }

    /// <summary>
    /// 播放音乐
    /// </summary>
    public void PlayMusic(string name) {
        // Plays a named clip without changing the index or play type, so when it ends Update
        // resumes with the previous play type.
        PlaySound(MusicAudio, GetMusicAudio(name));
    }

    /// <summary>
    /// 打开音效
    /// </summary>
    public void EffctOpenClick() {
        // Stores 0 and mutes effects; InitSoundBtn applies the same state on the next start.
        PlayerPrefs.SetInt(EffctKey, 0);
        PlayerPrefs.Save();
        SetPlayEffct(false);
    }

    /// <summary>
    /// 关闭音效
    /// </summary>
    public void EffctCloseClick() {
        // Stores 1 and turns effects up to full volume.
        PlayerPrefs.SetInt(EffctKey, 1);
        PlayerPrefs.Save();
        SetPlayEffct(true);
    }

    /// <summary>
    /// 打开音乐
    /// </summary>
    public void MusicOpenClick() {
        PlayerPrefs.SetInt(MusicKey, 0);
        PlayerPrefs.Save();
        SetPlayMusic(false);
    }

    /// <summary>
    /// 关闭音乐
    /// </summary>
    public void MusicCloseClick() {
        PlayerPrefs.SetInt(MusicKey, 1);
        PlayerPrefs.Save();
        SetPlayMusic(true);
    }

    /// <summary>
    /// 初始化声音按钮
    /// </summary>
    private void InitSoundBtn() {
        // A missing key defaults to audible; only a stored 1 is read as audible, and any other
        // value mutes.
        if (PlayerPrefs.HasKey(EffctKey)) {
            if (PlayerPrefs.GetInt(EffctKey) == 1) {
                SetPlayEffct(true);
            } else {
                SetPlayEffct(false);
            }
        } else {
            SetPlayEffct(true);
        }
        if (PlayerPrefs.HasKey(MusicKey)) {
            if (PlayerPrefs.GetInt(MusicKey) == 1) {
                SetPlayMusic(true);
            } else {
                SetPlayMusic(false);
            }
        } else {
            SetPlayMusic(true);
        }
    }

    /// <summary>
    /// 获取音效
    /// </summary>
    private AudioClip GetEffctAudio(string name) {
        // Linear search by clip name; returns null when nothing matches, which PlaySound ignores.
        for (int i = 0; i < EffctAssets.Length; i++) {
            if (EffctAssets[i].name == name) {
                return EffctAssets[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 获取音乐
    /// </summary>
    private AudioClip GetMusicAudio(string name) {
        for (int i = 0; i < MusicAssets.Length; i++) {
            if (MusicAssets[i].name == name) {
                return MusicAssets[i];
            }
        }
        return null;
    }

    /// <summary>
    /// 设置开关音效
    /// </summary>
    private void SetPlayEffct(bool flag) {
        if (flag) {
            EffctAudio.volume = 1;
            // Either button may be unassigned, hence the checks; the open button shows while sound
            // is on and the close button while it is off.
            if (EffctOpenBtn) {
                EffctOpenBtn.SetActive(true);
            }
            if (EffctCloseBtn) {
                EffctCloseBtn.SetActive(false);
            }
        } else {
            EffctAudio.volume = 0;
            if (EffctOpenBtn) {
                EffctOpenBtn.SetActive(false);
            }
            if (EffctCloseBtn) {
                EffctCloseBtn.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 设置开关音乐
    /// </summary>
    private void SetPlayMusic(bool flag) {
        if (flag) {
            // Music plays at volume 0.2; PlayMusic starts a track only if a play type has already
            // been chosen.
            MusicAudio.volume = 0.2f;
            PlayMusic();
            if (MusicOpenBtn) {
                MusicOpenBtn.SetActive(true);
            }
            if (MusicCloseBtn) {
                MusicCloseBtn.SetActive(false);
            }
        } else {
            // Volume 0 is what tells Update not to restart the music.
            MusicAudio.volume = 0f;
            MusicAudio.Stop();
            if (MusicOpenBtn) {
                MusicOpenBtn.SetActive(false);
            }
            if (MusicCloseBtn) {
                MusicCloseBtn.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 播放声音
    /// </summary>
    private void PlaySound(AudioSource source, AudioClip clip) {
        // A null clip leaves the source unchanged.
        if (clip != null) {
            source.clip = clip;
            source.Play();
        }
    }
}
