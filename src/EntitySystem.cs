/*
 * Models one equipped system of a game entity or exo pod: its type data, a fixed list of module
 * slots, and two copies of mutable state (official and AI). It also serializes and deserializes
 * systems, builds a comparison stat list for a proposed module, and computes power totals.
 * AIMutableSystemData works out effective ammo, attack, range and splash values by adding up
 * module effects, mission and inherent effects of the parent, and exo-scope stats. GetMutable
 * picks which copy a caller reads, and CopyAllMutableFromOfficialToForAI refreshes the AI copy
 * from the official one. Parent lookups go through ParentEntity first and then through a scan of
 * the world's exo pods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A system owns one entry in Modules per module slot of its type. A null entry is an empty slot,
/// so a slot index and a list index are always the same value.
/// </summary>
public class EntitySystem
{
    /// <summary>
    /// Identifies the system in FindModuleByPrimaryKeyID callers, in deep copies and in
    /// GetParentExo. GetParentExo matches on this ID, not on the object reference.
    /// </summary>
    public readonly int PrimaryKeyID;

    public EntitySystemTypeData TypeData;

    /// <summary>
    /// Official state is the one serialized and shown in stat comparisons. The AI copy is only
    /// filled by CopyAllMutableFromOfficialToForAI.
    /// </summary>
    private AIMutableSystemData MutableOfficial;
    private AIMutableSystemData MutableAI;

    /// <summary>
    /// The list is readonly, but its entries are replaced in place by deserialization, deep copies
    /// and the trial swaps in the stat helpers.
    /// </summary>
    public readonly List<SystemModule> Modules = new List<SystemModule>();
    
    public GameEntity ParentEntity = null;

    /// <summary>
    /// Private, so instances come only from the factory methods, DeserializeFrom and
    /// GetDeepCopyFor. The mutable copies start with AmmoSpent and IsDisabled at 0.
    /// </summary>
    private EntitySystem(int PrimaryKeyID, EntitySystemType Type, GameEntity ParentEntity)
    {
        this.PrimaryKeyID = PrimaryKeyID;
        // The enum value is used directly as an index, so Lookup must have an entry at every
        // EntitySystemType value that is passed here.
        this.TypeData = EntitySystemTypeData.Lookup[(int)Type];

        this.MutableOfficial = new AIMutableSystemData(this, false);
        this.MutableAI = new AIMutableSystemData(this, true);

        SetParentEntity(ParentEntity);

        // Pre-sizes Modules with nulls, one per slot. Deserialization and deep copy then assign by
        // index and never add.
        for (int i = 0; i < this.TypeData.ModuleSlots.Count; i++)
            Modules.Add(null);

        // Runs before any module is placed, so at this point only the type's own images are
        // preloaded.
        this.PreloadAllImages();
    }

    /// <summary>
    /// Throws on a multiplayer client, so only the authority hands out new IDs from the world
    /// counter.
    /// </summary>
    public static EntitySystem CreateNewOnServerOnly(EntitySystemType Type, GameEntity ParentEntity)
    {
        if (Game.Instance.ProcessMode == ProcessMode.MultiplayerClient)
            throw new Exception("CreateNewOnServerOnly called on client!");
        EntitySystem Result = CreateNewWithExistingID(World.Instance.GetNextEntitySystemPrimaryKeyID(), Type, ParentEntity);
        return Result;
    }

    /// <summary>
    /// Used when the ID already exists, for example one received from elsewhere. No ID uniqueness
    /// check is made here.
    /// </summary>
    public static EntitySystem CreateNewWithExistingID(int ID, EntitySystemType Type, GameEntity ParentEntity)
    {
        EntitySystem Result = new EntitySystem(ID, Type, ParentEntity);
        Result.CreateNewPostProcessing();
        return Result;
    }

    private void CreateNewPostProcessing()
    {
    }

    /// <summary>
    /// Write order is type, ID, AmmoSpent, IsDisabled, slot count, then for each slot a 0 or 1
    /// flag, with the module data after each 1. DeserializeFrom reads in exactly this order. The AI
    /// copy is not written.
    /// </summary>
    public void SerializeTo(ZenmevelSerializationBuffer Buffer, bool IsForSendingOverNetwork)
    {
        Buffer.AddItem((int)TypeData.Type);
        Buffer.AddItem(PrimaryKeyID);
        Buffer.AddItem(MutableOfficial.AmmoSpent);
        Buffer.AddItem(MutableOfficial.IsDisabled);

        // The count written is the current slot count. A reader whose type has fewer slots still
        // reads every entry but keeps only those that fit.
        Buffer.AddItem(Modules.Count);
        for (int i = 0; i < Modules.Count; i++)
        {
            if (Modules[i] == null)
                Buffer.AddItem((int)0);
            else
            {
                Buffer.AddItem((int)1);
                Modules[i].SerializeTo(Buffer, IsForSendingOverNetwork);
            }
        }
    }

    /// <summary>
    /// The system is constructed from the stored type before the modules are read, so its slot
    /// count comes from current type data, not from the stream.
    /// </summary>
    public static EntitySystem DeserializeFrom(ZenmevelDeserializationBuffer InputBuffer, bool IsLoadingFromNetwork, WorldSerializationVersion DeserializingWorldVersion, GameEntity ParentEntity)
    {
        EntitySystemType Type = (EntitySystemType)InputBuffer.ReadInt32();
        int ID = InputBuffer.ReadInt32();

        EntitySystem Result = new EntitySystem(ID, Type, ParentEntity);
        Result.MutableOfficial.AmmoSpent = InputBuffer.ReadInt32();
        Result.MutableOfficial.IsDisabled = InputBuffer.ReadInt32();
        
        int ModuleCount = InputBuffer.ReadInt32();
        for (int i = 0; i < ModuleCount; i++)
        {
            // A 0 flag means the slot was empty when saved. Nothing else follows for that slot, so
            // it stays null.
            int Exists = InputBuffer.ReadInt32();
            if (Exists == 0)
                continue;
            
            // The module is always read, even if it will be dropped, so the buffer position stays
            // in step with the writer.
            SystemModule Asset = SystemModule.DeserializeFrom(InputBuffer, IsLoadingFromNetwork, DeserializingWorldVersion, Result);

            // Deprecated module types are consumed and thrown away, which leaves that slot empty.
            if (Asset.TypeData.IsDeprecated)
                continue;

            // Example: the stream holds 4 slots but the type now has 3. The fourth module is read
            // and discarded.
            if (Result.Modules.Count > i)
                Result.Modules[i] = Asset;
        }

        // Raises the world's recorded highest system ID to at least this one after a load.
        if (Result.PrimaryKeyID > World.Instance.GlobalLastEntitySystemPrimaryKeyID)
            World.Instance.GlobalLastEntitySystemPrimaryKeyID = Result.PrimaryKeyID;

        return Result;
    }

    //when we are loading saved games, the instantiate methods handle a lot of our preloads, but in cases where 
    //we are loading for a startup mission, the preloads aren't done because we don't instantiate ANYTHING in 
    //the mission map... until the player takes a tile, we don't actually instantiate a new asset.  Thus, we 
    //need to do these preloads to keep stuff from being visible while it is still loading!
    public void PreloadAllImages()
    {
        this.TypeData.PreloadAllImages();
        for (int i = 0; i < Modules.Count; i++)
        {
            SystemModule Module = Modules[i];
            if (Module == null)
                continue;
            Module.PreloadAllImages();
        }
    }

    /// <summary>
    /// Defaults to the official copy. Passing true gives the AI copy, which only tracks official
    /// values after a copy call.
    /// </summary>
    public AIMutableSystemData GetMutable(bool IsForAI = false)
    {
        return IsForAI ? this.MutableAI : this.MutableOfficial;
    }

    /// <summary>
    /// Copies this system's mutable state and then each installed module's. Empty slots are
    /// skipped.
    /// </summary>
    public void CopyAllMutableFromOfficialToForAI()
    {
        MutableOfficial.CopyTo(MutableAI);
        for (int i = 0; i < Modules.Count; i++)
        {
            SystemModule Module = Modules[i];
            if (Module == null)
                continue;
            Module.CopyAllMutableFromOfficialToForAI();
        }
    }

    /// <summary>
    /// Linear scan of the slots. Returns the first module with a matching ID, or null if none
    /// matches or every slot is empty.
    /// </summary>
    public SystemModule FindModuleByPrimaryKeyID(int ModuleID)
    {
        for (int i = 0; i < Modules.Count; i++)
        {
            SystemModule Module = Modules[i];
            if (Module == null)
                continue;
            if (Module.PrimaryKeyID != ModuleID)
                continue;
            return Module;
        }
        return null;
    }

    public void SetParentEntity(GameEntity Entity)
    {
        ParentEntity = Entity;
    }

    /// <summary>
    /// The copy keeps the same PrimaryKeyID and gets deep copies of the modules, reparented to the
    /// new system. Its mutable state is freshly constructed and not copied from this one.
    /// </summary>
    public EntitySystem GetDeepCopyFor(GameEntity Entity)
    {
        EntitySystem Result = new EntitySystem(this.PrimaryKeyID, this.TypeData.Type, Entity);

        for (int i = 0; i < Modules.Count; i++)
        {
            SystemModule Module = Modules[i];
            if (Module == null)
                continue;
            Result.Modules[i] = Module.GetDeepCopyFor(Result);
        }

        return Result;
    }

    /// <summary>
    /// One shared list serves every call and is cleared at its start. A caller that must keep the
    /// result across calls has to copy it.
    /// </summary>
    private static readonly List<ModuleEffectType> result_WriteStatsToLabelArray = new List<ModuleEffectType>();
    /// <summary>
    /// Walks effect types in display order and writes one label line per stat that changes, or that
    /// is forced. Sub-headers are written only when AlwaysDrawTheseTypes is empty. The return value
    /// lists the effect types that produced a line.
    /// </summary>
    public List<ModuleEffectType> WriteStatsToLabelArray(ZenmevelDoubleBufferedLabel[] BufferLabels, int NextBufferIndex, SystemModule ProposedModule, int ProposedModuleSlotIndex, params ModuleEffectType[] AlwaysDrawTheseTypes)
    {
        result_WriteStatsToLabelArray.Clear();

        bool Prefix_SystemWide = false;
        bool Prefix_SystemSpecific = false;

        // Display order decides both line order and which header comes first. The exo-wide header
        // can only appear before the very first line drawn.
        for (int i = 0; i < ModuleEffectTypeData.ListByDisplayOrder.Count; i++)
        {
            ModuleEffectTypeData Type = ModuleEffectTypeData.ListByDisplayOrder[i];
            if (!Type.StatDrawsInPartComparisonBlock)
                continue;

            string PrefixForThis = "";

            // With params, an omitted argument arrives as an empty array. Header text is therefore
            // used only when no types are forced.
            if (AlwaysDrawTheseTypes == null || AlwaysDrawTheseTypes.Length <= 0)
            {
                if (Prefix_SystemWide == false && !Type.IsSystemScopeStat)
                    PrefixForThis = Language.Current.GetValue("ExoWideStatsSubHeader");
                if (Prefix_SystemSpecific == false && Type.IsSystemScopeStat)
                    PrefixForThis = Language.Current.GetValue("SystemSpecificStatsSubHeader");
            }

            // Int delegates are preferred. A type with neither delegate writes nothing and never
            // counts as a success.
            bool Success = false;
            if (Type.SystemStatsValueIntDelegate != null)
                Success = Helper_CheckForWritingStatAndComparisonToBuffer(BufferLabels, ref NextBufferIndex, ProposedModule, ProposedModuleSlotIndex, Type.SystemStatsLocaKey, Type.SystemStatsValueIntDelegate, Type.SystemStatsShowIncreaseInRed, PrefixForThis, ZenmevelArrayMethods.Contains<ModuleEffectType>(AlwaysDrawTheseTypes, Type.Type));
            else if (Type.SystemStatsValueFloatDelegate != null)
                Success = Helper_CheckForWritingStatAndComparisonToBuffer(BufferLabels, ref NextBufferIndex, ProposedModule, ProposedModuleSlotIndex, Type.SystemStatsLocaKey, Type.SystemStatsValueFloatDelegate, Type.SystemStatsShowIncreaseInRed, PrefixForThis, ZenmevelArrayMethods.Contains<ModuleEffectType>(AlwaysDrawTheseTypes, Type.Type));
                
            // Any drawn line blocks a later exo-wide header. Example: if the first drawn stat is
            // system-scope, its header is the system-specific one, and both flags then become
            // true.
            if (Success)
            {
                result_WriteStatsToLabelArray.Add(Type.Type);
                
                Prefix_SystemWide = true;

                if (!Prefix_SystemSpecific && Type.IsSystemScopeStat)
                    Prefix_SystemSpecific = true;
            }

            // Stops as soon as the labels are full, so each helper call starts with a valid index.
            if (NextBufferIndex >= BufferLabels.Length)
                break;
        }

        return result_WriteStatsToLabelArray;
    }

    /// <summary>
    /// Each stat type supplies one of these delegates. It reads the stat from a mutable copy, which
    /// lets the helpers evaluate it before and after a trial module swap.
    /// </summary>
    public delegate float HelperDelegate_GetFloatValueFromMutable(AIMutableSystemData Mutable);
    public delegate int HelperDelegate_GetIntValueFromMutable(AIMutableSystemData Mutable);

    /// <summary>
    /// Returns whether anything was written. Reads the stat from the official copy, swaps the
    /// proposed module in briefly and reads it again, then hands both values to the writer.
    /// </summary>
    private bool Helper_CheckForWritingStatAndComparisonToBuffer(ZenmevelDoubleBufferedLabel[] BufferLabels, ref int NextBufferIndex, SystemModule ProposedModule, int ProposedModuleSlotIndex, string locaKey, EntitySystem.HelperDelegate_GetIntValueFromMutable valueDelegate, bool ShowIncreaseInRed, string PrefixStringIfActuallyDrawingLine, bool DrawEvenIfNoChange)
    {
        // An index outside the slot range, for example -1, means no trial swap. The proposed value
        // equals the current one, so a line appears only when it is forced.
        bool SlotIsValid = ProposedModuleSlotIndex >= 0 && ProposedModuleSlotIndex < this.Modules.Count;

        SystemModule OldModule = null;
        if (SlotIsValid)
            OldModule = this.Modules[ProposedModuleSlotIndex];

        //calculate the baseline stat value
        int currentStatValue = valueDelegate(this.MutableOfficial);

        //now simulate putting the proposed module into this system, to see what the resulting change is
        int proposedStatValue;
        if (SlotIsValid)
        {
            // Swaps the module in only for the time it takes to evaluate the delegate. Parent
            // links are swapped too, so effects that read the parent system see the trial layout.
            // Everything is then restored in reverse, the proposed module back to its own parent.
            EntitySystem ProposedModuleParent = ProposedModule == null ? null : ProposedModule.GetParentSystem();
            this.Modules[ProposedModuleSlotIndex] = ProposedModule;
            if (OldModule != null)
                OldModule.SetParentSystem(null);
            if (ProposedModule != null)
                ProposedModule.SetParentSystem(this);
            proposedStatValue = valueDelegate(this.MutableOfficial);

            //now set it back!
            if (ProposedModule != null)
                ProposedModule.SetParentSystem(ProposedModuleParent);
            if (OldModule != null)
                OldModule.SetParentSystem(this);
            this.Modules[ProposedModuleSlotIndex] = OldModule;
        }
        else
            proposedStatValue = currentStatValue;

        return Helper_CheckForWritingStatToBuffer(BufferLabels, ref NextBufferIndex,
            currentStatValue, proposedStatValue, locaKey, ShowIncreaseInRed, PrefixStringIfActuallyDrawingLine, DrawEvenIfNoChange);
    }

    /// <summary>
    /// The int writer. It adds an optional header line and then the stat line, with a coloured
    /// "=&gt;new" suffix when the value changes. It also sets a tooltip on the stat line and
    /// advances NextBufferIndex by one per line written.
    /// </summary>
    private static bool Helper_CheckForWritingStatToBuffer(ZenmevelDoubleBufferedLabel[] BufferLabels, ref int NextBufferIndex, int currentStatValue, int proposedStatValue,
        string statLocaKey, bool ShowIncreaseInRed, string PrefixStringIfActuallyDrawingLine, bool DrawEvenIfNoChange)
    {
        // Unchanged values are skipped unless forced. Both-zero values are skipped even when
        // forced.
        if (currentStatValue == proposedStatValue && DrawEvenIfNoChange == false)
            return false;
        if (currentStatValue == 0 && proposedStatValue == 0)
            return false;

        // A header takes a label of its own and has its tooltip cleared. If it fills the last
        // label, the stat line is dropped but true is still returned.
        if (PrefixStringIfActuallyDrawingLine != "")
        {
            BufferLabels[NextBufferIndex].Buffer.Add(PrefixStringIfActuallyDrawingLine);
            BufferLabels[NextBufferIndex].SetMouseoverDelegate(null);
            NextBufferIndex++;
            if (NextBufferIndex >= BufferLabels.Length)
                return true;
        }


        // The localized text is a format string that gets the current value as argument 0.
        BufferLabels[NextBufferIndex].Buffer.Add(string.Format(Language.Current.GetValue(statLocaKey), currentStatValue));

        // Example: current 5, proposed 8, ShowIncreaseInRed false gives light green " =>8", then
        // white again. With ShowIncreaseInRed true, the same rise shows in light red.
        if (currentStatValue != proposedStatValue)
        {
            string statColor = ColorMath.WhiteString;
            if (proposedStatValue > currentStatValue)
                statColor = ShowIncreaseInRed ? ColorMath.LightRedString : ColorMath.LightGreenString;
            else if (proposedStatValue < currentStatValue)
                statColor = ShowIncreaseInRed ? ColorMath.LightGreenString : ColorMath.LightRedString;

            BufferLabels[NextBufferIndex].Buffer.Add(statColor).Add(" =>").Add(proposedStatValue).Add(ColorMath.WhiteString);
        }


        // The lambda captures the key and the current value at this moment. The tooltip text is
        // the formatted stat, a blank line, and the text under key + "_Desc".
        BufferLabels[NextBufferIndex].SetMouseoverDelegate(() => {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(string.Format(Language.Current.GetValue(statLocaKey), currentStatValue) + "\n\n" + Language.Current.GetValue(statLocaKey + "_Desc"), TooltipLinePriorityType.Normal);
        });
        NextBufferIndex++;

        return true;
    }

    /// <summary>
    /// Float variant of the trial comparison. Only the slot entry is swapped here; module parent
    /// links stay as they are while the delegate runs.
    /// </summary>
    private bool Helper_CheckForWritingStatAndComparisonToBuffer(ZenmevelDoubleBufferedLabel[] BufferLabels, ref int NextBufferIndex, SystemModule ProposedModule, int ProposedModuleSlotIndex, string locaKey, EntitySystem.HelperDelegate_GetFloatValueFromMutable valueDelegate, bool ShowIncreaseInRed, string PrefixStringIfActuallyDrawingLine, bool DrawEvenIfNoChange)
    {
        bool SlotIsValid = ProposedModuleSlotIndex >= 0 && ProposedModuleSlotIndex < this.Modules.Count;

        SystemModule OldModule = null;
        if (SlotIsValid)
            OldModule = this.Modules[ProposedModuleSlotIndex];

        //calculate the baseline stat value
        float currentStatValue = valueDelegate(this.MutableOfficial);

        //now simulate putting the proposed module into this system, to see what the resulting change is
        float proposedStatValue;
        if (SlotIsValid)
        {
            // The old module is put back right after the read, so the slot list ends as it began.
            this.Modules[ProposedModuleSlotIndex] = ProposedModule;
            proposedStatValue = valueDelegate(this.MutableOfficial);

            //now set it back!
            this.Modules[ProposedModuleSlotIndex] = OldModule;
        }
        else
            proposedStatValue = currentStatValue;

        return Helper_CheckForWritingStatToBuffer(BufferLabels, ref NextBufferIndex,
            currentStatValue, proposedStatValue, locaKey, ShowIncreaseInRed, PrefixStringIfActuallyDrawingLine, DrawEvenIfNoChange);
    }

    /// <summary>
    /// Same rules as the int writer, but values are shown as percentages with no decimals. Both the
    /// change test and the zero test use exact float equality.
    /// </summary>
    private static bool Helper_CheckForWritingStatToBuffer(ZenmevelDoubleBufferedLabel[] BufferLabels, ref int NextBufferIndex, float currentStatValue, float proposedStatValue,
        string statLocaKey, bool ShowIncreaseInRed, string PrefixStringIfActuallyDrawingLine, bool DrawEvenIfNoChange)
    {
        if (currentStatValue == proposedStatValue && DrawEvenIfNoChange == false)
            return false;
        if (currentStatValue == 0 && proposedStatValue == 0)
            return false;

        if (PrefixStringIfActuallyDrawingLine != "")
        {
            BufferLabels[NextBufferIndex].Buffer.Add(PrefixStringIfActuallyDrawingLine);
            BufferLabels[NextBufferIndex].SetMouseoverDelegate(null);
            NextBufferIndex++;
            if (NextBufferIndex >= BufferLabels.Length)
                return true;
        }


        // Example: a value of 0.25 is shown as "25" through the localized format string.
        BufferLabels[NextBufferIndex].Buffer.Add(string.Format(Language.Current.GetValue(statLocaKey), (currentStatValue * 100).ToString("0")));

        if (currentStatValue != proposedStatValue)
        {
            string statColor = ColorMath.WhiteString;
            if (proposedStatValue > currentStatValue)
                statColor = ShowIncreaseInRed ? ColorMath.LightRedString : ColorMath.LightGreenString;
            else if (proposedStatValue < currentStatValue)
                statColor = ShowIncreaseInRed ? ColorMath.LightGreenString : ColorMath.LightRedString;

            BufferLabels[NextBufferIndex].Buffer.Add(statColor).Add(" =>").Add((proposedStatValue * 100).ToString("0")).Add(ColorMath.WhiteString);
        }


        BufferLabels[NextBufferIndex].SetMouseoverDelegate(() => {
            ZenmevelGUIManager.Instance.AddLineToNextTooltip(string.Format(Language.Current.GetValue(statLocaKey), (currentStatValue * 100).ToString("0")) + "\n\n" + Language.Current.GetValue(statLocaKey + "_Desc"), TooltipLinePriorityType.Normal);
        });
        NextBufferIndex++;

        return true;
    }

    /// <summary>
    /// Adds up the power drawn by modules with a negative PowerBalanceImpact. The system-wide
    /// reduction is taken off each drawing module separately, floored at 0.
    /// </summary>
    public int GetEffectivePowerConsumption()
    {
        // The summed reduction from this system's modules is rounded once with Mathf.RoundToInt,
        // before any module is processed.
        int PowerReductionAmount = Mathf.RoundToInt(this.GetMutable(false).GetSumOfAllEffectsOfType(ModuleEffectType.ReducesSystemPowerUsage));

        int Result = 0;
        for (int i = 0; i < this.Modules.Count; i++)
        {
            SystemModule Module = this.Modules[i];
            if (Module == null)
                continue;
            if (Module.PowerBalanceImpact >= 0)
                continue;
            // Example: draws of -5 and -2 with a reduction of 3 give 2 + 0 = 2. A module with +3
            // is skipped here and counted only by GetEffectivePowerGeneration.
            int AdjustedAmount = (-Module.PowerBalanceImpact) - PowerReductionAmount;
            if (AdjustedAmount <= 0)
                continue;
            Result += AdjustedAmount;
        }

        return Result;
    }

    /// <summary>
    /// Sums only positive impacts. No reduction applies, and zero-impact modules add nothing.
    /// </summary>
    public int GetEffectivePowerGeneration()
    {
        int Result = 0;
        for (int i = 0; i < this.Modules.Count; i++)
        {
            SystemModule Module = this.Modules[i];
            if (Module == null)
                continue;
            if (Module.PowerBalanceImpact <= 0)
                continue;
            Result += Module.PowerBalanceImpact;
        }

        return Result;
    }

    /// <summary>
    /// The parent entity takes precedence. The exo scan runs only when ParentEntity is null, and
    /// null comes back if neither exists.
    /// </summary>
    public GameEntityTypeData GetEffectiveParentEntityTypeData() //will either return its direct parent entity, or its parent exo's robot, or nothing
    {
        if (this.ParentEntity != null)
            return this.ParentEntity.TypeData;
        ExoPod pod = this.GetParentExo();
        if (pod != null)
            return pod.ChassisTypeData;
        return null;
    }

    /// <summary>
    /// Same precedence as GetEffectiveParentEntityTypeData. Returns the parent's live list, not a
    /// copy.
    /// </summary>
    public List<EntitySystem> GetEffectiveParentSystemList()
    {
        if (this.ParentEntity != null)
            return this.ParentEntity.Systems;
        ExoPod pod = this.GetParentExo();
        if (pod != null)
            return pod.Systems;
        return null;
    }

    /// <summary>
    /// Scans every system of every exo pod in the world on each call, so its cost grows with the
    /// pod and system counts. The first pod holding a system with the same ID wins.
    /// </summary>
    public ExoPod GetParentExo()
    {
        for (int i = 0; i < World.Instance.AllExoPods.Count; i++)
        {
            ExoPod Exo = World.Instance.AllExoPods[i];
            for (int j = 0; j < Exo.Systems.Count; j++)
            {
                EntitySystem FromExo = Exo.Systems[j];
                if (FromExo.PrimaryKeyID != this.PrimaryKeyID)
                    continue;

                return Exo;
            }
        }
        return null;
    }
}

/// <summary>
/// Per-system state that changes during play. Each EntitySystem holds one official instance and one
/// AI instance, and IsForAI makes parent lookups use the parent's copy of the same kind.
/// </summary>
public class AIMutableSystemData
{
    public EntitySystem System;
    public bool IsForAI = false;
    public int AmmoSpent = 0;
    /// <summary>
    /// Copied and serialized along with AmmoSpent.
    /// </summary>
    public int IsDisabled = 0; //this is an int so it can countdown, and so we could add up multiple durations of it if desired

    public AIMutableSystemData(EntitySystem System, bool IsForAI)
    {
        this.System = System;
        this.IsForAI = IsForAI;
    }

    /// <summary>
    /// Copies only AmmoSpent and IsDisabled. System and IsForAI of the destination are kept.
    /// </summary>
    public void CopyTo(AIMutableSystemData Dest)
    {
        Dest.AmmoSpent = this.AmmoSpent;
        Dest.IsDisabled = this.IsDisabled;
    }

    /// <summary>
    /// A capacity of -1 gives 0. Otherwise the system-scope bonus is treated as a fraction:
    /// capacity 10 with a bonus of 0.5 gives RoundToInt(10 + 5) = 15.
    /// </summary>
    public int GetEffectiveMaxAmmo()
    {
        int Result = System.TypeData.MaxAmmoCapacity;
        if (Result == -1) //infinite!
            return 0;
        Result = Mathf.RoundToInt(Result + (Result * GetSystemScopeStat(ModuleEffectType.IncreaseAmmoCapacity, Result)));
        return Result;
    }

    /// <summary>
    /// Adds up matching effects from this system's modules, the parent entity's mission effects and
    /// the parent type's inherent effects. If the type names an exo-scope enhancer, the total is
    /// scaled by it. A non-system-scope stat only logs a warning and is still computed.
    /// </summary>
    public float GetSystemScopeStat(ModuleEffectType StatType, float BaseValue)
    {
        ModuleEffectTypeData TypeData = ModuleEffectTypeData.Lookup[(int)StatType];
        //make sure we don't accidentally have a stat that is obviously wrong
        if (!TypeData.IsSystemScopeStat)
            ZenmevelDebugging.ZenmevelDebugLog("Warning! GetSystemSpecificStat called on non-system-scope stat " + TypeData.Type);

        float Result = 0;
        Result += this.GetSumOfAllEffectsOfType(StatType);

        if (System.ParentEntity != null)
        {
            // Mission effects come from the parent's mutable of the same AI flag. Systems on an
            // exo pod, which have no ParentEntity, get none.
            Result += System.ParentEntity.GetMutable(IsForAI).GetSumOfAllMissionEffectsOfType(StatType);
        }

        GameEntityTypeData entityTypeData = System.GetEffectiveParentEntityTypeData();
        if (entityTypeData != null)
        {
            // Inherent effects come from the entity type, or for exo systems from the pod's
            // chassis type.
            Result += entityTypeData.GetSumOfInherentEffectsOfType(StatType);
        }

        if (TypeData.IsEnhancedByThisExoScopeStat != ModuleEffectType.None)
        {
            float TempForBase = GetUnitScopeStatFloat(TypeData.IsEnhancedByThisExoScopeStat);
            // Example: sum 0.3 with an exo stat of 0.5 gives 0.45. When the base also counts and
            // BaseValue is 10, 10 * 0.5 is added for a total of 5.45.
            Result *= 1 + TempForBase;
            if (TypeData.ExoScopeEnhancementAppliesToBaseValueToo)
            {
                Result += (BaseValue * TempForBase);
            }
        }
        return Result;
    }

    /// <summary>
    /// Delegates to the parent entity's mutable of the same AI flag, or else to the parent exo with
    /// a base of 0. Returns 0 when the system has neither.
    /// </summary>
    public float GetUnitScopeStatFloat(ModuleEffectType StatType)
    {
        if (System.ParentEntity != null)
            return System.ParentEntity.GetMutable(IsForAI).GetUnitScopeStatFloat(StatType);
        else
        {
            ExoPod pod = System.GetParentExo();
            if (pod == null)
                return 0;
            return pod.GetUnitScopeStat(StatType, 0);
        }
    }

    /// <summary>
    /// Effective max ammo minus AmmoSpent. Since max comes from current effects, changing modules
    /// changes the remaining count without touching AmmoSpent.
    /// </summary>
    public int CalculateCurrentAmmo()
    {
        int Result = GetEffectiveMaxAmmo();

        Result -= AmmoSpent;

        return Result;
    }

    //base method, without the current ammo/if this was unleashed at that moment in time
    public int GetEffectiveAttackPower()
    {
        // -1 gives 0. Otherwise every step below rounds to int, so rounding builds up in this
        // order.
        int Result = this.System.TypeData.AttackPower;
        if (Result == -1) //infinite!
            return 0;

        // Example: 10 at a level multiplier of 1.5 gives 15. A system stat of 0.2 gives 18, and an
        // exo-wide 0.1 gives 19.8, rounded to 20.
        if (this.System.ParentEntity != null)
            Result = Mathf.RoundToInt(Result * this.System.ParentEntity.TypeData.GetAttackMultiplierForCurrentRobotLevel());

        Result = Mathf.RoundToInt(Result + (Result * GetSystemScopeStat(ModuleEffectType.IncreaseAttackPower, Result)));
        Result = Mathf.RoundToInt(Result + (Result * GetUnitScopeStatFloat(ModuleEffectType.IncreaseAttackPower_ExoWide)));
        // Cumulative effects multiply rather than add. A magnitude of 1.5 turns 20 into 30, and
        // the parent entity's own cumulative effects are applied after that.
        Result = Mathf.RoundToInt(CumulativeMultiplyByEffectsOfType(Result, ModuleEffectType.IncreaseAttackPowerCumulative)); //multiplies...
        if (this.System.ParentEntity != null)
            Result = Mathf.RoundToInt(this.System.ParentEntity.GetMutable(IsForAI).CumulativeMultiplyByEffectsOfType(Result, ModuleEffectType.IncreaseAttackPowerCumulative));
        
        // Applied last, so an Overdrive mission node turns 30 into 300.
        CityMapNode node = World.Instance.FindCityMapNodeByID(World.Instance.MissionFromCityMapNodeID);
        if (node != null && node.TypeData.Type == CityMapNodeType.Overdrive)
            Result *= 10;
        return Result;
    }

    /// <summary>
    /// The bonus is added flat, not as a fraction. The level bonus is based on the unmodified type
    /// range.
    /// </summary>
    public int GetEffectiveAttackRange()
    {
        int Result = this.System.TypeData.AttackRange;
        if (Result == -1) //infinite!
            return 0;

        // Example: range 3 plus a summed stat of 1 gives 4. For an entity parent, the level bonus
        // is then added on top.
        Result = Mathf.RoundToInt(Result + GetSystemScopeStat(ModuleEffectType.IncreaseAttackRange, 0));
        if (this.System != null && this.System.ParentEntity != null)
            Result += this.System.ParentEntity.TypeData.GetAddedRangeForRobotLevel(this.System.TypeData.AttackRange);
        return Result;
    }


    /// <summary>
    /// -1 gives 0. Otherwise base plus base times the area bonus: a distance of 2 with a stat of
    /// 0.5 gives RoundToInt(2 + 1) = 3.
    /// </summary>
    public int GetEffectiveSplashDamageRadius()
    {
        int Result = this.System.TypeData.AreaOfEffect_SplashDamageDistance;
        if (Result == -1)
            return 0;
        float Bonus = Helper_GetBonusSplashDamageDistance();
        Result = Mathf.RoundToInt(Result + Bonus);
        return Result;
    }

    /// <summary>
    /// Checks effects in a fixed priority: Diagonal, then Line, then Radial, then the type default.
    /// Inherent effects of the parent type count as well as modules.
    /// </summary>
    public AOEType GetEffectiveAreaOfEffectType()
    {
        if (GetHasEffectOfType(ModuleEffectType.AOEType_Diagonal, false))
            return AOEType.Diagonal;
        if (GetHasEffectOfType(ModuleEffectType.AOEType_Line, false))
            return AOEType.Line;
        if (GetHasEffectOfType(ModuleEffectType.AOEType_Radial, false))
            return AOEType.Radial;
        return this.System.TypeData.AreaOfEffect_Type;
    }

    /// <summary>
    /// The base distance is also passed as BaseValue, so an exo-scope enhancer that applies to base
    /// values adds to it too.
    /// </summary>
    private float Helper_GetBonusSplashDamageDistance()
    {
        float Result = this.System.TypeData.AreaOfEffect_SplashDamageDistance;
        return Result * this.GetSystemScopeStat(ModuleEffectType.IncreaseAreaOfEffect, Result);
    }

    /// <summary>
    /// Returns 1 for every tile; the tile is not read.
    /// </summary>
    public float GetDamageMultiplierFromRange(WorldMapTile TargetTile)
    {
        return 1f;
    }

    //this is a lot more efficient to do how it is structured, given that basically all stats are basically zero
    public bool GetHasEffectOfType(ModuleEffectType Type, bool OnlyConsiderEfectsFromThisSystem) //NOT CURRENTLY CHECKING PARENT EXO footprint effects, because that is designed to be for *all* systems on a given robot
    {
        // With the flag false, the parent type's inherent effects are checked before this system's
        // modules. Parent mission effects are never checked here.
        if (!OnlyConsiderEfectsFromThisSystem)
        {
            GameEntityTypeData parentTypeData = this.System.GetEffectiveParentEntityTypeData();
            if (parentTypeData != null)
            {
                for (int h = 0; h < parentTypeData.InherentEffects.Count; h++)
                {
                    ModuleEffect Effect = parentTypeData.InherentEffects[h];
                    if (Effect.TypeData.Type != Type)
                        continue;
                    // An effect limited to a system category counts only when it matches this
                    // system's category. None means it applies to every category.
                    if (Effect.AppliesOnlyToSystemCategory != EntitySystemCategory.None && Effect.AppliesOnlyToSystemCategory != this.System.TypeData.Category)
                        continue;
                    return true;
                }
            }
        }

        for (int i = 0; i < this.System.Modules.Count; i++)
        {
            SystemModule Module = this.System.Modules[i];
            if (Module == null)
                continue;
            for (int j = 0; j < Module.Effects.Count; j++)
            {
                ModuleEffect Effect = Module.Effects[j];
                if (Effect.TypeData.Type != Type)
                    continue;
                if (Effect.AppliesOnlyToSystemCategory != EntitySystemCategory.None && Effect.AppliesOnlyToSystemCategory != this.System.TypeData.Category)
                    continue;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds up the magnitudes of matching effects in this system's modules only, with the same
    /// category filter. Returns 0 when there are no matches.
    /// </summary>
    public float GetSumOfAllEffectsOfType(ModuleEffectType Type) //NOT CURRENTLY CHECKING PARENT EXO footprint effects, because that is designed to be for *all* systems on a given robot
    {
        float Result = 0f;
        for (int i = 0; i < this.System.Modules.Count; i++)
        {
            SystemModule Module = this.System.Modules[i];
            if (Module == null)
                continue;
            for (int j = 0; j < Module.Effects.Count; j++)
            {
                ModuleEffect Effect = Module.Effects[j];
                if (Effect.TypeData.Type != Type)
                    continue;
                if (Effect.AppliesOnlyToSystemCategory != EntitySystemCategory.None && Effect.AppliesOnlyToSystemCategory != this.System.TypeData.Category)
                    continue;
                Result += Effect.Magnitude;
            }
        }
        return Result;
    }

    /// <summary>
    /// Multiplies the base by each matching magnitude in turn. With no match the base comes back
    /// unchanged, and a magnitude of 0 makes the result 0.
    /// </summary>
    public float CumulativeMultiplyByEffectsOfType(float BaseAmount, ModuleEffectType Type) //NOT CURRENTLY CHECKING PARENT EXO footprint effects, because that is designed to be for *all* systems on a given robot
    {
        float Result = BaseAmount;
        for (int i = 0; i < this.System.Modules.Count; i++)
        {
            SystemModule Module = this.System.Modules[i];
            if (Module == null)
                continue;
            for (int j = 0; j < Module.Effects.Count; j++)
            {
                ModuleEffect Effect = Module.Effects[j];
                if (Effect.TypeData.Type != Type)
                    continue;
                if (Effect.AppliesOnlyToSystemCategory != EntitySystemCategory.None && Effect.AppliesOnlyToSystemCategory != this.System.TypeData.Category)
                    continue;
                Result *= Effect.Magnitude;
            }
        }
        return Result;
    }
}

/// <summary>
/// Describes one slot: the system type placed there by default and the categories it accepts.
/// </summary>
public class EntitySystemSlot
{
    public readonly EntitySystemCategory[] EligibleSystemCategories = null;
    public readonly EntitySystemType DefaultSystemType = EntitySystemType.None;


    /// <summary>
    /// When no categories are passed, params gives an empty array, not null.
    /// </summary>
    public EntitySystemSlot(EntitySystemType DefaultSystemType, params EntitySystemCategory[] EligibleCategories)
    {
        this.DefaultSystemType = DefaultSystemType;
        EligibleSystemCategories = EligibleCategories;
    }
}
