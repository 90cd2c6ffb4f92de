/// <summary>
/// The name and description shown for each KeyBind, from the language file
/// ("KeyBind_&lt;bind&gt;_Name" and "KeyBind_&lt;bind&gt;_Desc").
/// </summary>
public class KeyBindData
{
    public static KeyBindData[] Lookup = new KeyBindData[(int)KeyBind.Length];

    public KeyBind Bind;
    public string Name;
    public string Description;

    public KeyBindData(KeyBind Bind)
    {
        this.Bind = Bind;
        this.Name = Language.Current.GetValue("KeyBind_" + Bind.ToString() + "_Name");
        this.Description = Language.Current.GetValue("KeyBind_" + Bind.ToString() + "_Desc");
    }

    public static void Initialize()
    {
        for (KeyBind i = KeyBind.None; i < KeyBind.Length; i++)
            Lookup[(int)i] = new KeyBindData(i);
    }

    public static KeyBindData GetDataForBind(KeyBind Bind)
    {
        return Lookup[(int)Bind];
    }
}
