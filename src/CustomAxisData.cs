/// <summary>
/// The name shown for each CustomAxis, from the language file ("CustomAxis_&lt;axis&gt;").
/// </summary>
public class CustomAxisData
{
    public static CustomAxisData[] Lookup = new CustomAxisData[(int)CustomAxis.Length];

    public CustomAxis Axis;
    public string Name;

    public CustomAxisData(CustomAxis Axis)
    {
        this.Axis = Axis;
        this.Name = Language.Current.GetValue("CustomAxis_" + Axis.ToString());
    }

    /// <summary>
    /// The language file has one name per axis, used for every response length.
    /// </summary>
    public string GetName(ResponseType ResponseType)
    {
        return Name;
    }

    public static void Initialize()
    {
        for (CustomAxis i = CustomAxis.None; i < CustomAxis.Length; i++)
            Lookup[(int)i] = new CustomAxisData(i);
    }
}
