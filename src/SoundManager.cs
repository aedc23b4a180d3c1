/*
 * Plays music and sound effects through separate AudioSources, honoring a sound on/off flag kept
 * in PlayerPrefs. PlaySound maps each AudioClipEnum to a one-shot, a random tap clip, or a looping
 * clip faded in by a coroutine. A fade-out stops its source once the volume nears zero. Menu music
 * is loaded from Resources ten seconds after start and then played. The manager also listens to
 * SceneController, so leaving the level scene fades out the water loops.
 */
using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public AudioSource EfxSource;           
    public AudioSource MusicSource;
    public AudioSource AqueductsSource;
    public AudioSource WaterStreamSource;
    public AudioSource WaterFallSource;
    public AudioSource WaterMillSource;
    public AudioSource OtherSource;
    public static SoundManager Instance; 
    public AudioClip[] AqueductTapClips;
    public AudioClip AqFinishRotateSound;
    public AudioClip[] StarClips;
    public AudioClip WaterStreamClip;
    public AudioClip WaterFallClip;
    public AudioClip WaterMillClip;
    public AudioClip WinGameClip;
    public AudioClip WindShrtClip;
    public AudioClip GameMusic;
    public AudioClip MenuMusic;

    Coroutine fadeCoroutine;
    Coroutine musicCoroutine;

    public float lowPitchRange = .95f;
    public float highPitchRange = 1.05f;

    public bool soundOn 
    { 
        // Reads as on when no value has been saved.
        get => PlayerPrefs.GetInt("sound", 1) == 1; 
        private set
        {
            if (value)
            {
                PlayerPrefs.SetInt("sound", 1);
            }
            else
            {
                PlayerPrefs.SetInt("sound", 0);
            }
        }
    }

    void Awake() 
    {
        if (Instance == null) 
        {
            Instance = this;
        } else if (Instance != this) 
        {
            Destroy(gameObject);
        }
    }

    void Start(){
        SceneController.Instance.AfterSceneLoad += OnAfterSceneLoad;
        SceneController.Instance.BeforeSceneUnload += OnBeforeSceneUnload;
        StartCoroutine(LoadMusic());
    }

    public bool SoundOnOff()
    {
        // Turning sound off fades the water fall, effect, music and aqueduct sources and then
        // stops them. Turning it on restarts only the menu music; other loops return when
        // PlaySound is called for them again.
        if (soundOn)
        {
            StopEfxAudioSources();
            StartCoroutine(FadeOut(WaterFallSource, 5));
            StartCoroutine(FadeOut(EfxSource, 5));
            // Stored so that the music fade-in below stops it when sound is turned on again.
            musicCoroutine = StartCoroutine(FadeOut(MusicSource, 5));
            StartCoroutine(FadeOut(AqueductsSource, 5));
            soundOn = false;
        }
        else
        {
            soundOn = true;
            PlaySound(AudioClipEnum.MenuMusic);
        }
        return soundOn;
    }
    void OnBeforeSceneUnload(string oldSceneName)
    {
        switch (oldSceneName)
        {
            // Leaving the level scene fades out the water stream, mill and fall loops.
            case "LevelScene":
                StopEfxAudioSources();
                break;
            default:
                break;
        }
    }

    void OnDisable()
    {
        // Unsubscribes so that SceneController does not call into a disabled or destroyed manager.
        SceneController.Instance.AfterSceneLoad -= OnAfterSceneLoad;
        SceneController.Instance.BeforeSceneUnload -= OnBeforeSceneUnload;
    }


    IEnumerator LoadMusic()
    {
        // Fixed 10-second delay before the menu music is loaded asynchronously from Resources and
        // played.
        yield return new WaitForSeconds(10f);
        ResourceRequest request = Resources.LoadAsync("Music/main", typeof(AudioClip));
        while (!request.isDone)
        {
            yield return null;
        }
        // assign loaded file
        MenuMusic = request.asset as AudioClip;
        PlaySound(AudioClipEnum.MenuMusic);
    }

    void OnAfterSceneLoad(string sceneName)
    {
    }

    public void PlaySound(AudioClipEnum clipEnum)
    {
        // Every sound, music included, is skipped while sound is off.
        if (!soundOn)
            return;
        switch (clipEnum)
        {
            case AudioClipEnum.AqueductTap:
                RandomizeSfx(AqueductTapClips);
                break;
            case AudioClipEnum.WaterFallIn:
                // If the fall loop is still fading (playing below full volume), the stored
                // fade-out is stopped so it cannot silence and stop the source while the new
                // fade-in raises it.
                if (WaterFallSource.volume < 1 && WaterFallSource.isPlaying)
                {
                    if (fadeCoroutine != null)
                        StopCoroutine(fadeCoroutine);
                }
                PlayClipAndFade(WaterFallClip, AudioFade.FadeIn, WaterFallSource, true, .3f, 5);
                break;
            case AudioClipEnum.WaterFallOut:
                // Stored so that a later WaterFallIn can cancel it.
                fadeCoroutine = StartCoroutine(FadeOut(WaterFallSource, 1));
                break;
            case AudioClipEnum.WaterMill:
                PlayClipAndFade(WaterMillClip, AudioFade.FadeIn, WaterMillSource, true, .1f, 10);
                break;
            case AudioClipEnum.WaterStreamIn:
                PlayClipAndFade(WaterStreamClip, AudioFade.FadeIn, WaterStreamSource, true, .1f, 10);
                break;
            case AudioClipEnum.GameMusic:
                // The previous music fade-in is stopped first so two fade-ins never raise
                // MusicSource at once.
                if (musicCoroutine != null)
                {
                    StopCoroutine(musicCoroutine);
                }
                musicCoroutine = PlayClipAndFade(GameMusic, AudioFade.FadeIn, MusicSource, true, .3f, 10);
                break;
            case AudioClipEnum.MenuMusic:
                if (musicCoroutine != null)
                {
                    StopCoroutine(musicCoroutine);
                }
                musicCoroutine = PlayClipAndFade(MenuMusic, AudioFade.FadeIn, MusicSource, true, .2f, 10);
                break;
            case AudioClipEnum.CloudsIn:
                OtherSource.volume = 0.5f;
                OtherSource.PlayOneShot(WindShrtClip);
                break;
            case AudioClipEnum.WinGame:
                OtherSource.volume = 0.5f;
                OtherSource.PlayOneShot(WinGameClip);
                break;
            case AudioClipEnum.FirstStar:
                // Only the first star sets the effect volume. The second and third stars play at
                // whatever volume EfxSource has at that moment, normally 0.6 from the first.
                EfxSource.volume = 0.6f;
                EfxSource.PlayOneShot(StarClips[0]);
                break;
            case AudioClipEnum.SecondStar:
                EfxSource.PlayOneShot(StarClips[1]);
                break;
            case AudioClipEnum.ThirdStar:
                EfxSource.PlayOneShot(StarClips[2]);
                break;
        }
    }

    public void StopEfxAudioSources()
    {
        StartCoroutine(FadeOut(WaterStreamSource, 10));
        StartCoroutine(FadeOut(WaterMillSource, 10));
        StartCoroutine(FadeOut(WaterFallSource, 10));
    }

    /// <summary>
    /// Returns the started coroutine so callers can store and stop it; a fade state other than the
    /// two listed starts nothing and returns null.
    /// </summary>
    Coroutine PlayClipAndFade(AudioClip clip, AudioFade fadeState, AudioSource source, bool loop, float maxVolume, float fadeSpeed) 
    {
        Coroutine ret = null;
        switch (fadeState)
        {
            case AudioFade.FadeIn:
                ret = StartCoroutine(FadeIn(clip, source, loop, maxVolume, fadeSpeed));
                break;
            case AudioFade.FadeOut:
                ret = StartCoroutine(FadeOut(source, fadeSpeed));
                break;
        }
        return ret;
    }

    /// <summary>
    /// Volume drops by deltaTime / fadeSpeed each frame, so a fade from full volume lasts about
    /// fadeSpeed seconds. From 0.3 with fadeSpeed 5, it takes about 1.5 s.
    /// </summary>
    IEnumerator FadeOut(AudioSource source, float fadeSpeed)
    {
        while (source.volume > 0.01f)
        {
            source.volume -= Time.deltaTime / fadeSpeed;
            yield return null;
        }

        source.volume = 0f;
        source.Stop();
    }

    IEnumerator FadeIn(AudioClip clip, AudioSource source, bool loop, float maxVolume, float fadeSpeed)
    {
        source.clip = clip;
        source.volume = 0f;
        source.loop = loop;
        source.Play();
        // Volume rises at 1 / fadeSpeed per second, so reaching 0.3 with fadeSpeed 10 takes about
        // 3 s. The loop ends on the first frame at or above maxVolume.
        while (source.volume < maxVolume)
        {
            source.volume += Time.deltaTime / fadeSpeed;
            yield return null;
        }
    }

    public void RandomizeSfx(params AudioClip[] clips)
    {
        // The integer Random.Range excludes its upper bound, so any index from 0 to Length - 1 can
        // be picked; clips must not be empty.
        int randomIndex = UnityEngine.Random.Range(0, clips.Length);
        EfxSource.volume = 0.3f;
        EfxSource.clip = clips[randomIndex];
        EfxSource.Play();
    }
}
