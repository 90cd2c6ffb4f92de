/// <summary>
/// Sprite movement paths: a straight line, or a trigonometric wave in X, Y or both.
/// </summary>
public enum SceneSpriteMovementType {
    STRAIGHT_LINE, TRIGONOMETRIC_WAVE_X, TRIGONOMETRIC_WAVE_Y, TRIGONOMETRIC_WAVE_BOTH
}
