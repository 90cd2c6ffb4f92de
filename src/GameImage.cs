using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// An image from the data folder (a .png under Configuration.CurrentDirectory). It is loaded
/// through the engine when first needed: CheckIfNeedsToLoad or QueueForLoading put it on
/// LoadingGameImages, and Game.UpdateStreaming starts and checks the loads. A file that is not
/// there, or cannot be read, gets a blank placeholder texture and is counted in
/// NumberOfMissingImages.
/// </summary>
public class GameImage : IGameImage
{
    /// <summary>
    /// The texture behind one file and wrap mode. Two images naming the same file (for example one
    /// looked up as "X" and one as "Images/X") share it.
    /// </summary>
    public class TextureData
    {
        public string FullPath;
        public TextureWrapMode WrapMode;
        public Texture2D RootTexture = null;
        public WWW www = null;
        /// <summary>
        /// Set when the file was not there; the root texture is then the blank placeholder.
        /// </summary>
        public bool IsNullFile = false;
        public List<GameImage> ImagesUsingThis = new List<GameImage>();

        public bool HasRootTexture
        {
            get { return RootTexture != null; }
        }
    }

    public static Dictionary<string, GameImage> GameImagesClamp = new Dictionary<string, GameImage>();
    public static Dictionary<string, GameImage> GameImagesRepeat = new Dictionary<string, GameImage>();
    public static List<TextureData> AllGameImageTextureDatas = new List<TextureData>();
    private static Dictionary<string, TextureData> textureDatasByKey = new Dictionary<string, TextureData>();
    public static List<GameImage> LoadingGameImages = new List<GameImage>();

    public static bool IsCurrentlyForcingUnloadOfEverything = false;
    public static int NumberOfMissingImages = 0;
    public static int LoadedTextureCallCounts = 0;
    //these are used to see if we still have any errors from being unable to load the images from disk
    public static int LoadedTextureWWWs = 0;
    public static int LoadedTextureWWWErrors = 0;

    private static int nextID = 1;

    private int id;
    /// <summary>
    /// The name the image was looked up by; Game.GetGameImage finds it again under this name.
    /// </summary>
    public string Filename;
    public TextureData Data;
    public bool ShouldLoadEvenOnServer;
    public bool IsHighPriorityLoad = false;
    public int DesiredImageSize = 0;
    public bool FailedToLoad = false;

    public bool IsImmuneToOverallRotations { get; set; }
    public bool ShouldSkipSortingBasedOnShader { get; set; }
    public bool ShouldInvertSortingBasedOnDrawOrder { get; set; }
    public float TextureScale { get; set; } = 1f;

    public bool UseTextureScale
    {
        get { return TextureScale != 1f; }
    }

    /// <summary>
    /// IsRawPath false looks the name up under "Images/"; true takes it as the path inside the data
    /// folder. Either way ".png" is added.
    /// </summary>
    public GameImage( string TextureLookupName, bool IsRawPath, CompressionType Compression, TextureWrapMode WrapMode, bool ShouldLoadEvenOnServer, bool LoadImmediately )
    {
        this.id = nextID++;
        this.Filename = TextureLookupName;
        this.ShouldLoadEvenOnServer = ShouldLoadEvenOnServer;

        string fullPath = Configuration.CurrentDirectory + ( IsRawPath ? "" : "Images/" ) + TextureLookupName + ".png";
        string key = fullPath + "|" + WrapMode;
        if ( !textureDatasByKey.TryGetValue( key, out this.Data ) )
        {
            this.Data = new TextureData();
            this.Data.FullPath = fullPath;
            this.Data.WrapMode = WrapMode;
            textureDatasByKey[key] = this.Data;
            AllGameImageTextureDatas.Add( this.Data );
        }
        this.Data.ImagesUsingThis.Add( this );

        if ( LoadImmediately )
            this.LoadNow();
    }

    public int ID
    {
        get { return id; }
    }

    public Texture2D Texture
    {
        get { return Data.RootTexture; }
    }

    public Texture2D GetTexture()
    {
        return Data.RootTexture;
    }

    public TextureWrapMode WrapMode
    {
        get { return Data.WrapMode; }
    }

    public string ImageDisplayName
    {
        get { return Filename; }
    }

    public int ImageWidth
    {
        get { return Data.RootTexture == null ? 0 : Data.RootTexture.width; }
    }

    public int ImageHeight
    {
        get { return Data.RootTexture == null ? 0 : Data.RootTexture.height; }
    }

    public int ImageHalfHeight
    {
        get { return ImageHeight / 2; }
    }

    public int SpriteWidth
    {
        get { return ImageWidth; }
    }

    public int SpriteHalfWidth
    {
        get { return ImageWidth / 2; }
    }

    public int SpriteHeight
    {
        get { return ImageHeight; }
    }

