/*
 * Turns draw requests for images, lines, bitmap text and nine-part panels into screen positions,
 * colours and transform matrices, then fills the next free per-layer DelayedRenderer,
 * DelayedSpriteText or Delayed9PartSprite instead of drawing on the spot. The two image methods
 * share one order of steps. They reject missing or loading images, tint, shift game units by the
 * viewport, apply render scale, flip Y against ActualHeight, cull, add the platform pixel offset,
 * rotate around an anchor and build a TRS matrix. Instance settings such as render scale, diffuse
 * offsets, TextAlpha, NextHueShift and the one-shot NextXScale and NextYScale affect every later
 * call until changed.
 */
using System;
using UnityEngine;
using Align = SpriteText.Alignment_Type;

/// <summary>
/// One instance holds the drawing settings that every call reads; the static fields are debug
/// switches and line images shared by all instances.
/// </summary>
public class UnityRenderer
{
  /// <summary>
  /// Colour subtracted from tints by ApplyDiffuseOffsets, only while UseDiffuseOffset is set and
  /// only for shader types not exempted there.
  /// </summary>
  public Color DiffuseOffsets = Color.black;
  public bool UseDiffuseOffset = false;
  public bool ActuallyDrawImages = true;
  public bool UseMiddlingLightingModel = false;
  /// <summary>
  /// Turned into the factor 1 - DiffuseOffsetResistance for ColorMath.SubtractColors, so 0 passes 1
  /// and 1 passes 0.
  /// </summary>
  public float DiffuseOffsetResistance = 0f;
  /// <summary>
  /// Copy of the game's height taken in Reset; DrawImage, DrawImageScaled and the line methods flip
  /// Y with it, so it holds whatever Reset last copied.
  /// </summary>
  public int ActualHeight = 0;
  /// <summary>
  /// Added to the final X and Y of every image, line, text and panel; it can only be set in the
  /// constructor because it is readonly.
  /// </summary>
  public readonly float platformPixelOffset = 0f;
  /// <summary>
  /// Switches on the DiffuseAlternative tint; GetEffectiveUseDiffuseAlternative also requires a
  /// layer before FirstGUILayer.
  /// </summary>
  public bool BaseUseDiffuseAlternative = false;
  /// <summary>
  /// Multiplied into text alpha, and only when it is below 1.
  /// </summary>
  public float TextAlpha = 1f;
  public Color DiffuseAlternative = Color.white;
  /// <summary>
  /// When set, positions and sizes are multiplied by RenderScale; with UseRenderScaleMultiplier the
  /// factor becomes 1 - (1 - RenderScale) * RenderScaleMMultiplier, so RenderScale 0.5 with
  /// multiplier 0.5 gives 0.75.
  /// </summary>
  public bool UseRenderScale = false;
  public float RenderScale = 1f;
  /// <summary>
  /// Read by DrawImage and the sprite text methods; DrawImageScaled and the line methods use plain
  /// RenderScale.
  /// </summary>
  public bool UseRenderScaleMultiplier = false;
  public float RenderScaleMMultiplier = 1f;
  /// <summary>
  /// One-shot factors for the next DrawImage call: a value at or above 0 is multiplied in and then
  /// reset to -1, so any negative value means unset.
  /// </summary>
  public float NextXScale = -1f;
  public float NextYScale = -1f;
  /// <summary>
  /// Passed to every queued renderer; nothing in this class resets it, so it stays in effect until
  /// a caller changes it.
  /// </summary>
  public float NextHueShift = 0f;
  /// <summary>
  /// DrawLineAngled without an override image and the Normal line type use imgLine and multiply
  /// thickness by 8; the Basic line type uses imgBasicLine with the thickness unchanged.
  /// </summary>
  public static GameImage imgLine = null;
  public static GameImage imgLineDashed = null;
  public static GameImage imgBasicLine = null;
  /// <summary>
  /// When set, DrawImage logs its colour at each stage and every early exit with a short code such
  /// as DrawImage:a for a null image.
  /// </summary>
  public static bool Debug_DrawImage = false;
  public static bool Debug_DrawImage_DebugTextOnly = false;
  public static int Debug_NumberOfDrawImageCallsLastCycle = 0;
  public static int Debug_NumberOfDrawImageCallsToHonorThisCycle = 0;
  public static int Debug_NumberOfDrawImageCallsHonoredThisCycle = 0;
  /// <summary>
  /// Lets images that fail the off-screen test be queued anyway; the rejection is still logged when
  /// Debug_DrawImage is on.
  /// </summary>
  public static bool Debug_DisableCulling = false;
  /// <summary>
  /// DrawIndex of the last renderer queued while Debug_DrawImage was on.
  /// </summary>
  public static int Debug_LastDebugDrawnIndex = -1;

  public UnityRenderer()
  {
    // Windows player, web player and editor get a 0.5 pixel offset; every other platform keeps 0.
    switch ( Configuration.GetApplicationPlatform() )
    {
      case RuntimePlatform.WindowsPlayer:
      case RuntimePlatform.WindowsWebPlayer:
      case RuntimePlatform.WindowsEditor:
        platformPixelOffset = 0.5f;
        break;
    }
  }

  /// <summary>
  /// Refreshes ActualHeight from the game and turns off UseMiddlingLightingModel; render scale,
  /// diffuse offsets and the other settings are left as they are.
  /// </summary>
  public void Reset()
  {
    ActualHeight = Game.Instance.ActualHeight;
    UseMiddlingLightingModel = false;
  }

  /// <summary>
  /// True only when BaseUseDiffuseAlternative is set and the layer sorts before FirstGUILayer, so
  /// that layer and every later one never get the alternative tint; this relies on the order of the
  /// DrawLayer values.
  /// </summary>
  public bool GetEffectiveUseDiffuseAlternative(DrawLayer Layer)
  {
    if ( !BaseUseDiffuseAlternative )
      return false;
    if ( Layer >= DrawLayer.FirstGUILayer )
      return false;
    return true;
  }

  /// <summary>
  /// Each shorter overload forwards to the 24-argument DrawImage with neutral defaults: white tint
  /// where none is given, scale 1, no UV rectangle, centre anchor, zero rotation offset, no skews,
  /// TileType.XY and FadeType.None.
  /// </summary>
  public bool DrawImage(IGameImage Img, int X, int Y, DrawFrom DrawFrom, DrawLayer Layer)
  {
    return DrawImage( Img, X, Y, Color.white, ShaderType.Normal, 0f, 0f, 1f, 1f, false, false, 0f, 0f, 0f, 0f, false, UVUseType.None, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer );
  }

  public bool DrawImage(IGameImage Img, int X, int Y, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, DrawFrom DrawFrom, DrawLayer Layer)
  {
    return DrawImage( Img, X, Y, Color.white, ShaderType, RotationDegrees, ZRotationDegrees, 1f, 1f, false, false, 0f, 0f, 0f, 0f, false, UVUseType.None, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer );
  }

