/*
 * Queues nine-part sprite draws and replays them later with immediate-mode mesh drawing, reusing
 * pooled objects instead of allocating new ones each frame. GetNextFree takes the next pooled
 * entry and files it under a draw layer, and the caller fills it with Set9PartMeshToDisplay.
 * RenderUseDrawMeshNow later culls the entry, builds a pooled mesh and draws it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Delayed9PartSprite {
  private Sprite9PartMeshDefinition Def;
  private float X;
  private float Y;
  private int Width;
  private int Height;
  private Color DiffuseColor;
  public int DelayedIndex = 0;
  public Delayed9PartSprite( int DelayedIndex ) {
    this.DelayedIndex = DelayedIndex;
  }

  public void Set9PartMeshToDisplay( Sprite9PartMeshDefinition Def, float X, float Y, int Width, int Height, Color DiffuseColor ) {
    this.Def = Def;
    this.X = X;
    this.Y = Y;
    this.Width = Width;
    this.Height = Height;
    this.DiffuseColor = DiffuseColor;
  }

  public static void ResetUsage() {
    lastUsedIndex = -1;
  }

  /// <summary>
  /// The cursor starts at -1, so the first call after ResetUsage yields index 0, and the pool grows
  /// only past the largest count used before. Def is cleared so that an entry never filled is
  /// skipped when it is rendered.
  /// </summary>
  public static Delayed9PartSprite GetNextFree( DrawLayer Layer ) {
    lastUsedIndex++;
    if ( lastUsedIndex >= baseList.Count ) {
      Delayed9PartSprite toReturn = new Delayed9PartSprite( lastUsedIndex );
      baseList.Add( toReturn );
    }
    Delayed9PartSprite toUse = baseList[lastUsedIndex];
    toUse.Def = null;
    DelayedRenderer.listsByDrawLayer[(int)Layer].Sprite9Parts.Add( toUse );
    return toUse;
  } private static int lastUsedIndex = -1;//one before 0

  private static List<Delayed9PartSprite> baseList = new List<Delayed9PartSprite>();

  #region Render layer
  /// <summary>
  /// Meshes are reused from the start only after a caller sets CurrentSprite9PartIndex back to -1;
  /// otherwise each call appends a new mesh.
  /// </summary>
  public static Sprite9PartMesh GetNextSprite9PartMesh() {
    CurrentSprite9PartIndex++;
    if ( CurrentSprite9PartIndex < sn9Parts.Count )
      return sn9Parts[CurrentSprite9PartIndex];
    else {
      Sprite9PartMesh toReturn = new Sprite9PartMesh();
      sn9Parts.Add( toReturn );
      return toReturn;
    }
  } public static int CurrentSprite9PartIndex = -1; private static List<Sprite9PartMesh> sn9Parts = new List<Sprite9PartMesh>();


  public void RenderUseDrawMeshNow( int CurrentZIndex ) {
    if ( this.Def == null )
      return;
    if ( this.X > Game.Instance.ActualWidth )
      return;
    if ( this.Y > Game.Instance.ActualHeight )
      return;
    // Skips sprites that lie fully off screen: X = -50 with Width = 40 ends at -10, so it is not
    // drawn.
    if ( this.X + this.Width < 0 )
      return;
    if ( this.Y + this.Height < 0 )
      return;

    Sprite9PartMesh mesh = GetNextSprite9PartMesh();

    mesh.SetFromDefinition( this.Def, this.DiffuseColor, this.X + this.Def.OffsetX, this.Y - this.Def.OffsetY, this.Width, this.Height );

    if ( this.Def.Image != null && this.Def.Image.Texture != null ) {
      Material material = this.Def.Image.GetMaterial( FinalShaderType.Normal, true );
      if ( material == null )
        return;
      // The pass is bound only when the image differs from the last one drawn this way, so
      // consecutive sprites of one image share a single SetPass call.
      if ( this.Def.Image.ID != DelayedRenderer.LastGameImageIDForDrawMeshNow ) {//only change material if it's not set already
        this.Def.Image.GetMaterial( FinalShaderType.Normal, true ).SetPass( 0 );//we must set the material pass outside the DrawMeshNow function since potentially these take 2 passes
        DelayedRenderer.LastDirect_MaterialSetCount++;
      }
      Graphics.DrawMeshNow( mesh.mesh, new Vector3( 0, 0, (float)CurrentZIndex ), Quaternion.identity );
      DelayedRenderer.LastGameImageIDForDrawMeshNow = this.Def.Image.ID;
    }
  }
  #endregion Render layer
}
