/*
 * Holds one bot type for the last mission together with its stored manufacturing points and a
 * count derived from a starting count. SerializeTo writes three Int32 values in the order type,
 * points, count, and DeserializeFrom reads them back in that same order, mapping the type through
 * GameEntityTypeData.Lookup.
 */
using System;

public class LastMissionBot
{
    public GameEntityTypeData TypeData;
    public int StoredManufacturingPoints = 0;
    public int CountForLastMission = 0;

    private LastMissionBot()
    {
    }

    public LastMissionBot( GameEntityTypeData TypeData, int StartingCount )
    {
        this.TypeData = TypeData;
        // Integer division floored at 1: StartingCount 7 with divisor 3 gives 2, while 2 with
        // divisor 3 gives 0 and is raised to 1; a divisor of 0 throws DivideByZeroException.
        CountForLastMission = StartingCount / World.Instance.Difficulty.StartingBotsDivisor;
        if ( CountForLastMission < 1 ) CountForLastMission = 1;
    }

    public void SerializeTo( ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork )
    {
        // The write order must match the three reads in DeserializeFrom.
        Buffer.AddItem( ( int )TypeData.Type ).AddItem( StoredManufacturingPoints ).AddItem( CountForLastMission );
    }

    public static LastMissionBot DeserializeFrom( ZenmevelDeserializationBuffer InputBuffer, WorldSerializationVersion DeserializingWorldVersion, bool IsFromNetwork )
    {
        LastMissionBot result = new LastMissionBot();

        result.TypeData = GameEntityTypeData.Lookup[InputBuffer.ReadInt32()];
        result.StoredManufacturingPoints = InputBuffer.ReadInt32();
        result.CountForLastMission = InputBuffer.ReadInt32();

        return result;
    }

}