  public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, DrawFrom DrawFrom, DrawLayer Layer)
  {
    return DrawImage( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1f, 1f, false, false, 0f, 0f, 0f, 0f, false, UVUseType.None, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer );
  }

  /// <summary>
  /// From here on the overloads take flip flags and pass UVUseType.Basic, the mode whose setter
  /// receives FlipX, FlipY and the skews.
  /// </summary>
  public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, DrawLayer Layer)
  {
    return DrawImage( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1f, 1f, FlipX, FlipY, 0f, 0f, 0f, 0f, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer );
  }

  public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, IZenmevelSkews BasicSkews, DrawLayer Layer)
  {
    return DrawImage( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1f, 1f, FlipX, FlipY, 0f, 0f, 0f, 0f, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, BasicSkews, TileType.XY, FadeType.None, Layer );
  }

  public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, AnchorLocation Anchor, DrawLayer Layer)
  {
    return DrawImage( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1f, 1f, FlipX, FlipY, 0f, 0f, 0f, 0f, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, Anchor, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer );
  }

  public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, AnchorLocation Anchor, ZenmevelPoint RotationOffset, DrawLayer Layer)
  {
    return DrawImage( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1f, 1f, FlipX, FlipY, 0f, 0f, 0f, 0f, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, Anchor, RotationOffset, null, TileType.XY, FadeType.None, Layer );
  }

  public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, AnchorLocation Anchor, ZenmevelPoint RotationOffset, IZenmevelSkews BasicSkews, DrawLayer Layer)
  {
    return DrawImage( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1f, 1f, FlipX, FlipY, 0f, 0f, 0f, 0f, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, Anchor, RotationOffset, BasicSkews, TileType.XY, FadeType.None, Layer );
  }

  public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, DrawLayer Layer)
  {
    return DrawImage( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1f, 1f, FlipX, FlipY, UVX, UVY, DrawWidth, DrawHeight, SkipEffectivePositioning, UVUseType, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer );
  }

  public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, AnchorLocation Anchor, DrawLayer Layer)
  {
    return DrawImage( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1f, 1f, FlipX, FlipY, UVX, UVY, DrawWidth, DrawHeight, SkipEffectivePositioning, UVUseType, DrawFrom, Anchor, ZenmevelPoint.ZeroZeroPoint, null, TileType.XY, FadeType.None, Layer );
  }

  public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, AnchorLocation Anchor, ZenmevelPoint RotationOffset, IZenmevelSkews BasicSkews, DrawLayer Layer)
  {
    return DrawImage( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1f, 1f, FlipX, FlipY, UVX, UVY, DrawWidth, DrawHeight, SkipEffectivePositioning, UVUseType, DrawFrom, Anchor, RotationOffset, BasicSkews, TileType.XY, FadeType.None, Layer );
  }

  /// <summary>
  /// Passes XScale and YScale of 1; only the 24-argument form takes other scale factors.
  /// </summary>
  public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, AnchorLocation Anchor, ZenmevelPoint RotationOffset, IZenmevelSkews BasicSkews, TileType TileType, FadeType FadeType, DrawLayer Layer)
  {
    return DrawImage( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, 1f, 1f, FlipX, FlipY, UVX, UVY, DrawWidth, DrawHeight, SkipEffectivePositioning, UVUseType, DrawFrom, Anchor, RotationOffset, BasicSkews, TileType, FadeType, Layer );
  }

  /// <summary>
  /// Returns false when nothing is queued for a reason it can see: a null or loading image, drawing
  /// switched off, no sprite, alpha at or below 0.01, a scaled height under 2 pixels, or an
  /// off-screen box. Returns true when a renderer was filled or the shader type is DontDrawAtAll.
  /// </summary>
  public bool DrawImage(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, float XScale, float YScale, bool FlipX, bool FlipY, float UVX, float UVY, float DrawWidth, float DrawHeight, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, AnchorLocation Anchor, ZenmevelPoint RotationOffset, IZenmevelSkews BasicSkews, TileType TileType, FadeType FadeType, DrawLayer Layer)
  {
    if ( Debug_DrawImage )
      ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:color:1:" + DiffuseColor, Verbosity.Silent );

    if ( Img == null )
    {
      if ( Debug_DrawImage )
        ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:a", Verbosity.Silent );
      return false;
    }
    // An image that CheckIfNeedsToLoad reports as not ready draws nothing on this call and returns
    // false; each later call checks again.
    if ( Img.CheckIfNeedsToLoad() )
    {
      if ( Debug_DrawImage )
        ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:b", Verbosity.Silent );
      return false;
    }
    if ( !ActuallyDrawImages )
    {
      if ( Debug_DrawImage )
        ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:c", Verbosity.Silent );
      return false;
    }

    // The alternative tint is multiplied in before ApplyDiffuseOffsets runs below, so the offsets
    // act on the already tinted colour.
    if ( GetEffectiveUseDiffuseAlternative( Layer ) )
      DiffuseColor *= DiffuseAlternative;
    if ( Debug_DrawImage )
      ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:color:2:" + DiffuseColor, Verbosity.Silent );

    FinalShaderType finalShader = GameImage.GetFinalShaderType( ShaderType );
    SpriteObject sprite = Game.Instance.GetSpriteForImage( Img );
    if ( sprite == null )
    {
      if ( Debug_DrawImage )
        ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:e", Verbosity.Silent );
      return false;
    }

    // Game-unit positions become screen positions by subtracting the viewport origin; the Screen
    // variants are already screen positions. Example: X 500 with ViewportX 200 becomes 300.
    switch ( DrawFrom )
    {
      case DrawFrom.UpperLeftGameUnits:
      case DrawFrom.CenterGameUnits:
      case DrawFrom.BottomCenterGameUnits:
        X -= Game.Instance.ViewportX;
        Y -= Game.Instance.ViewportY;
        break;
    }

    DiffuseColor = ApplyDiffuseOffsets( DiffuseColor, ShaderType );
    if ( Debug_DrawImage )
      ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:color:3:" + DiffuseColor, Verbosity.Silent );
    // Tints whose alpha is at or below 0.01 after the offsets are dropped before any geometry
    // work.
    if ( DiffuseColor.a <= 0.01f )
    {
      if ( Debug_DrawImage )
        ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:1e", Verbosity.Silent );
      return false;
    }

    // Brings the angle into range with a single step, so 370 becomes 10 and -30 becomes 330;
    // angles above 720 or below -360 stay outside 0 to 360.
    if ( RotationDegrees > 360f )
      RotationDegrees -= 360f;
    if ( RotationDegrees < 0f )
      RotationDegrees += 360f;

    float xScale = XScale;
    float yScale = YScale;
    // Render scale replaces XScale and YScale rather than multiplying them, and the position
    // itself is scaled and rounded: with RenderScale 0.5, X 300 becomes 150.
    if ( UseRenderScale )
    {
      xScale = RenderScale;
      yScale = RenderScale;
      if ( UseRenderScaleMultiplier )
      {
        xScale = 1f - ( 1f - xScale ) * RenderScaleMMultiplier;
        yScale = 1f - ( 1f - yScale ) * RenderScaleMMultiplier;
      }
      X = Mathf.RoundToInt( X * xScale );
      Y = Mathf.RoundToInt( Y * yScale );
    }

    // isScaled decides whether the sprite's half sizes below are scaled; XScale and YScale still
    // reach the matrix when it stays false.
    bool isScaled = UseRenderScale;
    if ( NextXScale >= 0f )
    {
      isScaled = true;
      xScale *= NextXScale;
      NextXScale = -1f;
    }
    if ( NextYScale >= 0f )
    {
      isScaled = true;
      yScale *= NextYScale;
      NextYScale = -1f;
    }
    // The matrix scale comes from these factors; the half sizes are scaled separately, because
    // they only drive placement and culling.
    Vector3 scale = new Vector3( xScale, yScale, 1f );

    float halfHeight = sprite.fixedHalfHeight;
    float halfWidth = sprite.fixedHalfWidth;
    if ( isScaled )
    {
      halfWidth *= xScale;
      halfHeight *= yScale;
    }
    // Sprites whose height after scaling is under 2 pixels are not drawn.
    if ( halfHeight < 1f )
    {
      if ( Debug_DrawImage )
        ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:f", Verbosity.Silent );
      return false;
    }

    // For ExtendedTiled the rectangle comes from DrawWidth and DrawHeight instead of the sprite,
    // so placement and culling use that size; DrawWidth 300 gives halfWidth 150 before scaling.
    if ( UVUseType == UVUseType.ExtendedTiled )
    {
      halfHeight = DrawHeight / 2f;
      if ( isScaled )
        halfHeight *= yScale;
      halfWidth = DrawWidth / 2f;
      if ( isScaled )
        halfWidth *= xScale;
    }

    // CalculateSkews runs before SkewBoundingValues adjusts the cull box, and the same skews
    // object is later handed to the renderer.
    if ( BasicSkews != null )
      BasicSkews.CalculateSkews();

    // position is the sprite's lower-left corner in bottom-up screen space. With ActualHeight 768,
    // Y 100 and halfHeight 16: centre drawing gives 768-100-16 = 652, bottom-centre gives 668, and
    // the default upper-left gives 768-100-32 = 636.
    Vector3 position;
    switch ( DrawFrom )
    {
      case DrawFrom.CenterScreen:
      case DrawFrom.CenterGameUnits:
        position = new Vector3( X - halfWidth, ActualHeight - Y - halfHeight, 0f );
        break;
      case DrawFrom.BottomCenterGameUnits:
      case DrawFrom.BottomCenterScreen:
        position = new Vector3( X - halfWidth, ActualHeight - Y, 0f );
        break;
      default:
        position = new Vector3( X, ActualHeight - Y - ( halfHeight + halfHeight ), 0f );
        break;
    }

    // The off-screen test only runs when the angle is within 5 degrees of zero, where the
    // unrotated box still bounds the sprite; more rotated images skip the test.
    if ( RotationDegrees >= 355f || ( RotationDegrees <= 5f && RotationDegrees >= -5f ) )
    {
      float left = position.x;
      float bottom = position.y;
      float right = left + halfWidth + halfWidth;
      float top = bottom + halfHeight + halfHeight;
      if ( BasicSkews != null )
        BasicSkews.SkewBoundingValues( ref left, ref bottom, ref right, ref top );
      // Rejects boxes that lie wholly left of or below the screen, or that start past its right or
      // top edge.
      if ( right < 0f || top < 0f || left > Game.Instance.ActualWidth || bottom > Game.Instance.ActualHeight )
      {
        if ( Debug_DrawImage )
          ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:g:" + left + "," + bottom + "|" + right + "," + top + "|   " + X + "," + Y, Verbosity.Silent );
        if ( !Debug_DisableCulling )
          return false;
      }
    }

    // The pixel offset is added after culling, so it never changes which sprites are culled.
    position.x += platformPixelOffset;
    position.y += platformPixelOffset;

    Quaternion rotation = Quaternion.identity;
    // The angle is negated before RotateAround, and the Z-axis rotation moves position around a
    // pivot chosen by Anchor.
    if ( RotationDegrees > 0f )
    {
      RotationDegrees = -RotationDegrees;
      Vector3 pivot;
      // Down pivots at the bottom centre, Up at the top centre, CenterLeft at the middle of the
      // right edge, CenterRight at the middle of the left edge, and any other anchor at the
      // centre; RotationOffset only shifts the Down and Up pivots.
      switch ( Anchor )
      {
        case AnchorLocation.Down:
          pivot = new Vector3( position.x + halfWidth + RotationOffset.X, position.y + RotationOffset.Y, position.z );
          break;
        case AnchorLocation.Up:
          pivot = new Vector3( position.x + halfWidth + RotationOffset.X, position.y + halfHeight + halfHeight + RotationOffset.Y, position.z );
          break;
        case AnchorLocation.CenterLeft:
          pivot = new Vector3( position.x + halfWidth + halfWidth, position.y + halfHeight, position.z );
          break;
        case AnchorLocation.CenterRight:
          pivot = new Vector3( position.x, position.y + halfHeight, position.z );
          break;
        default:
          pivot = new Vector3( position.x + halfWidth, position.y + halfHeight, position.z );
          break;
      }
      rotation = RotateAround( pivot, ref position, new Vector3( 0f, 0f, 1f ), ref RotationDegrees );
    }

    // The second rotation turns about the X axis with the pivot at the current position, so
    // RotateAround leaves position where it is and only its quaternion is combined into rotation.
    if ( ZRotationDegrees > 0f )
    {
      ZRotationDegrees = -ZRotationDegrees;
      Vector3 pivot = new Vector3( position.x, position.y, position.z );
      if ( rotation != Quaternion.identity )
        rotation *= RotateAround( pivot, ref position, new Vector3( 1f, 0f, 0f ), ref ZRotationDegrees );
      else
        rotation = RotateAround( pivot, ref position, new Vector3( 1f, 0f, 0f ), ref ZRotationDegrees );
    }

    // DontDrawAtAll goes through every check and transform but queues nothing, and still reports
    // success.
    if ( finalShader == FinalShaderType.DontDrawAtAll )
    {
      if ( Debug_DrawImage )
        ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:1g", Verbosity.Silent );
      return true;
    }

    // Matrix4x4.TRS applies scale, then rotation, then translation, so the scale factors act in
    // the sprite's own space.
    Matrix4x4 matrix = Matrix4x4.TRS( position, rotation, scale );
    // The draw is queued on the next free DelayedRenderer for the layer; the UV mode picks which
    // setter fills it, and ExtendedStretched reuses the extended setter with TileType.None.
    DelayedRenderer renderer = DelayedRenderer.GetNextFree( Layer );
    switch ( UVUseType )
    {
      case UVUseType.None:
        renderer.SetUVUseTypeNone( Img.ID, Img, finalShader, matrix, sprite, DiffuseColor, NextHueShift );
        break;
      case UVUseType.Basic:
        renderer.SetUVUseTypeBasic( Img.ID, Img, finalShader, matrix, sprite, DiffuseColor, FlipX, FlipY, BasicSkews, NextHueShift );
        break;
      case UVUseType.ExtendedTiled:
        renderer.SetUVUseTypeExtended( Img.ID, Img, finalShader, matrix, sprite, DiffuseColor, FlipX, FlipY, BasicSkews, DrawWidth, DrawHeight, UVX, UVY, NextHueShift, TileType, FadeType );
        break;
      case UVUseType.ExtendedStretched:
        renderer.SetUVUseTypeExtended( Img.ID, Img, finalShader, matrix, sprite, DiffuseColor, FlipX, FlipY, BasicSkews, DrawWidth, DrawHeight, UVX, UVY, NextHueShift, TileType.None, FadeType );
        break;
    }

    if ( Debug_DrawImage )
    {
      ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:h:" + renderer.DrawIndex + ":" + renderer.ShouldBeDrawn + ":" + DiffuseColor, Verbosity.Silent );
      Debug_LastDebugDrawnIndex = renderer.DrawIndex;
      ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:h2:" + position + ":" + rotation + ":" + scale, Verbosity.Silent );
    }
    // Writes the final transform to the game's debug text on every successful queue, whether or
    // not Debug_DrawImage is on.
    if ( Debug_DrawImage_DebugTextOnly )
      Game.Instance.DebugText = position + ":" + rotation + ":" + scale;
    return true;
  }

  /// <summary>
  /// Returns the tint unchanged for the five listed shader types and whenever UseDiffuseOffset is
  /// off; in every other case it subtracts DiffuseOffsets through ColorMath.SubtractColors with
  /// factor 1 - DiffuseOffsetResistance.
  /// </summary>
  public Color ApplyDiffuseOffsets(Color Diffuse, ShaderType Shader)
  {
    switch ( Shader )
    {
      case ShaderType.InverseAdditive:
      case ShaderType.InverseAdditiveWithAlpha:
      case ShaderType.AdditiveAffectsLighting:
      case ShaderType.NormalAffectsLighting:
      case ShaderType.NormalImmuneToDiffuseOffsets:
        return Diffuse;
      default:
        if ( UseDiffuseOffset )
          return ColorMath.SubtractColors( Diffuse, DiffuseOffsets, 1f - DiffuseOffsetResistance );
        return Diffuse;
    }
  }

  /// <summary>
  /// Rotates position about point by angle degrees around axis, writes the moved position back and
  /// returns the rotation for the matrix. Example: point (0,0,0), position (10,0,0), the Z axis and
  /// angle 90 move position to (0,10,0). angle is passed by reference but left unchanged.
  /// </summary>
  public Quaternion RotateAround(Vector3 point, ref Vector3 position, Vector3 axis, ref float angle)
  {
    Quaternion rotation = Quaternion.AngleAxis( angle, axis );
    Vector3 offset = position - point;
    offset = rotation * offset;
    position = point + offset;
    return rotation;
  }

  /// <summary>
  /// The shorter overloads pass UVUseType.None or Basic, a zero rotation offset and no skews.
  /// </summary>
  public bool DrawImageScaled(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, float Scale, DrawFrom DrawFrom, DrawLayer Layer)
  {
    return DrawImageScaled( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, Scale, false, false, false, UVUseType.None, DrawFrom, AnchorLocation.Center, ZenmevelPoint.ZeroZeroPoint, null, Layer );
  }

  public bool DrawImageScaled(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, float Scale, bool FlipX, bool FlipY, bool SkipEffectivePositioning, DrawFrom DrawFrom, AnchorLocation RotationAnchor, DrawLayer Layer)
  {
    return DrawImageScaled( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, Scale, FlipX, FlipY, SkipEffectivePositioning, UVUseType.Basic, DrawFrom, RotationAnchor, ZenmevelPoint.ZeroZeroPoint, null, Layer );
  }

  /// <summary>
  /// Scale 1 goes straight to DrawImage and Scale at or below 0 returns false. Any other scale
  /// repeats DrawImage's checks without debug logging. It multiplies the sprite's half sizes by
  /// Scale, and also by RenderScale when UseRenderScale is set, and culls at every angle rather
  /// than only near zero. It does not read NextXScale, NextYScale or UseRenderScaleMultiplier.
  /// </summary>
  public bool DrawImageScaled(IGameImage Img, int X, int Y, Color DiffuseColor, ShaderType ShaderType, float RotationDegrees, float ZRotationDegrees, float Scale, bool FlipX, bool FlipY, bool SkipEffectivePositioning, UVUseType UVUseType, DrawFrom DrawFrom, AnchorLocation RotationAnchor, ZenmevelPoint RotationOffset, IZenmevelSkews BasicSkews, DrawLayer Layer)
  {
    if ( Scale == 1f )
      return DrawImage( Img, X, Y, DiffuseColor, ShaderType, RotationDegrees, ZRotationDegrees, FlipX, FlipY, 0f, 0f, 0f, 0f, SkipEffectivePositioning, UVUseType, DrawFrom, RotationAnchor, RotationOffset, BasicSkews, Layer );
    if ( Scale <= 0f )
      return false;
    if ( Img == null )
      return false;
    if ( Img.CheckIfNeedsToLoad() )
      return false;
    if ( !ActuallyDrawImages )
      return false;

    if ( GetEffectiveUseDiffuseAlternative( Layer ) )
      DiffuseColor *= DiffuseAlternative;

    FinalShaderType finalShader = GameImage.GetFinalShaderType( ShaderType );
    SpriteObject sprite = Game.Instance.GetSpriteForImage( Img );
    if ( sprite == null )
      return false;

    switch ( DrawFrom )
    {
      case DrawFrom.UpperLeftGameUnits:
      case DrawFrom.CenterGameUnits:
      case DrawFrom.BottomCenterGameUnits:
        X -= Game.Instance.ViewportX;
        Y -= Game.Instance.ViewportY;
        break;
    }

    DiffuseColor = ApplyDiffuseOffsets( DiffuseColor, ShaderType );
    if ( DiffuseColor.a <= 0.01f )
      return false;

    if ( RotationDegrees > 360f )
      RotationDegrees -= 360f;
    if ( RotationDegrees < 0f )
      RotationDegrees += 360f;

    float halfWidth = sprite.fixedHalfWidth * Scale;
    float halfHeight = sprite.fixedHalfHeight * Scale;
    Vector3 scale;
    // Example: half width 32, Scale 2 and RenderScale 0.5 give halfWidth 32 and a matrix scale of
    // 1; without render scale, halfWidth is 64 and the matrix scale 2.
    if ( UseRenderScale )
    {
      halfWidth *= RenderScale;
      halfHeight *= RenderScale;
      X = Mathf.RoundToInt( X * RenderScale );
      Y = Mathf.RoundToInt( Y * RenderScale );
      scale = new Vector3( RenderScale * Scale, RenderScale * Scale, 1f );
    }
    else
      scale = new Vector3( Scale, Scale, 1f );

    if ( BasicSkews != null )
      BasicSkews.CalculateSkews();

    Vector3 position;
    switch ( DrawFrom )
    {
      case DrawFrom.CenterScreen:
      case DrawFrom.CenterGameUnits:
        position = new Vector3( X - halfWidth, ActualHeight - Y - halfHeight, 0f );
        break;
      case DrawFrom.BottomCenterGameUnits:
      case DrawFrom.BottomCenterScreen:
        position = new Vector3( X - halfWidth, ActualHeight - Y, 0f );
        break;
      default:
        position = new Vector3( X, ActualHeight - Y - ( halfHeight + halfHeight ), 0f );
        break;
    }

    float left = position.x;
    float bottom = position.y;
    float right = left + halfWidth + halfWidth;
    float top = bottom + halfHeight + halfHeight;
    if ( BasicSkews != null )
      BasicSkews.SkewBoundingValues( ref left, ref bottom, ref right, ref top );
    if ( right < 0f || top < 0f || left > Game.Instance.ActualWidth || bottom > Game.Instance.ActualHeight )
    {
      if ( Debug_DrawImage )
        ZenmevelDebugging.ZenmevelDebugLog( "DrawImage:g:" + left + "," + bottom + "|" + right + "," + top + "|   " + X + "," + Y, Verbosity.Silent );
      if ( !Debug_DisableCulling )
        return false;
    }

    position.x += platformPixelOffset;
    position.y += platformPixelOffset;

    Quaternion rotation = Quaternion.identity;
    if ( RotationDegrees > 0f )
    {
      RotationDegrees = -RotationDegrees;
      Vector3 pivot;
      switch ( RotationAnchor )
      {
        case AnchorLocation.Down:
          pivot = new Vector3( position.x + halfWidth + RotationOffset.X, position.y + RotationOffset.Y, position.z );
          break;
        case AnchorLocation.Up:
          pivot = new Vector3( position.x + halfWidth + RotationOffset.X, position.y + halfHeight + halfHeight + RotationOffset.Y, position.z );
          break;
        case AnchorLocation.CenterLeft:
          pivot = new Vector3( position.x + halfWidth + halfWidth, position.y + halfHeight, position.z );
          break;
        case AnchorLocation.CenterRight:
          pivot = new Vector3( position.x, position.y + halfHeight, position.z );
          break;
        default:
          pivot = new Vector3( position.x + halfWidth, position.y + halfHeight, position.z );
          break;
      }
      rotation = RotateAround( pivot, ref position, new Vector3( 0f, 0f, 1f ), ref RotationDegrees );
    }

    if ( ZRotationDegrees > 0f )
    {
      ZRotationDegrees = -ZRotationDegrees;
      Vector3 pivot = new Vector3( position.x, position.y, position.z );
      if ( rotation != Quaternion.identity )
        rotation *= RotateAround( pivot, ref position, new Vector3( 1f, 0f, 0f ), ref ZRotationDegrees );
      else
        rotation = RotateAround( pivot, ref position, new Vector3( 1f, 0f, 0f ), ref ZRotationDegrees );
    }

    // As in DrawImage, DontDrawAtAll queues nothing but still returns true.
    if ( finalShader == FinalShaderType.DontDrawAtAll )
      return true;

    Matrix4x4 matrix = Matrix4x4.TRS( position, rotation, scale );
    DelayedRenderer renderer = DelayedRenderer.GetNextFree( Layer );
    switch ( UVUseType )
    {
      case UVUseType.None:
        renderer.SetUVUseTypeNone( Img.ID, Img, finalShader, matrix, sprite, DiffuseColor, NextHueShift );
        break;
      case UVUseType.Basic:
        renderer.SetUVUseTypeBasic( Img.ID, Img, finalShader, matrix, sprite, DiffuseColor, FlipX, FlipY, BasicSkews, NextHueShift );
        break;
    }
    return true;
  }

  /// <summary>
  /// Maps a font type to one of the GUI styles held by MainCameraLogic.Instance; any type not
  /// listed gives null.
  /// </summary>
  public static GUIStyle GetGUIStyle(FontType Type)
  {
    GUIStyle style = null;
    switch ( Type )
    {
      case FontType.LightNormal:
        style = MainCameraLogic.Instance.StyleLightNormal;
        break;
      case FontType.LightNormalNowrap:
        style = MainCameraLogic.Instance.StyleLightNormalNowrap;
        break;
      case FontType.LightSmall:
        style = MainCameraLogic.Instance.StyleLightSmall;
        break;
      case FontType.BlackSemiSmall:
        style = MainCameraLogic.Instance.StyleBlackSemiSmall;
        break;
      case FontType.BlackSemiTiny:
        style = MainCameraLogic.Instance.StyleBlackSemiTiny;
        break;
      case FontType.ChatText:
        style = MainCameraLogic.Instance.StyleChatText;
        break;
      case FontType.BlackSmall:
        style = MainCameraLogic.Instance.StyleBlackSmall;
        break;
      case FontType.BlackTiny:
        style = MainCameraLogic.Instance.StyleBlackTiny;
        break;
    }
    return style;
  }

  /// <summary>
  /// The font is scaled by CharacterSize / PixelSize, so 24 on a 16-pixel font gives 1.5. Both
  /// sizes are rounded up to whole pixels; null text counts as empty and an unknown font gives a
  /// zero size.
  /// </summary>
  public ZenmevelSize MeasureSpriteText(string Text, BitmapFontType Type, float CharacterSize)
  {
    if ( Text == null )
      Text = "";
    SpriteFont font = SpriteFont.GetFont( Type );
    if ( font == null )
      return ZenmevelSize.ZeroZeroInstance;
    float fontScale = CharacterSize / font.PixelSize;
    float height;
    float width = font.GetWidthAndHeight( Text, fontScale, out height, true );
    return ZenmevelSize.Create( Mathf.CeilToInt( width ), Mathf.CeilToInt( height ) );
  }

  /// <summary>
  /// Text goes to GetWidthAndHeightAndWordwrap by reference, so after the call the caller's
  /// variable holds whatever string that call leaves, and DrawSpriteTextAutosized then draws that
  /// string.
  /// </summary>
  public ZenmevelSize MeasureAndWordWrapSpriteText(ref string Text, float MaxWidth, BitmapFontType Type, float CharacterSize)
  {
    if ( Text == null )
      Text = "";
    SpriteFont font = SpriteFont.GetFont( Type );
    if ( font == null )
      return ZenmevelSize.ZeroZeroInstance;
    float fontScale = CharacterSize / font.PixelSize;
    float height;
    float width = font.GetWidthAndHeightAndWordwrap( ref Text, fontScale, out height, true, MaxWidth );
    return ZenmevelSize.Create( Mathf.CeilToInt( width ), Mathf.CeilToInt( height ) );
  }

  /// <summary>
  /// Forwards with KeepOnscreen set to false.
  /// </summary>
  public void DrawSpriteTextAutosized(string Text, int X, int Y, int MaxWidth, int PaddingX, int PaddingY, AnchorLocation Anchor, Color DiffuseColor, BitmapFontType Type, float CharacterSize, DrawIn DrawIn, NonWindowFadeDisplayType FadeType, Sprite9PartMeshDefinition Def, DrawLayer Layer)
  {
    DrawSpriteTextAutosized( Text, X, Y, MaxWidth, PaddingX, PaddingY, Anchor, DiffuseColor, Type, CharacterSize, DrawIn, FadeType, false, Def, Layer );
  }

  /// <summary>
  /// The text is wrapped and measured first, because anchoring, clamping and the panel size all
  /// depend on the measured size.
  /// </summary>
  public void DrawSpriteTextAutosized(string Text, int X, int Y, int MaxWidth, int PaddingX, int PaddingY, AnchorLocation Anchor, Color DiffuseColor, BitmapFontType Type, float CharacterSize, DrawIn DrawIn, NonWindowFadeDisplayType FadeType, bool KeepOnscreen, Sprite9PartMeshDefinition Def, DrawLayer Layer)
  {
    if ( DrawIn == DrawIn.GameUnits )
    {
      // Game-unit points are converted once with PointToCursor, so everything below works in
      // screen pixels, which is why the panel is later drawn with DrawIn.ScreenUnits.
      ZenmevelPoint screenPoint = Game.Instance.PointToCursor( X, Y );
      X = screenPoint.X;
      Y = screenPoint.Y;
    }

    ZenmevelSize size = MeasureAndWordWrapSpriteText( ref Text, MaxWidth, Type, CharacterSize );

    // Up anchors move the text up by its full height and the centred anchors by half, using
    // integer division: a height of 31 moves Center up by 15.
    switch ( Anchor )
    {
      case AnchorLocation.Up:
      case AnchorLocation.UpLeft:
      case AnchorLocation.UpRight:
        Y -= size.Height;
        break;
      case AnchorLocation.Center:
      case AnchorLocation.Left:
      case AnchorLocation.Right:
      case AnchorLocation.CenterLeft:
      case AnchorLocation.CenterRight:
        Y -= size.Height / 2;
        break;
    }

    // For width 200, CenterLeft moves 50 left, Center, Up and Down move 100, CenterRight moves 150
    // and the right anchors move 200; anchors not listed keep X.
    switch ( Anchor )
    {
      case AnchorLocation.CenterLeft:
        X -= size.Width / 4;
        break;
      case AnchorLocation.Center:
      case AnchorLocation.Up:
      case AnchorLocation.Down:
        X -= size.Width / 2;
        break;
      case AnchorLocation.CenterRight:
        X -= size.Width / 2 + size.Width / 4;
        break;
      case AnchorLocation.Right:
      case AnchorLocation.UpRight:
      case AnchorLocation.DownRight:
        X -= size.Width;
        break;
    }

    // The right and bottom clamps run before the left and top ones, so text wider or taller than
    // the screen ends up pinned at 0.
    if ( KeepOnscreen )
    {
      if ( X + size.Width > Game.Instance.ActualWidth )
        X = Game.Instance.ActualWidth - size.Width;
      if ( X < 0 )
        X = 0;
      if ( Y + size.Height > Game.Instance.ActualHeight )
        Y = Game.Instance.ActualHeight - size.Height;
      if ( Y < 0 )
        Y = 0;
    }

    // Text lying wholly off screen is dropped, and so is its panel.
    if ( X > Game.Instance.ActualWidth || Y > Game.Instance.ActualHeight || X < -size.Width || Y < -size.Height )
      return;

    if ( TextAlpha < 1f )
      DiffuseColor.a *= TextAlpha;

    // Render scale only changes the size of text given in game units; screen-unit text keeps its
    // size.
    if ( UseRenderScale && DrawIn == DrawIn.GameUnits )
    {
      float textScale = RenderScale;
      if ( UseRenderScaleMultiplier )
        textScale = 1f - ( 1f - textScale ) * RenderScaleMMultiplier;
      CharacterSize *= textScale;
    }

    // The fade is applied after TextAlpha. The panel gets the same fade applied to white, so
    // DiffuseColor and TextAlpha do not affect it.
    DiffuseColor = NonWindowFadeDisplayTypeData.Fade( FadeType, DiffuseColor );
    float drawX = X + platformPixelOffset;
    float drawY = Y + platformPixelOffset;
    DelayedSpriteText text = DelayedSpriteText.GetNextFree( Layer );
    // Wrapping has already been done above; this call passes a 100000 by 100000 box and left
    // alignment.
    text.SetTextToDisplay( Text, drawX, drawY, 100000, 100000, CharacterSize, DiffuseColor, Type, Align.Left );

    // The panel grows by the padding on every side: X 100, PaddingX 8 and width 200 give a panel
    // starting at 92 that is 216 wide, and Draw9PartSprite then widens it further by the
    // definition's borders.
    if ( Def != null )
    {
      X -= PaddingX;
      Y -= PaddingY;
      size.Width += PaddingX + PaddingX;
      size.Height += PaddingY + PaddingY;
      Draw9PartSprite( Def, X, Y, size.Width, size.Height, true, DrawIn.ScreenUnits, NonWindowFadeDisplayTypeData.Fade( FadeType, ColorMath.White ), Layer );
    }
  }

  /// <summary>
  /// These text overloads default to a 10000 by 10000 box and left alignment.
  /// </summary>
  public void DrawSpriteText(string Text, int X, int Y, float CharacterSize, Color DiffuseColor, BitmapFontType Type, DrawIn DrawIn, DrawLayer Layer)
  {
    DrawSpriteText( Text, X, Y, 10000, 10000, CharacterSize, DiffuseColor, Type, Align.Left, DrawIn, Layer );
  }

  public void DrawSpriteText(string Text, int X, int Y, int Width, int Height, float CharacterSize, Color DiffuseColor, BitmapFontType Type, DrawIn DrawIn, DrawLayer Layer)
  {
    DrawSpriteText( Text, X, Y, Width, Height, CharacterSize, DiffuseColor, Type, Align.Left, DrawIn, Layer );
  }

  public void DrawSpriteText(string Text, int X, int Y, float CharacterSize, Color DiffuseColor, BitmapFontType Type, Align Alignment, DrawIn DrawIn, DrawLayer Layer)
  {
    DrawSpriteText( Text, X, Y, 10000, 10000, CharacterSize, DiffuseColor, Type, Alignment, DrawIn, Layer );
  }

  /// <summary>
  /// The cull uses Width and Height as the text's extent, so with the 10000 defaults the left and
  /// top sides only reject text lying more than 10000 pixels off screen.
  /// </summary>
  public void DrawSpriteText(string Text, int X, int Y, int Width, int Height, float CharacterSize, Color DiffuseColor, BitmapFontType Type, Align Alignment, DrawIn DrawIn, DrawLayer Layer)
  {
    if ( DrawIn == DrawIn.GameUnits )
    {
      ZenmevelPoint screenPoint = Game.Instance.PointToCursor( X, Y );
      X = screenPoint.X;
      Y = screenPoint.Y;
    }

    if ( X > Game.Instance.ActualWidth || Y > Game.Instance.ActualHeight || X < -Width || Y < -Height )
      return;

    if ( TextAlpha < 1f )
      DiffuseColor.a *= TextAlpha;

    if ( UseRenderScale && DrawIn == DrawIn.GameUnits )
    {
      float textScale = RenderScale;
      if ( UseRenderScaleMultiplier )
        textScale = 1f - ( 1f - textScale ) * RenderScaleMMultiplier;
      CharacterSize *= textScale;
    }

    float drawX = X + platformPixelOffset;
    float drawY = Y + platformPixelOffset;
    DelayedSpriteText text = DelayedSpriteText.GetNextFree( Layer );
    text.SetTextToDisplay( Text, drawX, drawY, Width, Height, CharacterSize, DiffuseColor, Type, Alignment );
  }

  /// <summary>
  /// A missing texture requests loading unless loading has already failed, and nothing is drawn on
  /// that call; textures with zero width or height are skipped.
  /// </summary>
  public void Draw9PartSprite(Sprite9PartMeshDefinition Def, int X, int Y, int Width, int Height, bool AutoOffsetForBorders, DrawIn DrawIn, Color DiffuseColor, DrawLayer Layer)
  {
    if ( Def == null || Def.Image == null )
      return;

    if ( Def.Image.Texture == null )
    {
      if ( !Def.Image.FailedToLoad )
        Def.Image.QueueForLoading();
      return;
    }

    if ( !ActuallyDrawImages )
      return;
    if ( Def.Image.Texture.width <= 0 || Def.Image.Texture.height <= 0 )
      return;

    // The given rectangle is the inner area and is grown outward by the borders: X 100, BorderLeft
    // 6, BorderRight 6 and width 200 become X 94 and width 212.
    if ( AutoOffsetForBorders )
    {
      X -= Def.BorderLeft;
      Y -= Def.BorderTop;
      Width += Def.BorderLeft + Def.BorderRight;
      Height += Def.BorderTop + Def.BorderBottom;
    }

    if ( DrawIn == DrawIn.GameUnits )
    {
      ZenmevelPoint screenPoint = Game.Instance.PointToCursor( X, Y );
      X = screenPoint.X;
      Y = screenPoint.Y;
    }

    // Converts the top edge to the bottom edge in bottom-up coordinates using the game's current
    // height: height 768, Y 100 and Height 50 give 618.
    Y = Game.Instance.ActualHeight - ( Y + Height );
    float drawX = X + platformPixelOffset;
    float drawY = Y + platformPixelOffset;
    Delayed9PartSprite panel = Delayed9PartSprite.GetNextFree( Layer );
    panel.Set9PartMeshToDisplay( Def, drawX, drawY, Width, Height, DiffuseColor );
  }

  /// <summary>
  /// Defaults to the Normal shader, the imgLine texture, no UV mode and point flipping allowed.
  /// </summary>
  public bool DrawLineAngled(float P1X, float P1Y, float P2X, float P2Y, float FullThickness, Color DiffuseColor, AnchorLocation Anchor, DrawIn DrawIn, DrawLayer Layer)
  {
    return DrawLineAngled( P1X, P1Y, P2X, P2Y, FullThickness, DiffuseColor, ShaderType.Normal, null, 0f, 0f, UVUseType.None, DrawIn, false, false, Anchor, Layer );
  }

  public bool DrawLineAngled(float P1X, float P1Y, float P2X, float P2Y, float FullThickness, Color DiffuseColor, ShaderType ShaderType, GameImage OverridingImage, AnchorLocation Anchor, DrawIn DrawIn, DrawLayer Layer)
  {
    return DrawLineAngled( P1X, P1Y, P2X, P2Y, FullThickness, DiffuseColor, ShaderType, OverridingImage, 0f, 0f, UVUseType.None, DrawIn, false, false, Anchor, Layer );
  }

  /// <summary>
  /// Draws a FullThickness line between two points as one rotated quad. Returns false when the
  /// image is missing or loading, drawing is off, there is no sprite, the thickness after scaling
  /// is under 0.2 or the line is shorter than 5.
  /// </summary>
  public bool DrawLineAngled(float P1X, float P1Y, float P2X, float P2Y, float FullThickness, Color DiffuseColor, ShaderType ShaderType, GameImage OverridingImage, float UVX, float UVY, UVUseType UVUseType, DrawIn DrawIn, bool DisallowPointFlipping, bool FlipWhenGoingSouth, AnchorLocation Anchor, DrawLayer Layer)
  {
    GameImage image;
    if ( OverridingImage != null )
      image = OverridingImage;
    else
    {
      // Without an override the thickness is multiplied by 8, as the Normal line type does in the
      // horizontal and vertical methods.
      image = imgLine;
      FullThickness *= 8f;
    }

    if ( image == null )
      return false;
    if ( image.Texture == null )
    {
      // A texture that is not present yet is queued for loading unless it is already loading, and
      // the line is skipped on this call.
      if ( !image.IsCurrentlyLoading )
        image.QueueForLoading();
      return false;
    }
    if ( !ActuallyDrawImages )
      return false;

    FinalShaderType finalShader = GameImage.GetFinalShaderType( ShaderType );
    SpriteObject sprite = Game.Instance.GetSpriteForImage( image );
    if ( sprite == null )
      return false;

    if ( DrawIn == DrawIn.GameUnits )
    {
      P1X -= Game.Instance.ViewportX;
      P1Y -= Game.Instance.ViewportY;
      P2X -= Game.Instance.ViewportX;
      P2Y -= Game.Instance.ViewportY;
    }

    if ( UseRenderScale )
    {
      FullThickness *= RenderScale;
      P1X *= RenderScale;
      P1Y *= RenderScale;
      P2X *= RenderScale;
      P2Y *= RenderScale;
    }
    else if ( DrawIn == DrawIn.GameUnits )
    {
      P1X *= RenderScale;
      P1Y *= RenderScale;
      P2X *= RenderScale;
      P2Y *= RenderScale;
    }

    if ( FullThickness < 0.2 )
      return false;

    DiffuseColor = ApplyDiffuseOffsets( DiffuseColor, ShaderType );

    float swapX, swapY;
    // Unless DisallowPointFlipping is set, the points are swapped whenever P1 has the smaller X or
    // the smaller Y: (0,0) to (10,5) becomes (10,5) to (0,0).
    if ( !DisallowPointFlipping && ( P1X < P2X || P1Y < P2Y ) )
    {
      swapX = P2X;
      swapY = P2Y;
      P2X = P1X;
      P2Y = P1Y;
      P1X = swapX;
      P1Y = swapY;
    }

    bool flippedSouth = false;
    // FlipWhenGoingSouth swaps the points again when P1 has the smaller Y and records this in
    // flippedSouth, which the extended UV setters receive as the horizontal flip.
    if ( FlipWhenGoingSouth && P1Y < P2Y )
    {
      swapX = P2X;
      swapY = P2Y;
      P2X = P1X;
      P2Y = P1Y;
      P1X = swapX;
      P1Y = swapY;
      flippedSouth = true;
    }

    float length = (float)Mat.DistanceBetweenPointsD( P1X, P1Y, P2X, P2Y );
    if ( length < 5f )
      return false;

    // Both endpoints move sideways by half the thickness along the normal (-deltaY, deltaX) /
    // length; lines with no X or Y change take the offset on X or Y directly. From (10,0) to (0,0)
    // with thickness 4, deltaY is 0, so both points get Y 2.
    float halfThickness = FullThickness / 2f;
    float deltaX = P2X - P1X;
    float deltaY = P2Y - P1Y;
    float offsetX, offsetY;
    if ( deltaX == 0f )
    {
      offsetX = halfThickness;
      offsetY = 0f;
    }
    else if ( deltaY == 0f )
    {
      offsetX = 0f;
      offsetY = halfThickness;
    }
    else
    {
      float normalX = -( deltaY / length );
      float normalY = deltaX / length;
      offsetX = halfThickness * normalX;
      offsetY = halfThickness * normalY;
    }
    P1X += offsetX;
    P1Y += offsetY;
    P2X += offsetX;
    P2Y += offsetY;

    // The angle is measured after the offset and negated before rotating, as in DrawImage;
    // position starts at the offset P1 with Y flipped by ActualHeight.
    float angle = (float)Mat.AngleBetweenPointsDegreesDouble( P1X, P1Y, P2X, P2Y );
    Vector3 position = new Vector3( P1X, ActualHeight - P1Y, 0f );
    // Both halves come from the thickness, so the pivots below sit on a square the size of the
    // thickness rather than on the line's length, and rotationOffset stays zero.
    float halfHeight = FullThickness / 2f;
    float halfWidth = FullThickness / 2f;
    position.x += platformPixelOffset;
    position.y += platformPixelOffset;
    ZenmevelPoint rotationOffset = ZenmevelPoint.ZeroZeroPoint;
    Quaternion rotation;
    angle = -angle;

    Vector3 pivot;
    switch ( Anchor )
    {
      case AnchorLocation.Down:
        pivot = new Vector3( position.x + halfWidth + rotationOffset.X, position.y + rotationOffset.Y, position.z );
        break;
      case AnchorLocation.DownLeft:
        pivot = new Vector3( position.x + halfWidth + halfWidth, position.y + rotationOffset.Y, position.z );
        break;
      case AnchorLocation.Up:
        pivot = new Vector3( position.x + halfWidth + rotationOffset.X, position.y + halfHeight + halfHeight + rotationOffset.Y, position.z );
        break;
      case AnchorLocation.CenterLeft:
        pivot = new Vector3( position.x + halfWidth + halfWidth, position.y + halfHeight, position.z );
        break;
      case AnchorLocation.CenterRight:
        pivot = new Vector3( position.x, position.y + halfHeight, position.z );
        break;
      // Length pivots on the offset start point itself.
      case AnchorLocation.Length:
        pivot = new Vector3( position.x, position.y, position.z );
        break;
      default:
        pivot = new Vector3( position.x + halfWidth, position.y + halfHeight, position.z );
        break;
    }
    rotation = RotateAround( pivot, ref position, new Vector3( 0f, 0f, 1f ), ref angle );

    // Here the alternative tint is multiplied in after the diffuse offsets have been subtracted.
    if ( GetEffectiveUseDiffuseAlternative( Layer ) )
      DiffuseColor *= DiffuseAlternative;

    DelayedRenderer renderer = DelayedRenderer.GetNextFree( Layer );
    float widthScale, heightScale;
    Matrix4x4 matrix;
    // None scales the quad to length by thickness through the matrix. ExtendedTiled keeps an X
    // scale of 1 and passes the length as the draw width. ExtendedStretched scales like None but
    // passes the image's own width. A length of 200 on a 16-wide image gives widthScale 12.5.
    switch ( UVUseType )
    {
      case UVUseType.None:
        widthScale = length / image.ImageWidth;
        heightScale = FullThickness / image.ImageHeight;
        matrix = Matrix4x4.TRS( position, rotation, new Vector3( widthScale, heightScale, 1f ) );
        renderer.SetUVUseTypeNone( image.ID, image, finalShader, matrix, sprite, DiffuseColor, NextHueShift );
        break;
      case UVUseType.ExtendedTiled:
        heightScale = FullThickness / image.ImageHeight;
        matrix = Matrix4x4.TRS( position, rotation, new Vector3( 1f, heightScale, 1f ) );
        renderer.SetUVUseTypeExtended( image.ID, image, finalShader, matrix, sprite, DiffuseColor, flippedSouth, false, null, length, image.ImageHeight, UVX, UVY, NextHueShift, TileType.XY, FadeType.None );
        break;
      case UVUseType.ExtendedStretched:
        widthScale = length / image.ImageWidth;
        heightScale = FullThickness / image.ImageHeight;
        matrix = Matrix4x4.TRS( position, rotation, new Vector3( widthScale, heightScale, 1f ) );
        renderer.SetUVUseTypeExtended( image.ID, image, finalShader, matrix, sprite, DiffuseColor, flippedSouth, false, null, image.ImageWidth, image.ImageHeight, UVX, UVY, NextHueShift, TileType.XY, FadeType.None );
        break;
    }
    return true;
  }

  public bool DrawLineHorizontal(int X1, int X2, int Y, ZenmevelLineType LineType, float HalfThickness, Color DiffuseColor, DrawIn DrawIn, DrawLayer Layer)
  {
    return DrawLineHorizontal( X1, X2, Y, LineType, HalfThickness, DiffuseColor, ShaderType.Normal, DrawIn, false, Layer );
  }

  /// <summary>
  /// Normal uses imgLine with the thickness multiplied by 8, Basic uses imgBasicLine, and any other
  /// line type draws nothing and returns false.
  /// </summary>
  public bool DrawLineHorizontal(int X1, int X2, int Y, ZenmevelLineType LineType, float HalfThickness, Color DiffuseColor, ShaderType ShaderType, DrawIn DrawIn, bool IsImmuneToUseDiffuseAlternative, DrawLayer Layer)
  {
    GameImage image;
    switch ( LineType )
    {
      case ZenmevelLineType.Normal:
        image = imgLine;
        HalfThickness *= 8f;
        break;
      case ZenmevelLineType.Basic:
        image = imgBasicLine;
        break;
      default:
        image = null;
        break;
    }

    if ( image == null )
      return false;
    if ( image.Texture == null )
    {
      if ( !image.IsCurrentlyLoading )
        image.QueueForLoading();
      return false;
    }
    if ( !ActuallyDrawImages )
      return false;

    // Game-unit coordinates are shifted by the viewport origin before any scaling.
    if ( DrawIn == DrawIn.GameUnits )
    {
      X1 -= Game.Instance.ViewportX;
      X2 -= Game.Instance.ViewportX;
      Y -= Game.Instance.ViewportY;
    }

    if ( UseRenderScale )
    {
      HalfThickness *= RenderScale;
      X1 = Mathf.RoundToInt( X1 * RenderScale );
      X2 = Mathf.RoundToInt( X2 * RenderScale );
      Y = Mathf.RoundToInt( Y * RenderScale );
    }
    else if ( DrawIn == DrawIn.GameUnits )
    {
      X1 = Mathf.RoundToInt( X1 * RenderScale );
      X2 = Mathf.RoundToInt( X2 * RenderScale );
      Y = Mathf.RoundToInt( Y * RenderScale );
    }

    // Culls in top-down coordinates against the viewport size rather than ActualWidth and
    // ActualHeight, treating X2 as the right end and X1 as the left.
    if ( X2 < 0 || Y + HalfThickness < 0f || X1 > Game.Instance.ViewportWidth || Y - HalfThickness > Game.Instance.ViewportHeight )
      return false;

    FinalShaderType finalShader = GameImage.GetFinalShaderType( ShaderType );
    SpriteObject sprite = Game.Instance.GetSpriteForImage( image );
    if ( sprite == null )
      return false;

    DiffuseColor = ApplyDiffuseOffsets( DiffuseColor, ShaderType );
    // IsImmuneToUseDiffuseAlternative keeps the caller's colour on layers that would otherwise get
    // the alternative tint.
    if ( GetEffectiveUseDiffuseAlternative( Layer ) && !IsImmuneToUseDiffuseAlternative )
      DiffuseColor *= DiffuseAlternative;

    // position is the left end, lowered by HalfThickness after the Y flip. The matrix X scale is
    // half the span through a right shift, so X1 10 and X2 110 give 50, and the Y scale is
    // HalfThickness.
    Vector3 position = new Vector3( X1, ActualHeight - Y - HalfThickness, 0f );
    position.x += platformPixelOffset;
    position.y += platformPixelOffset;
    Quaternion rotation = Quaternion.identity;
    Matrix4x4 matrix = Matrix4x4.TRS( position, rotation, new Vector3( ( X2 - X1 ) >> 1, HalfThickness, 1f ) );
    DelayedRenderer renderer = DelayedRenderer.GetNextFree( Layer );
    renderer.SetUVUseTypeNone( image.ID, image, finalShader, matrix, sprite, DiffuseColor, NextHueShift );
    return true;
  }

  public bool DrawLineVertical(int X, int Y1, int Y2, ZenmevelLineType LineType, float HalfThickness, Color DiffuseColor, DrawIn DrawIn, DrawLayer Layer)
  {
    return DrawLineVertical( X, Y1, Y2, LineType, HalfThickness, DiffuseColor, ShaderType.Normal, DrawIn, false, Layer );
  }

  /// <summary>
  /// Works like DrawLineHorizontal with the axes swapped, treating Y1 as the top and Y2 as the
  /// bottom in top-down coordinates.
  /// </summary>
  public bool DrawLineVertical(int X, int Y1, int Y2, ZenmevelLineType LineType, float HalfThickness, Color DiffuseColor, ShaderType ShaderType, DrawIn DrawIn, bool IsImmuneToOverallRotationsWithoutColorization, DrawLayer Layer)
  {
    GameImage image;
    switch ( LineType )
    {
      case ZenmevelLineType.Normal:
        image = imgLine;
        HalfThickness *= 8f;
        break;
      case ZenmevelLineType.Basic:
        image = imgBasicLine;
        break;
      default:
        image = null;
        break;
    }

    if ( image == null )
      return false;
    if ( image.Texture == null )
    {
      if ( !image.IsCurrentlyLoading )
        image.QueueForLoading();
      return false;
    }
    if ( !ActuallyDrawImages )
      return false;

    if ( DrawIn == DrawIn.GameUnits )
    {
      X -= Game.Instance.ViewportX;
      Y1 -= Game.Instance.ViewportY;
      Y2 -= Game.Instance.ViewportY;
    }

    if ( UseRenderScale )
    {
      HalfThickness *= RenderScale;
      X = Mathf.RoundToInt( X * RenderScale );
      Y1 = Mathf.RoundToInt( Y1 * RenderScale );
      Y2 = Mathf.RoundToInt( Y2 * RenderScale );
    }
    else if ( DrawIn == DrawIn.GameUnits )
    {
      X = Mathf.RoundToInt( X * RenderScale );
      Y1 = Mathf.RoundToInt( Y1 * RenderScale );
      Y2 = Mathf.RoundToInt( Y2 * RenderScale );
    }

    if ( X + HalfThickness < 0f || Y2 < 0 || X - HalfThickness > Game.Instance.ViewportWidth || Y1 > Game.Instance.ViewportHeight )
      return false;

    FinalShaderType finalShader = GameImage.GetFinalShaderType( ShaderType );
    SpriteObject sprite = Game.Instance.GetSpriteForImage( image );
    if ( sprite == null )
      return false;

    if ( GetEffectiveUseDiffuseAlternative( Layer ) )
      DiffuseColor *= DiffuseAlternative;

    // position is the bottom-left corner, at X minus HalfThickness and the flipped Y2. The Y scale
    // is half the span, so Y1 20 and Y2 120 give 50.
    Vector3 position = new Vector3( X - HalfThickness, ActualHeight - Y2, 0f );
    position.x += platformPixelOffset;
    position.y += platformPixelOffset;
    Quaternion rotation = Quaternion.identity;
    Matrix4x4 matrix = Matrix4x4.TRS( position, rotation, new Vector3( HalfThickness, ( Y2 - Y1 ) >> 1, 1f ) );
    DelayedRenderer renderer = DelayedRenderer.GetNextFree( Layer );
    renderer.SetUVUseTypeNone( image.ID, image, finalShader, matrix, sprite, DiffuseColor, NextHueShift );
    return true;
  }

  /// <summary>
  /// Outlines a Rect with four lines on the DebugText layer, rounding its edges to whole pixels;
  /// Thickness is passed on as each line's half thickness.
  /// </summary>
  public void DrawUnityRect(Rect Rect, ZenmevelLineType LineType, float Thickness, Color Color, DrawIn DrawIn)
  {
    DrawLineHorizontal( Mathf.RoundToInt( Rect.xMin ), Mathf.RoundToInt( Rect.xMax ), Mathf.RoundToInt( Rect.yMin ), LineType, Thickness, Color, DrawIn, DrawLayer.DebugText );
    DrawLineHorizontal( Mathf.RoundToInt( Rect.xMin ), Mathf.RoundToInt( Rect.xMax ), Mathf.RoundToInt( Rect.yMax ), LineType, Thickness, Color, DrawIn, DrawLayer.DebugText );
    DrawLineVertical( Mathf.RoundToInt( Rect.xMin ), Mathf.RoundToInt( Rect.yMin ), Mathf.RoundToInt( Rect.yMax ), LineType, Thickness, Color, DrawIn, DrawLayer.DebugText );
    DrawLineVertical( Mathf.RoundToInt( Rect.xMax ), Mathf.RoundToInt( Rect.yMin ), Mathf.RoundToInt( Rect.yMax ), LineType, Thickness, Color, DrawIn, DrawLayer.DebugText );
  }
}
