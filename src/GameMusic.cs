/*
 * Wraps one music track loaded from an .ogg file on disk. The constructor starts an asynchronous
 * WWW load on a coroutine hosted by MainCameraLogic, and a successful load creates an audio object
 * from Game.Instance.musicObj with the clip attached. Playback methods first check that the source
 * and clip are ready, so they do nothing until loading finishes. EnsurePlaying is called
 * repeatedly to advance the fade-in and reapply volume. Destroy releases the clip, source, object
 * and WWW and decrements the shared in-progress counter that the load incremented.
 */
using System.IO;
using UnityEngine;

public class GameMusic
{
    //these are used to see if we still have any errors from being unable to load the music from disk
    public static int LoadedMusicWWWs = 0;
    public static int LoadedMusicWWWErrors = 0;

    public MusicType MusicType;
    public string PartialFilename = "";
    public string FullFilename = "";
    public AudioClip Clip = null;
    public GameObject SourceObject = null;
    public AudioSource Source = null;
    public WWW www = null;

    public float FadeInPercent = 0f;
    public float FadeInIncrement = 0f;
    public bool HasStartedPlaying = false;
    public bool HasFinishedPlaying = false;
    private bool isPaused = false;

    public GameMusic(string FullFilename, MusicType MusicType, float FadeInPercent, float FadeInIncrement)
    {
        this.FullFilename = FullFilename;
        this.MusicType = MusicType;
        // Both replacements remove every occurrence: with CurrentDirectory "C:/g/",
        // "C:/g/music/a.ogg" becomes "music/a".
        this.PartialFilename = FullFilename.Replace(Configuration.CurrentDirectory, "").Replace(".ogg", "");
        this.FadeInPercent = FadeInPercent;
        this.FadeInIncrement = FadeInIncrement;
        if (Game.HasHadPThreadError)
        {
            this.Destroy();//actually we don't even want it to go through the load, it will crash the computer!
        }
        else
        {
            // A missing file is only reported, so no load starts, Source stays null and the
            // playback methods return early.
            if (!System.IO.File.Exists(FullFilename))
            {
                ZenmevelDebugging.TellTheDeveloper("Missing music file: " + FullFilename);
            }
            else
            {
                MainCameraLogic.Instance.StartCoroutine(LoadMusicAsyncInner());
            }
        }
    }
    private System.Collections.IEnumerator LoadMusicAsyncInner()
    {
        this.www = new WWW("file://" + this.FullFilename);
        LoadedMusicWWWs++;
        // Destroy decrements this counter again whenever www is still set.
        Game.Instance.inProgressWWWCount++;//one is getting sent back

        // Suspends the coroutine until the download completes or fails.
        yield return this.www;
        
        if (this.www == null)
        {
            LoadedMusicWWWErrors++;
            this.Destroy();
        }
        else if (this.www.error == "" || this.www.error == null)
        {
            // The arguments ask for a non-3D clip that is streamed.
            this.Clip = this.www.GetAudioClip(false, true);

            this.SourceObject = (GameObject)Object.Instantiate(Game.Instance.musicObj);
            Game.Instance.audioObjects.Add(this.SourceObject);
            this.Source = (AudioSource)this.SourceObject.GetComponent("AudioSource");
            this.Source.clip = this.Clip;
            this.Source.priority = 0;
            // A pan level of 0 plays the source as 2D, unaffected by listener position.
            this.Source.panLevel = 0;
        }
        else
        {
            ZenmevelDebugging.ZenmevelDebugLog(this.www.error, Verbosity.Displayed);
            LoadedMusicWWWErrors++;
            this.Destroy();
        }
    }
    private bool CheckBeforeUse()
    {
        return (this.Source != null && this.Source.clip != null && this.Source.clip.isReadyToPlay);
    }

    public void IncrementFadeIn()
    {
        if (this.FadeInPercent >= 1f)
            return;

        // Example: 0.9 plus an increment of 0.25 gives 1.15, which is clamped to 1.
        this.FadeInPercent += this.FadeInIncrement;
        if (this.FadeInPercent > 1f)
            this.FadeInPercent = 1f;
    }
    public void EnsurePlaying()
    {
        if (!CheckBeforeUse())
            return;

        this.IncrementFadeIn();
        this.SetVolume();

        this.Source.loop = true;
        // The first call, or the first call after Pause, goes to the else branch and starts or
        // resumes playback; later calls only check whether the source has stopped.
        if (this.HasStartedPlaying && !this.isPaused)
        {
            //just check for in finished playing
            if (!this.Source.isPlaying)
                this.HasFinishedPlaying = true;
        }
        else
        {
            this.isPaused = false;
            this.HasStartedPlaying = true;
            if (!this.Source.isPlaying)
                this.Source.Play();
        }


    }
    public void SetVolume()
    {
        float volume = 0f;
        // Example: an effective music volume of 0.8 at a fade of 0.5 gives 0.4.
        if (this.FadeInPercent >= 1f)
            volume = Game.Instance.GameSettings.EffectiveMusicVolume;
        else
            volume = Game.Instance.GameSettings.EffectiveMusicVolume * this.FadeInPercent;

        // Only writes the volume when it has changed.
        if (this.Source.volume != volume)
            this.Source.volume = volume;
    }

    public void Pause(float FadeInPercent)
    {
        // The fade is stored even when the source is not ready, so the next SetVolume uses it.
        this.FadeInPercent = FadeInPercent;
        if (!CheckBeforeUse())
            return;

        if (!this.Source.isPlaying)
            return;
        this.SetVolume();
        // Setting this makes the next EnsurePlaying call resume playback instead of marking the
        // track finished.
        this.isPaused = true;
        this.Source.Pause();
    }
    public void Stop()
    {
        if (!CheckBeforeUse())
            return;

        if (!this.Source.isPlaying)
            return;
        this.Source.Stop();
    }

    public void Destroy()
    {
        // Exceptions from Stop are swallowed so that the cleanup below always runs.
        try
        {
            this.Stop();
        }
        catch { }

        if (this.Clip != null)
        {
            Object.Destroy(this.Clip);
            this.Clip = null;
        }
        if (this.Source != null)
        {
            Object.Destroy(this.Source);
            this.Source = null;
        }
        if (this.SourceObject != null)
        {
            // Removed from the shared list before the object is destroyed.
            Game.Instance.audioObjects.Remove(this.SourceObject);
            Object.Destroy(this.SourceObject);
            this.SourceObject = null;
        }

        if (this.www != null)
        {
            try { this.www.Dispose(); }
            catch { }

            // Balances the increment made when the load started.
            Game.Instance.inProgressWWWCount--;
            this.www = null;
        }
    }
}
