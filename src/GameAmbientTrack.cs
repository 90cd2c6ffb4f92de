using UnityEngine;

/// <summary>
/// A one-off voice or ambient track from the AmbientTracks folder, played once (not looped) at the
/// ambient volume. HasCompleted turns true when it has finished, or when it could not be loaded.
/// </summary>
public class GameAmbientTrack
{
    //these are used to see if we still have any errors from being unable to load the tracks from disk
    public static int LoadedAmbientWWWs = 0;
    public static int LoadedAmbientWWWErrors = 0;

    public string PartialFilename = "";
    public string FullFilename = "";
    public AudioClip Clip = null;
    public GameObject SourceObject = null;
    public AudioSource Source = null;
    public WWW www = null;

    public float FadeInPercent = 0f;
    public float FadeInIncrement = 0f;
    public bool HasStartedPlaying = false;
    public bool HasCompleted = false;
    private bool isPaused = false;

    public GameAmbientTrack(string PartialFilename, float FadeInPercent, float FadeInIncrement)
    {
        this.PartialFilename = PartialFilename;
        // For PartialFilename "Rain" this gives CurrentDirectory + "AmbientTracks/Rain.ogg".
        this.FullFilename = Configuration.CurrentDirectory + "AmbientTracks/" + PartialFilename + ".ogg";
        this.FadeInPercent = FadeInPercent;
        this.FadeInIncrement = FadeInIncrement;
        // Marking the track completed here lets the owner drop it without ever waiting on a load.
        if (Game.HasHadPThreadError || !System.IO.File.Exists(this.FullFilename))
        {
            this.HasCompleted = true;
            return;
        }
        MainCameraLogic.Instance.StartCoroutine(LoadAmbientAsyncInner());
    }

    private System.Collections.IEnumerator LoadAmbientAsyncInner()
    {
        this.www = new WWW("file://" + this.FullFilename);
        LoadedAmbientWWWs++;
        Game.Instance.inProgressWWWCount++;

        yield return this.www;

        // Destroy nulls www, so if Destroy runs while the load is pending, the coroutine lands
        // here and counts the load as an error.
        if (this.www == null)
        {
            LoadedAmbientWWWErrors++;
            this.HasCompleted = true;
        }
        else if (this.www.error == "" || this.www.error == null)
        {
            this.Clip = this.www.GetAudioClip(false, true);

            this.SourceObject = (GameObject)Object.Instantiate(Game.Instance.musicObj);
            Game.Instance.audioObjects.Add(this.SourceObject);
            this.Source = (AudioSource)this.SourceObject.GetComponent("AudioSource");
            this.Source.clip = this.Clip;
            this.Source.priority = 0;
            this.Source.panLevel = 0;
            this.Source.loop = false;
        }
        else
        {
            ZenmevelDebugging.ZenmevelDebugLog(this.www.error, Verbosity.Displayed);
            LoadedAmbientWWWErrors++;
            this.HasCompleted = true;
        }
    }

    private bool CheckBeforeUse()
    {
        return (this.Source != null && this.Source.clip != null && this.Source.clip.isReadyToPlay);
    }

    /// <summary>
    /// Called every frame while the track should be heard: starts or resumes it, advances the fade,
    /// and marks it completed once it has played to the end.
    /// </summary>
    public void EnsurePlaying()
    {
        // Until the clip is loaded and ready, calls do nothing, so the fade does not advance while
        // loading.
        if (!CheckBeforeUse())
            return;

        if (this.FadeInPercent < 1f)
        {
            // With FadeInPercent 0 and an increment of 0.3, the fourth call gives 1.2, which is
            // clamped to 1.
            this.FadeInPercent += this.FadeInIncrement;
            if (this.FadeInPercent > 1f)
                this.FadeInPercent = 1f;
        }
        this.SetVolume();

        // Once started and not paused, a source that is no longer playing has reached the end of
        // its clip.
        if (this.HasStartedPlaying && !this.isPaused)
        {
            if (!this.Source.isPlaying)
                this.HasCompleted = true;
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
        float volume = Game.Instance.GameSettings.EffectiveAmbientTrackVolume * this.FadeInPercent;
        // The volume is assigned only when it differs from the current one.
        if (this.Source.volume != volume)
            this.Source.volume = volume;
    }

    public void Pause(float FadeInPercent)
    {
        // The fade value is stored even if the source is not ready, so a later EnsurePlaying ramps
        // from it.
        this.FadeInPercent = FadeInPercent;
        if (!CheckBeforeUse())
            return;

        // A source that has stopped is not marked paused, so EnsurePlaying can still detect that
        // it completed.
        if (!this.Source.isPlaying)
            return;
        this.SetVolume();
        this.isPaused = true;
        this.Source.Pause();
    }

    public void Destroy()
    {
        if (this.Source != null)
        {
            try { this.Source.Stop(); }
            catch { }
            Object.Destroy(this.Source);
            this.Source = null;
        }
        if (this.Clip != null)
        {
            Object.Destroy(this.Clip);
            this.Clip = null;
        }
        if (this.SourceObject != null)
        {
            Game.Instance.audioObjects.Remove(this.SourceObject);
            Object.Destroy(this.SourceObject);
            this.SourceObject = null;
        }
        if (this.www != null)
        {
            try { this.www.Dispose(); }
            catch { }

            // This balances the increment made when loading began.
            Game.Instance.inProgressWWWCount--;
            this.www = null;
        }
    }
}
