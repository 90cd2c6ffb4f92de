using System;

/// <summary>
/// Toggle set of save files, each shown as its name with its last write time at the right.
/// </summary>
public class ZenmevelButtonFileDataSet : ZenmevelButtonToggleSet<ZenmevelButtonFileDataSet.FileData>
{
    /// <summary>
    /// A save file: its name without folder or extension, and when it was last written.
    /// </summary>
    public class FileData
    {
        public readonly string Filename;
        public readonly DateTime LastUpdated;

        public FileData( string Filename, DateTime LastUpdated )
        {
            this.Filename = Filename;
            this.LastUpdated = LastUpdated;
        }

        public override string ToString()
        {
            return Filename;
        }
    }

    public ZenmevelButtonFileDataSet( ZenmevelSize ItemSize, ZenmevelButtonSetItemClicked<FileData> ItemClickedDelegate )
        : base( ItemSize, ItemClickedDelegate, null )
    {
        this.itemToGUIContentDelegate = GetFileDataContent;
    }

    private static ZenmevelGUIContent GetFileDataContent( FileData Item )
    {
        ZenmevelGUIContent content = ZenmevelGUIContent.GetNextFree();
        content.Text = Item.Filename;
        content.SecondaryText = Item.LastUpdated.ToString( "yyyy-MM-dd HH:mm" );
        return content;
    }
}
