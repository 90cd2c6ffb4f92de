using System;
using UnityEngine;

/// <summary>
/// Frame animator. Images holds one entry per animation step; Image is the current frame and
/// Counter picks the index.
/// </summary>
public class OtherAnimator
{
    /// <summary>
    /// DO NOT MODIFY THESE FIELDS AFTER CONSTRUCTION. They are accessed directly in listings all over the place.
    /// </summary>
    public IGameImage[] Images;
    /// <summary>
    /// An empty BaseImageName marks a static animator. UpdateNonSim then never advances it, and it
    /// needs no Counter.
    /// </summary>
    public string BaseImageName = "";

    /// <summary>
    /// DO NOT MODIFY THIS FIELD AFTER CONSTRUCTION. It is accessed directly in listings all over the place.
    /// </summary>
    public IGameImage Image = null;
    /// <summary>
    /// DO NOT MODIFY THIS FIELD AFTER CONSTRUCTION. It is accessed directly in listings all over the place.
    /// </summary>
    public int LastAnimation = 0;
    /// <summary>
    /// Built with a frame count of Images.Length. The single-image constructor never sets it.
    /// </summary>
    public Counter Counter;


    /// <summary>
    /// DO NOT MODIFY THE RETURNED VALUE AFTER CONSTRUCTION. It is usually private values that are accessed directly in listings all over the place.
    /// </summary>
    public OtherAnimator CreateCopy()
    {
        // Starts from the single-image constructor only to get an instance; every field it set is
        // overwritten below.
        OtherAnimator newCopy = new OtherAnimator((GameImage)null);
        newCopy.BaseImageName = this.BaseImageName;
        // The array is new, but its entries are the same image references as this animator's, not
        // new images.
        newCopy.Images = new IGameImage[this.Images.Length];
        for ( int i = 0; i < this.Images.Length; i++ )
            newCopy.Images[i] = this.Images[i];
        // Needs at least one frame. Both the copy's current frame and its LastAnimation are reset
        // to the first one.
        newCopy.Image = newCopy.Images[0];
        newCopy.LastAnimation = 0;
        // Keeps the source's speed and direction mode but restarts from 0. Needs Counter to be
        // set, so an animator made from a sole image cannot be copied.
        newCopy.Counter = new Counter( this.Counter.Increment, 0, this.Images.Length, this.Counter.CountsUpAndDown );

        return newCopy;
    }

