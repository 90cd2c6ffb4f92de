/// <summary>
/// A plain integer width and height pair with a factory and a "(width,height)" text form.
/// </summary>
public struct ZenmevelSize
{
    public int Width;

    public int Height;

    public static ZenmevelSize ZeroZeroInstance = Create(0, 0);

    public static ZenmevelSize Create(int Width, int Height)
    {
        ZenmevelSize result = default(ZenmevelSize);
        result.Width = Width;
        result.Height = Height;
        return result;
    }

    public override string ToString()
    {
        return $"({Width},{Height})";
    }
}
