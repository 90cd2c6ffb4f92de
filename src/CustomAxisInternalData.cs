using UnityEngine;

/// <summary>
/// Which engine input axis each CustomAxis reads, and in which direction: Left/Right are the
/// horizontal axis, Up/Down the vertical one, the numbered pairs the joystick's 3rd to 8th axes,
/// and the scroll wheel pair the mouse wheel.
/// </summary>
public class CustomAxisInternalData
{
    public static CustomAxisInternalData[] Lookup = new CustomAxisInternalData[(int)CustomAxis.Length];

    public CustomAxis Axis;
    /// <summary>
    /// Null for CustomAxis.None, which reads nothing.
    /// </summary>
    public string EngineAxisName;
    public float Direction;

    public CustomAxisInternalData(CustomAxis Axis, string EngineAxisName, float Direction)
    {
        this.Axis = Axis;
        this.EngineAxisName = EngineAxisName;
        this.Direction = Direction;
    }

    /// <summary>
    /// How far the axis is pushed in this direction, 0 to 1; never negative.
    /// </summary>
    public float GetPositiveMagnitude()
    {
        if (EngineAxisName == null)
            return 0f;
        float value = Input.GetAxisRaw(EngineAxisName) * Direction;
        return value > 0f ? value : 0f;
    }

    public static void Initialize()
    {
        Lookup[(int)CustomAxis.None] = new CustomAxisInternalData(CustomAxis.None, null, 0f);
        Lookup[(int)CustomAxis.Left] = new CustomAxisInternalData(CustomAxis.Left, "Horizontal", -1f);
        Lookup[(int)CustomAxis.Right] = new CustomAxisInternalData(CustomAxis.Right, "Horizontal", 1f);
        Lookup[(int)CustomAxis.Up] = new CustomAxisInternalData(CustomAxis.Up, "Vertical", 1f);
        Lookup[(int)CustomAxis.Down] = new CustomAxisInternalData(CustomAxis.Down, "Vertical", -1f);
        // Positive3rd, Negative3rd, Positive4th ... come in pairs, one pair per joystick axis.
        for (int axisNumber = 3; axisNumber <= 8; axisNumber++)
        {
            CustomAxis positive = CustomAxis.Positive3rd + (axisNumber - 3) * 2;
            Lookup[(int)positive] = new CustomAxisInternalData(positive, "Joystick Axis " + axisNumber, 1f);
            Lookup[(int)positive + 1] = new CustomAxisInternalData(positive + 1, "Joystick Axis " + axisNumber, -1f);
        }
        Lookup[(int)CustomAxis.ScrollwheelUp] = new CustomAxisInternalData(CustomAxis.ScrollwheelUp, "Mouse ScrollWheel", 1f);
        Lookup[(int)CustomAxis.ScrollwheelDown] = new CustomAxisInternalData(CustomAxis.ScrollwheelDown, "Mouse ScrollWheel", -1f);
    }
}