    public int SpriteHalfHeight
    {
        get { return ImageHeight / 2; }
    }

    public bool IsCurrentlyLoading
    {
        get { return Data.www != null; }
    }

    /// <summary>
    /// Returns false right now ONLY if texture loading is in progress.
    /// </summary>
    public bool IsTextureReady
    {
        get { return Data.www == null; }
    }

    private bool MayLoad
    {
        get { return !Game.IsUILess || ShouldLoadEvenOnServer; }
    }

    public void QueueForLoading()
    {
        if ( Data.HasRootTexture || !MayLoad )
            return;
        if ( !LoadingGameImages.Contains( this ) )
            LoadingGameImages.Add( this );
    }

    /// <summary>
    /// True (and queued for loading) while there is no texture to draw with yet.
    /// </summary>
    public bool CheckIfNeedsToLoad()
    {
        if ( Data.HasRootTexture )
            return false;
        if ( !IsCurrentlyLoading )
            QueueForLoading();
        return true;
    }

    /// <summary>
    /// Starts reading the file through the engine. Returns true only when a load was started; a
    /// missing file gets its placeholder at once instead.
    /// </summary>
    public bool StartLoading()
    {
        if ( Data.HasRootTexture || Data.www != null || !MayLoad )
            return false;
        if ( !File.Exists( Data.FullPath ) )
        {
            SetMissing();
            return false;
        }
        Data.www = new WWW( "file://" + Data.FullPath );
        LoadedTextureWWWs++;
        return true;
    }

    /// <summary>
    /// Finishes a load whose file has been read; true once the image has a texture.
    /// </summary>
    public bool CheckLoad()
    {
        if ( Data.www != null && Data.www.isDone )
        {
            WWW www = Data.www;
            Data.www = null;
            if ( www.error == null || www.error == "" )
                SetTexture( www.texture );
            else
            {
                LoadedTextureWWWErrors++;
                FailedToLoad = true;
                SetMissing();
            }
            www.Dispose();
        }
        return Data.HasRootTexture;
    }

    /// <summary>
    /// Reads the file at once, without waiting for the streaming queue.
    /// </summary>
    private void LoadNow()
    {
        if ( Data.HasRootTexture || Data.www != null || !MayLoad )
            return;
        if ( !File.Exists( Data.FullPath ) )
        {
            SetMissing();
            return;
        }
        Texture2D texture = new Texture2D( 2, 2 );
        try
        {
            texture.LoadImage( File.ReadAllBytes( Data.FullPath ) );
        }
        catch ( IOException )
        {
            FailedToLoad = true;
            SetMissing();
            return;
        }
        SetTexture( texture );
    }

    private void SetTexture( Texture2D Texture )
    {
        LoadedTextureCallCounts++;
        Texture.wrapMode = Data.WrapMode;
        Data.RootTexture = Texture;
    }

    private void SetMissing()
    {
        if ( !Data.IsNullFile )
            NumberOfMissingImages++;
        Data.IsNullFile = true;
        int size = DesiredImageSize > 0 ? DesiredImageSize : 2;
        SetTexture( new Texture2D( size, size ) );
    }

    public void TryToRepairMissingTexture()
    {
        if ( !Data.HasRootTexture && Data.www == null )
            LoadNow();
    }

    public void UnloadTexture()
    {
        if ( Data.www != null )
        {
            Data.www.Dispose();
            Data.www = null;
        }
        if ( Data.RootTexture != null )
        {
            Object.Destroy( Data.RootTexture );
            Data.RootTexture = null;
        }
        // The cached materials point at the old texture.
        for ( int i = 0; i < Data.ImagesUsingThis.Count; i++ )
            Data.ImagesUsingThis[i].ForgetMaterials();
    }

    private void ForgetMaterials()
    {
        DelayedRenderer.matNormalVectors.Remove( id );
        DelayedRenderer.matNormalDelayeds.Remove( id );
        DelayedRenderer.matNormalImmediates.Remove( id );
        DelayedRenderer.matAdditives.Remove( id );
        DelayedRenderer.matExperimentals.Remove( id );
        DelayedRenderer.matExperimentalCutoffs.Remove( id );
        DelayedRenderer.matHSVs.Remove( id );
        DelayedRenderer.matHSVAdditives.Remove( id );
        DelayedRenderer.matInverseAdditives.Remove( id );
        DelayedRenderer.matInverseAdditiveWithAlphas.Remove( id );
        DelayedRenderer.matInverseSubtractives.Remove( id );
        DelayedRenderer.matMultiplicatives.Remove( id );
        DelayedRenderer.matPartialBlends.Remove( id );
    }

