using UnityEngine;

/// <summary>
/// A line of text that rises from a point on the map and fades away when its time runs out.
/// </summary>
public class NonSimFloatingText
{
    public string Text = "";
    public BitmapFontType FontType;
    public float CharacterSize;
    /// <summary>
    /// How far the text rises per 1/60 of a second.
    /// </summary>
    public float MovementSpeedY;
    public float TimeToLive;
    public float TimeLived = 0f;
    public DrawLayer Layer;
    public DrawIn DrawIn = DrawIn.GameUnits;
    public Vector2 LocationCenter;
    public Color Color = ColorMath.White;

    public static NonSimFloatingText Create( string Text, BitmapFontType FontType, float CharacterSize, float MovementSpeedY, float TimeToLive, DrawLayer Layer )
    {
        NonSimFloatingText item = new NonSimFloatingText();
        item.Text = Text;
        item.FontType = FontType;
        item.CharacterSize = CharacterSize;
        item.MovementSpeedY = MovementSpeedY;
        item.TimeToLive = TimeToLive;
        item.Layer = Layer;
        return item;
    }

    /// <summary>
    /// Returns false once the text has lived its time, so the caller drops it.
    /// </summary>
    public bool UpdateNonSim()
    {
        this.TimeLived += Game.Instance.GameDeltaTime;
        if ( this.TimeLived >= this.TimeToLive )
            return false;
        this.LocationCenter.y -= this.MovementSpeedY * Game.Instance.GameDeltaTime * 60f;
        return true;
    }

    /// <summary>
    /// Drawn at full colour, fading out over its last second.
    /// </summary>
    public void Render( UnityRenderer R )
    {
        float remaining = this.TimeToLive - this.TimeLived;
        Color colorToUse = remaining < 1f ? ColorMath.FromAlphaAndColor( this.Color, this.Color.a * Mathf.Max( 0f, remaining ) ) : this.Color;
        R.DrawSpriteText( this.Text, Mathf.RoundToInt( this.LocationCenter.x ), Mathf.RoundToInt( this.LocationCenter.y ), this.CharacterSize, colorToUse, this.FontType, this.DrawIn, this.Layer );
    }
}