    private int dictionaryAddCallNumber = 1; //used for when there are multiple dictionaries of the same size - e.g. one full of 1024x1024 images and another full of 1024x1024 images.
    /// <summary>
    /// Static animator with one frame. Counter stays null and BaseImageName stays empty, so
    /// UpdateNonSim skips it.
    /// </summary>
    private OtherAnimator( GameImage SoleImage )
    {
        Images = new IGameImage[] { SoleImage };
        Image = SoleImage;
    }
    /// <summary>
    /// In every dictionary case the array is sized MaxAnimationIndex before any sheet is read.
    /// Sheets fill it in the order the calls are listed, and filling stops once the array is full.
    /// </summary>
    private OtherAnimator( string BaseImageName, int MaxAnimationIndex, int NumberOfTimesToCopySingleFrame , bool IsAnimationLooping, float AnimationSpeed, CompressionType Compression, TextureWrapMode WrapMode, int SpriteImageSize, SpriteDict SpriteDict, bool LoadImmediately )
    {
        this.BaseImageName = BaseImageName;

        int currentIndex = 0;

        switch ( SpriteDict )
        {
            // Each case lists the sheet sizes to read, in order. For example, d1024_512 reads a
            // 1024 sheet named "_Dict" and then a 512 sheet named "_Dict2".
            case SpriteDict.d32:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 32, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d64:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 64, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d128:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 128, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d128_128:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 128, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 128, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d256:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 256, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d512:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 512, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d512_512:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 512, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 512, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d1024:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d1024_1024:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d1024_1024_1024:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d1024_1024_512:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 512, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d1024_1024_256:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 256, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d1024_512:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 512, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d1024_1024_1024_1024:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 1024, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d2048:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 2048, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            case SpriteDict.d2048_512:
                Images = new IGameImage[MaxAnimationIndex];
                AddImagesFromDictionary( 2048, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                AddImagesFromDictionary( 512, SpriteImageSize, Compression, WrapMode, ref currentIndex, LoadImmediately );
                break;
            // Numbered-file path. Images stays null here when BaseImageName is empty.
            case SpriteDict.None:
                if (this.BaseImageName != "")
                {
                    GameImage load;
                    string name;
                    if (MaxAnimationIndex > 1)
                    {
                        Images = new IGameImage[MaxAnimationIndex];
                        for (int i = 0; i < Images.Length; i++)
                        {
                            // Frame 0 uses the bare name and later frames add their 1-based
                            // number. For example, "Walk" with 3 frames loads "Walk", "Walk2" and
                            // "Walk3"; there is never a "Walk1".
                            if (i == 0)
                                name = this.BaseImageName;
                            else
                                name = this.BaseImageName + (i + 1);

                            // Any missing frame aborts construction with a localized message
                            // naming the file that failed.
                            load = Game.Instance.LoadImage(name, 0, Compression, WrapMode, LoadImmediately );
                            if (load == null)
                                throw new Exception(Language.Current.GetValue("CouldNotLoadImage") + " " + name);
                            Images[i] = load;
                        }
                    }
                    else
                    { //only a single image listed - which should mean it's a single, static image. So if we have zero sub-images, we naturally don't want to *increase* to one, we want zero sub-images since it's just one, non-moving image.
                        // For example, NumberOfTimesToCopySingleFrame 3 gives 4 slots holding the
                        // same image. The picture never changes, but the counter still runs
                        // through 4 steps.
                        Images = new IGameImage[1 + NumberOfTimesToCopySingleFrame];
                        load = Game.Instance.LoadImage(this.BaseImageName, 0, Compression, WrapMode, LoadImmediately);
                        if (load == null)
                            throw new Exception(Language.Current.GetValue("CouldNotLoadImage") + " " + this.BaseImageName);
                        for ( int i = 0; i < Images.Length; i++ )
                            Images[i] = load;

                    }
                    // On this path Image is set here and again below. The dictionary paths only
                    // get it from the check below.
                    Image = Images[0];
                }
                break;
        }

        // Uses the final array length, so a dictionary animator counts over MaxAnimationIndex
        // frames even if the sheets filled fewer slots. Those slots stay null.
        if (Images != null)
            Counter = new Counter(AnimationSpeed, 0, Images.Length, !IsAnimationLooping);

        // An empty array leaves Image null.
        if (Images != null && Images.Length > 0)
            Image = Images[0];
    }

    /// <summary>
    /// Slices one sheet into square sprites and appends them at CurrentIndex, which carries over
    /// between calls for the same animator.
    /// </summary>
    private void AddImagesFromDictionary( int DictionaryImageSize, int SpriteImageSize, CompressionType Compression, TextureWrapMode WrapMode, ref int CurrentIndex, bool LoadImmediately )
    {
        // SpriteImageSize must be nonzero. For example, a 1024 sheet with 128 sprites gives 8 per
        // row and 64 per sheet; a sprite larger than the sheet gives 0 and adds nothing.
        int numberPerRow = DictionaryImageSize / SpriteImageSize;
        int totalSpritesPerImage = numberPerRow * numberPerRow;

        // The first sheet has no number suffix and later ones count from 2, for example
        // "Fire_Dict", "Fire_Dict2", "Fire_Dict3". The result is not checked for null here.
        GameImage load = Game.Instance.LoadImage(this.BaseImageName + "_Dict" + (dictionaryAddCallNumber > 1 ? dictionaryAddCallNumber.ToString() : ""), 0, Compression, WrapMode, LoadImmediately);

        // Stops at whichever runs out first: the sheet's sprites or the free slots. The later
        // sheets still get loaded but add nothing once the array is full.
        for ( int i = 0; i < totalSpritesPerImage && CurrentIndex < Images.Length; i++ )
        {
            Images[CurrentIndex] = new GameImageIndexer( load, SpriteImageSize, i );
            CurrentIndex++;
        }

        // Advances even when nothing was added, so the names keep lining up with the order of
        // calls in the constructor.
        dictionaryAddCallNumber++;
    }

    public static OtherAnimator Create( GameImage SoleImage )
    {
        return new OtherAnimator( SoleImage );
    }

    /// <summary>
    /// Uses the caller's array as it is, without copying it. An empty array leaves Image null and
    /// gives a Counter of length 0.
    /// </summary>
    private OtherAnimator( string BaseImageName, IGameImage[] Images, bool IsAnimationLooping, float AnimationSpeed )
    {
        this.BaseImageName = BaseImageName;
        this.Images = Images;
        if (this.Images.Length > 0)
            this.Image = this.Images[0];
        this.Counter = new Counter(AnimationSpeed, 0, this.Images.Length, !IsAnimationLooping);
    }

    /// <summary>
    /// Animators read key sprite details from a master list of consistenly named, processed, and loaded sprites
    /// </summary>
    /// <param name="BaseImageName">The base name of the image to be loaded.  If the SpriteDict is anything but SpriteDict.None, then it uses the _Dict loading process, otherwise it loads images via incrementing names.</param>
    /// <param name="MaxAnimationIndex">Since we perfer dictionary use, MaxAnimationIndex IS indeed the maximum animation that will be added from a dictionary.</param>
    /// <param name="Compression">Sets the sprite compression type</param>
    /// <param name="WrapMode">Determines how to handle the edges of the texture</param>
    /// <param name="SpriteImageSize">Determines the size of the images to be loaded, the art is static or based off a constant (not documented) and while it could be treated as an argument, i saw no value</param>
    /// <param name="SpriteDict">Specifies what dictionaries to use, refer to SpriteDict for more information</param>
    /// <param name="LoadImmediately">determines whether the art streaming system will be forced or not to load all images immediately</param>
    public static OtherAnimator Create( string BaseImageName, int MaxAnimationIndex, CompressionType Compression, TextureWrapMode WrapMode, int SpriteImageSize, SpriteDict SpriteDict, bool LoadImmediately )
    {
        // Defaults: no copied frames, looping, speed 40.
        return new OtherAnimator( BaseImageName, MaxAnimationIndex, 0, true, 40f, Compression, WrapMode, SpriteImageSize, SpriteDict, LoadImmediately );
    }
    
    public static OtherAnimator Create( string BaseImageName, int MaxAnimationIndex, bool IsAnimationLooping, float AnimationSpeed, CompressionType Compression, TextureWrapMode WrapMode, int SpriteImageSize, SpriteDict SpriteDict, bool LoadImmediately )
    {
        return new OtherAnimator( BaseImageName, MaxAnimationIndex, 0, IsAnimationLooping, AnimationSpeed, Compression, WrapMode, SpriteImageSize, SpriteDict, LoadImmediately );
    }

    /// <summary>
    /// Animators read key sprite details from a master list of consistenly named, processed, and loaded sprites
    /// </summary>
    /// <param name="BaseImageName">The base name of the image to be loaded.  If the SpriteDict is anything but SpriteDict.None, then it uses the _Dict loading process, otherwise it loads images via incrementing names.</param>
    /// <param name="MaxAnimationIndex">Since we perfer dictionary use, MaxAnimationIndex IS indeed the maximum animation that will be added from a dictionary.</param>
    /// <param name="NumberOfTimesToCopySingleFrame">Sets the number of times to copy a single sprite into the animator effectively halting the animation.</param>
    /// <param name="IsAnimationLooping">True to loop the animation, false to end on the last frame</param>
    /// <param name="AnimationSpeed">This sets the speed of the animation, ideally set via Constants rather than here for easier consistency.</param>
    /// <param name="Compression">Sets the sprite compression type</param>
    /// <param name="WrapMode">Determines how to handle the edges of the texture</param>
    /// <param name="SpriteImageSize">Determines the size of the images to be loaded, the art is static or based off a constant (not documented) and while it could be treated as an argument, i saw no value</param>
    /// <param name="SpriteDict">Specifies what dictionaries to use, refer to SpriteDict for more information</param>
    /// <param name="LoadImmediately">determines whether the art streaming system will be forced or not to load all images immediately</param>
    public static OtherAnimator Create( string BaseImageName, int MaxAnimationIndex, int NumberOfTimesToCopySingleFrame, bool IsAnimationLooping, float AnimationSpeed, CompressionType Compression, TextureWrapMode WrapMode, int SpriteImageSize, SpriteDict SpriteDict, bool LoadImmediately )
    {
        return new OtherAnimator(BaseImageName, MaxAnimationIndex, NumberOfTimesToCopySingleFrame, IsAnimationLooping, AnimationSpeed, Compression, WrapMode, SpriteImageSize, SpriteDict, LoadImmediately );
    }

    public static OtherAnimator Create( string BaseImageName, IGameImage[] Images, bool IsAnimationLooping, float AnimationSpeed )
    {
        return new OtherAnimator(BaseImageName, Images, IsAnimationLooping, AnimationSpeed );
    }

    /// <summary>
    /// Only swaps Image when the counter index changes, so LastAnimation always matches the frame
    /// being shown.
    /// </summary>
    public void UpdateNonSim()
    {
        if (this.BaseImageName != "")
        {
            int temp = 0;
            temp = Counter.Update();
            if ( temp != this.LastAnimation )
            {
                this.LastAnimation = temp;
                this.Image = Images[LastAnimation];
            }
        }
    }

    /// <summary>
    /// Reinforces the preloading of images, unneccesary if this is done via compression type
    /// </summary>
    public void PreloadAllImages()
    {
        // Expects every slot to hold an image; a null slot throws here.
        IGameImage image;
        for ( int i = 0; i < Images.Length; i++ )
        {
            image = this.Images[i];
            image.CheckIfNeedsToLoad();
        }
    }

    /// <summary>
    /// Reinforces the unloading of images, unneccesary if this is done via compression type
    /// </summary>
    public void UnloadAllImages()
    {
        // Expects every slot to hold an image; a null slot throws here.
        IGameImage image;
        for ( int i = 0; i < Images.Length; i++ )
        {
            image = this.Images[i];
            image.UnloadTexture();
        }
    }


}