    /// <summary>
    /// One material per image, shader and (for the normal shader) immediate or delayed drawing,
    /// made on first use and kept in DelayedRenderer's tables. Null while there is no texture.
    /// </summary>
    public Material GetMaterial( FinalShaderType ShaderType, bool IsForImmediateDraw )
    {
        if ( Data.RootTexture == null )
            return null;
        Dictionary<int, Material> table;
        Shader shader;
        switch ( ShaderType )
        {
            case FinalShaderType.Normal:
                table = IsForImmediateDraw ? DelayedRenderer.matNormalImmediates : DelayedRenderer.matNormalDelayeds;
                shader = Game.Instance.ssNormal;
                break;
            case FinalShaderType.Additive:
                table = DelayedRenderer.matAdditives;
                shader = Game.Instance.ssAdditive;
                break;
            case FinalShaderType.Experimental:
                table = DelayedRenderer.matExperimentals;
                shader = Game.Instance.ssExperimental;
                break;
            case FinalShaderType.ExperimentalCutoff:
                table = DelayedRenderer.matExperimentalCutoffs;
                shader = Game.Instance.ssExperimentalCutoff;
                break;
            case FinalShaderType.InverseAdditive:
                table = DelayedRenderer.matInverseAdditives;
                shader = Game.Instance.ssInverseAdditive;
                break;
            case FinalShaderType.InverseAdditiveWithAlpha:
                table = DelayedRenderer.matInverseAdditiveWithAlphas;
                shader = Game.Instance.ssInverseAdditiveWithAlpha;
                break;
            case FinalShaderType.Multiplicative:
                table = DelayedRenderer.matMultiplicatives;
                shader = Game.Instance.ssMultiplicative;
                break;
            case FinalShaderType.HSV:
                table = DelayedRenderer.matHSVs;
                shader = Game.Instance.ssHSV;
                break;
            case FinalShaderType.HSVAdditive:
                table = DelayedRenderer.matHSVAdditives;
                shader = Game.Instance.ssHSVAdditive;
                break;
            case FinalShaderType.PartialBlend:
                table = DelayedRenderer.matPartialBlends;
                shader = Game.Instance.ssPartialBlend;
                break;
            case FinalShaderType.InverseSubtractive:
                table = DelayedRenderer.matInverseSubtractives;
                shader = Game.Instance.ssInverseSubtractive;
                break;
            default:
                return null;
        }
        Material material;
        if ( !table.TryGetValue( id, out material ) )
        {
            material = new Material( shader );
            material.mainTexture = Data.RootTexture;
            table[id] = material;
        }
        return material;
    }

    /// <summary>
    /// The shader actually used for a requested one: the lighting variants draw as their plain
    /// shader, the invisible one not at all, and additive blending falls back to normal when the
    /// settings disable it.
    /// </summary>
    public static FinalShaderType GetFinalShaderType( ShaderType ShaderType )
    {
        switch ( ShaderType )
        {
            case ShaderType.Normal:
            case ShaderType.NormalAffectsLighting:
            case ShaderType.NormalImmuneToDiffuseOffsets:
                return FinalShaderType.Normal;
            case ShaderType.Additive:
            case ShaderType.AdditiveAffectsLighting:
                if ( Game.Instance.GameSettings != null && Game.Instance.GameSettings.DisableAdditiveBlending )
                    return FinalShaderType.Normal;
                return FinalShaderType.Additive;
            case ShaderType.PartialBlend:
                return FinalShaderType.PartialBlend;
            case ShaderType.Multiplicative:
                return FinalShaderType.Multiplicative;
            case ShaderType.InverseAdditive:
                return FinalShaderType.InverseAdditive;
            case ShaderType.InverseAdditiveWithAlpha:
                return FinalShaderType.InverseAdditiveWithAlpha;
            case ShaderType.Experimental:
                return FinalShaderType.Experimental;
            case ShaderType.ExperimentalCutoff:
                return FinalShaderType.ExperimentalCutoff;
            case ShaderType.HSV:
                return FinalShaderType.HSV;
            case ShaderType.HSVAdditive:
                return FinalShaderType.HSVAdditive;
            case ShaderType.InverseSubtractive:
                return FinalShaderType.InverseSubtractive;
            default:
                return FinalShaderType.DontDrawAtAll;
        }
    }

    /// <summary>
    /// Active: textures in memory read from files. Inactive: known files not in memory now.
    /// Custom: placeholders made in memory for missing files. Permanent: none are kept apart.
    /// </summary>
    public static void CountImagesInUnmanagedMemory( out int CountActive, out int CountInactive, out int CountCustom, out int CountPermanent )
    {
        CountActive = 0;
        CountInactive = 0;
        CountCustom = 0;
        CountPermanent = 0;
        for ( int i = 0; i < AllGameImageTextureDatas.Count; i++ )
        {
            TextureData data = AllGameImageTextureDatas[i];
            if ( !data.HasRootTexture )
                CountInactive++;
            else if ( data.IsNullFile )
                CountCustom++;
            else
                CountActive++;
        }
    }
}
