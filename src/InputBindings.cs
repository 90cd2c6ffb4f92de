/*
 * Builds and runs the player's input bindings, one InputKeyBinding per KeyBind held in the
 * Bindings dictionary. CreateDefaultInputBindings fills every bind, and ReassignBinding or the
 * remapping path later rewrites its slots. Each CheckKeys call reads the static
 * ActiveInputContexts table and handles mouse, joystick and axis inputs at once. It gathers held
 * keyboard bindings into a shared static list, drops those outranked by a binding with more
 * modifiers on the same key, and passes the rest to Fire. While CurrentMapping is set, CheckKeys
 * goes to CheckForKeyToMap instead, and nothing fires until the edit window ends the remapping.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's key bindings: for every KeyBind, the keys, mouse button, joystick button or axis
/// that fire it, saved with the settings (GameSettings writes and reads them). CheckKeys runs once
/// per frame: each binding whose input is held fires its KeyBind through Game.LogKeyDown, and on
/// the frame of the press through Game.OnKeyDownFirst too. While CurrentMapping is set (the edit
/// window is waiting for a key), the next press is assigned to that binding instead.
/// </summary>
public class InputBindings
{
    /// <summary>
    /// What fires one KeyBind. Keyboard keys count only while both modifier keys that are set are
    /// held too.
    /// </summary>
    public class InputKeyBinding
    {
        /// <summary>
        /// Matches the dictionary key in Bindings, because Add stores each binding under its own
        /// Bind; Fire reports this value to Game.
        /// </summary>
        public KeyBind Bind;
        /// <summary>
        /// Index into ActiveInputContexts; CheckKeys skips the whole binding, every input kind
        /// included, while this context is inactive.
        /// </summary>
        public InputContext InputContext;
        /// <summary>
        /// Either keyboard slot fires the bind; KeyCode.None marks an empty slot.
        /// </summary>
        public KeyCode KeyboardKey1 = KeyCode.None;
        public KeyCode KeyboardKey2 = KeyCode.None;
        /// <summary>
        /// Unset modifier slots are ignored; set ones must all be held, and their number decides
        /// which binding wins a shared key.
        /// </summary>
        public KeyCode KeyboardModifierKey1 = KeyCode.None;
        public KeyCode KeyboardModifierKey2 = KeyCode.None;
        /// <summary>
        /// Checked only when no keyboard key of this binding is held; ReassignBinding clears it for
        /// bindings with PreventMouseBinding.
        /// </summary>
        public KeyCode MouseKey = KeyCode.None;
        public KeyCode JoystickKey = KeyCode.None;
        /// <summary>
        /// Index into CustomAxisInternalData.Lookup for reading and CustomAxisData.Lookup for its
        /// display name.
        /// </summary>
        public CustomAxis Axis = CustomAxis.None;
        /// <summary>
        /// The axis must be pushed further than this times 0.05 to count.
        /// </summary>
        public int AxisNoiseCancelingIndex = 5;
        public bool PreventMouseBinding = false;
        public bool PreventNonMouseBinding = false;

        /// <summary>
        /// All input slots start as None, so a new binding fires on nothing until keys are set.
        /// </summary>
        public InputKeyBinding( KeyBind Bind, InputContext InputContext )
        {
            this.Bind = Bind;
            this.InputContext = InputContext;
        }

        /// <summary>
        /// Gives 0, 1 or 2. CheckKeys uses it to rank bindings that share a held key.
        /// </summary>
        public int ModifierCount
        {
            get
            {
                int count = 0;
                if ( KeyboardModifierKey1 != KeyCode.None )
                    count++;
                if ( KeyboardModifierKey2 != KeyCode.None )
                    count++;
                return count;
            }
        }

        /// <summary>
        /// Only requires the set modifiers to be down and never requires other keys to be up. So a
        /// plain S binding also matches while LeftControl is held, which is why CheckKeys needs its
        /// suppression pass.
        /// </summary>
        private bool GetAreModifiersHeld()
        {
            if ( KeyboardModifierKey1 != KeyCode.None && !Input.GetKey( KeyboardModifierKey1 ) )
                return false;
            if ( KeyboardModifierKey2 != KeyCode.None && !Input.GetKey( KeyboardModifierKey2 ) )
                return false;
            return true;
        }

        /// <summary>
        /// The keyboard key of this binding that is held with its modifiers, or None.
        /// </summary>
        public KeyCode GetHeldKeyboardKey()
        {
            // Without the modifiers, neither key counts, even if held.
            if ( !GetAreModifiersHeld() )
                return KeyCode.None;
            // When both keys are held, KeyboardKey1 is reported, and CheckKeys later uses it for
            // the first-press test.
            if ( KeyboardKey1 != KeyCode.None && Input.GetKey( KeyboardKey1 ) )
                return KeyboardKey1;
            if ( KeyboardKey2 != KeyCode.None && Input.GetKey( KeyboardKey2 ) )
                return KeyboardKey2;
            return KeyCode.None;
        }

        /// <summary>
        /// IncludeModifiers puts the modifier keys in front ("LeftShift+S"). IsForMouse describes
        /// only the mouse button. Otherwise the keyboard key is described (the alternate key for
        /// SecondaryKeyboardDisplay); when no key is set, IncludeJoystick falls back to the joystick
        /// button or axis, and then the mouse button is given. An unbound binding gives "".
        /// </summary>
        public string GetHumanReadableDescription( bool IncludeModifiers, bool IsForMouse, BindingDisplayPurpose Purpose, bool IncludeJoystick, ResponseType ResponseType )
        {
            // The mouse paths never add modifiers or fall back to keyboard or joystick text.
            if ( IsForMouse || Purpose == BindingDisplayPurpose.AbilityBarMouseBind )
                return MouseKey == KeyCode.None ? "" : GetKeyCodeText( MouseKey );

            // Primary display prefers KeyboardKey1 and falls back to KeyboardKey2. For example,
            // SmoothZoomIn with Equals and KeypadPlus shows "Equals" as primary and "KeypadPlus"
            // as secondary.
            KeyCode key = Purpose == BindingDisplayPurpose.SecondaryKeyboardDisplay ? KeyboardKey2 : KeyboardKey1;
            if ( key == KeyCode.None && Purpose != BindingDisplayPurpose.SecondaryKeyboardDisplay )
                key = KeyboardKey2;
            if ( key != KeyCode.None )
            {
                string text = GetKeyCodeText( key );
                // Modifier 2 is prepended first, so modifier 1 ends up leftmost. LeftControl as
                // modifier 1 and LeftShift as modifier 2 on S gives "LeftControl+LeftShift+S".
                if ( IncludeModifiers )
                {
                    if ( KeyboardModifierKey2 != KeyCode.None )
                        text = GetKeyCodeText( KeyboardModifierKey2 ) + "+" + text;
                    if ( KeyboardModifierKey1 != KeyCode.None )
                        text = GetKeyCodeText( KeyboardModifierKey1 ) + "+" + text;
                }
                return text;
            }

            // An empty second slot shows "" instead of falling back to joystick or mouse text.
            if ( Purpose == BindingDisplayPurpose.SecondaryKeyboardDisplay )
                return "";
            if ( IncludeJoystick )
            {
                if ( JoystickKey != KeyCode.None )
                    return GetKeyCodeText( JoystickKey );
                // The null check keeps an axis without display data from throwing; the binding
                // then falls through to the mouse text.
                if ( Axis != CustomAxis.None && CustomAxisData.Lookup[(int)Axis] != null )
                    return CustomAxisData.Lookup[(int)Axis].GetName( ResponseType );
            }
            // A binding with only a mouse button is described by that.
            return MouseKey == KeyCode.None ? "" : GetKeyCodeText( MouseKey );
        }
    }

    /// <summary>
    /// Indexed by InputContext; Game sets these each frame before CheckKeys, and only bindings in
    /// an active context fire.
    /// </summary>
    public static bool[] ActiveInputContexts = new bool[(int)InputContext.Length];

    /// <summary>
    /// Static and reused: CheckKeys clears it at the start of each non-remapping call, so it holds
    /// only the current call's held keyboard bindings.
    /// </summary>
    public static List<InputKeyBinding> CheckKeys_keyboardBindingsToFire = new List<InputKeyBinding>();
    /// <summary>
    /// Bindings held this call whose key is also held for a binding with more modifiers (for
    /// example S is suppressed while LeftControl+S fires).
    /// </summary>
    public static List<KeyBind> CheckKeys_keyBindsSuppressedByOverridingSpecificityOrContextBindingThisCall = new List<KeyBind>();
    /// <summary>
    /// The binds given new inputs by ReassignBinding since the list was last cleared.
    /// </summary>
    public static List<KeyBind> tempReassignBindingBuffer = new List<KeyBind>();

    /// <summary>
    /// Every KeyCode value in enum order; CheckForKeyToMap scans it, and the first matching pressed
    /// key wins.
    /// </summary>
    private static readonly KeyCode[] allKeyCodes = (KeyCode[])Enum.GetValues( typeof( KeyCode ) );

    /// <summary>
    /// After CreateDefaultInputBindings, it holds an entry for every KeyBind between None and
    /// Length, exclusive.
    /// </summary>
    public Dictionary<KeyBind, InputKeyBinding> Bindings = new Dictionary<KeyBind, InputKeyBinding>();

    /// <summary>
    /// The binding waiting for a new input (from EditInputBindingWindow), and which of its slots
    /// gets it; null when nothing is being remapped.
    /// </summary>
    public InputKeyBinding CurrentMapping = null;
    /// <summary>
    /// Selects the slot of CurrentMapping that CheckForKeyToMap fills and which input kinds it
    /// accepts.
    /// </summary>
    public KeyBindMappingType CurrentMappingType = KeyBindMappingType.None;

    #region defaults
    /// <summary>
    /// Adding the same bind twice keeps the later entry, because Add overwrites by key.
    /// </summary>
    public static InputBindings CreateDefaultInputBindings()
    {
        InputBindings bindings = new InputBindings();
        bindings.Add( KeyBind.TakeScreenshot, InputContext.UtilityAnytime, KeyCode.F12 );
        bindings.Add( KeyBind.MarkAllLocalMessagesAsNew, InputContext.UtilityAnytime, KeyCode.M );
        bindings.Add( KeyBind.Debug, InputContext.UtilityAnytime, KeyCode.F3 );
        bindings.Add( KeyBind.DebugNetwork, InputContext.UtilityAnytime, KeyCode.F4 );
        bindings.Add( KeyBind.StartStopPerFrameDebugger, InputContext.UtilityAnytime, KeyCode.None );
        bindings.Add( KeyBind.NextFrameInPerFrameDebugger, InputContext.UtilityAnytime, KeyCode.None );
        bindings.Add( KeyBind.Ingame_MoveExoLeft, InputContext.InGame, KeyCode.A );
        bindings.Add( KeyBind.Ingame_MoveExoRight, InputContext.InGame, KeyCode.D );
        bindings.Add( KeyBind.Ingame_MoveExoDown, InputContext.InGame, KeyCode.S );
        bindings.Add( KeyBind.Ingame_MoveExoUp, InputContext.InGame, KeyCode.W );
        bindings.Add( KeyBind.HoldToSeeAttackRangesAndGroundFire, InputContext.InGame, KeyCode.LeftShift, KeyCode.RightShift );
        bindings.Add( KeyBind.HoldToSeeEnemyAttackRanges, InputContext.InGame, KeyCode.R );
        bindings.Add( KeyBind.SmoothZoomIn, InputContext.InGame, KeyCode.Equals, KeyCode.KeypadPlus );
        bindings.Add( KeyBind.SmoothZoomOut, InputContext.InGame, KeyCode.Minus, KeyCode.KeypadMinus );
        bindings.Add( KeyBind.Ingame_MoveViewportLeft_UKB1, InputContext.UtilityAnytime, KeyCode.LeftArrow );
        bindings.Add( KeyBind.Ingame_MoveViewportRight_UKB1, InputContext.UtilityAnytime, KeyCode.RightArrow );
        bindings.Add( KeyBind.Ingame_MoveViewportDown_UKB1, InputContext.UtilityAnytime, KeyCode.DownArrow );
        bindings.Add( KeyBind.Ingame_MoveViewportUp_UKB1, InputContext.UtilityAnytime, KeyCode.UpArrow );
        // Add returns the new binding, so the mouse button is set in place. No keyboard key is
        // set, so by default only Mouse2 fires this bind.
        bindings.Add( KeyBind.HoldToPanViaMouse, InputContext.InGame, KeyCode.None ).MouseKey = KeyCode.Mouse2;
        bindings.Bindings[KeyBind.HoldToPanViaMouse].PreventNonMouseBinding = true;
        bindings.Add( KeyBind.Ingame_ConfirmOrAction2_UKB1, InputContext.UtilityAnytime, KeyCode.Return, KeyCode.KeypadEnter );
        bindings.Add( KeyBind.CenterOnExo, InputContext.InGame, KeyCode.C );
        bindings.Add( KeyBind.WaitOneTurn, InputContext.InGame, KeyCode.Space );
        bindings.Add( KeyBind.OpenMenuSlashCancel, InputContext.UtilityAnytime, KeyCode.Escape );
        bindings.Add( KeyBind.OpenChatPopup_UKB3, InputContext.InGameOrOnMultiplayerServer, KeyCode.T );
        bindings.Add( KeyBind.DebugReloadLanguageFiles, InputContext.UtilityAnytime, KeyCode.None );
        bindings.Add( KeyBind.OpenDebugMenu, InputContext.UtilityAnytime, KeyCode.BackQuote );
        // With this flag, ReassignBinding always stores None as its mouse button.
        bindings.Add( KeyBind.SwapLeftAndRightMouseButtons, InputContext.UtilityAnytime, KeyCode.None ).PreventMouseBinding = true;
        bindings.Add( KeyBind.DebugDoMemoryProfilingSample, InputContext.UtilityAnytime, KeyCode.None );
        bindings.Add( KeyBind.Shift, InputContext.UtilityAnytime, KeyCode.LeftShift, KeyCode.RightShift );
        bindings.Add( KeyBind.SwitchToExo_1_UKB1, InputContext.InGame, KeyCode.F1 );
        bindings.Add( KeyBind.SwitchToExo_2_UKB1, InputContext.InGame, KeyCode.F2 );
        bindings.Add( KeyBind.SwitchToExo_3_UKB1, InputContext.InGame, KeyCode.F5 );
        bindings.Add( KeyBind.SwitchToExo_4_UKB1, InputContext.InGame, KeyCode.F6 );
        bindings.Add( KeyBind.SwitchToRingMenuItem_WeaponSystem1_UKB1, InputContext.InGame, KeyCode.Alpha1 );
        bindings.Add( KeyBind.SwitchToRingMenuItem_WeaponSystem2_UKB1, InputContext.InGame, KeyCode.Alpha2 );
        bindings.Add( KeyBind.SwitchToRingMenuItem_WeaponSystem3, InputContext.InGame, KeyCode.Alpha3 );
        bindings.Add( KeyBind.Debug_RegenerateGameAndMission, InputContext.UtilityAnytime, KeyCode.None );
        bindings.Add( KeyBind.DebugReloadParticlePatterns, InputContext.UtilityAnytime, KeyCode.None );
        bindings.Add( KeyBind.SwitchToRingMenuItem_WeaponSystem4, InputContext.InGame, KeyCode.Alpha4 );
        bindings.Add( KeyBind.SwitchToRingMenuItem_WeaponSystem5, InputContext.InGame, KeyCode.Alpha5 );
        bindings.Add( KeyBind.Whistle, InputContext.InGame, KeyCode.None );
        bindings.Add( KeyBind.ToggleStealth, InputContext.InGame, KeyCode.None );
        bindings.Add( KeyBind.DoHacking, InputContext.InGame, KeyCode.None );
        bindings.Add( KeyBind.Virus, InputContext.InGame, KeyCode.None );
        bindings.Add( KeyBind.DeploySentryTurret, InputContext.InGame, KeyCode.None );
        bindings.Add( KeyBind.DeployMine, InputContext.InGame, KeyCode.None );
        bindings.Add( KeyBind.SelfDestruct, InputContext.InGame, KeyCode.None );
        bindings.Add( KeyBind.CycleExoForward, InputContext.InGame, KeyCode.Tab );
        bindings.Add( KeyBind.CycleExoBackward, InputContext.InGame, KeyCode.None );
        bindings.Add( KeyBind.CycleWeaponForward, InputContext.InGame, KeyCode.E );
        bindings.Add( KeyBind.CycleWeaponBackward, InputContext.InGame, KeyCode.Q );
        bindings.Add( KeyBind.LayawayModifier, InputContext.InGame, KeyCode.LeftAlt, KeyCode.RightAlt );
        bindings.Add( KeyBind.HoldToSkipAnimationOfEnemyMoves, InputContext.InGame, KeyCode.LeftControl, KeyCode.RightControl );
        bindings.Add( KeyBind.DebugClearGraphicalEffects, InputContext.UtilityAnytime, KeyCode.None );
        // The arrow keys both pan the view while held (Pan_) and, on each press, navigate a window
        // that takes the keyboard or turn the selected unit (Ingame_MoveViewport).
        bindings.Add( KeyBind.Pan_Up, InputContext.InGame, KeyCode.UpArrow );
        bindings.Add( KeyBind.Pan_Down, InputContext.InGame, KeyCode.DownArrow );
        bindings.Add( KeyBind.Pan_Left, InputContext.InGame, KeyCode.LeftArrow );
        bindings.Add( KeyBind.Pan_Right, InputContext.InGame, KeyCode.RightArrow );
        // LeftShift also belongs to HoldToSeeAttackRangesAndGroundFire and Shift. All three have
        // zero modifiers, so none suppresses another and all fire together.
        bindings.Add( KeyBind.Ingame_SpeedUp, InputContext.InGame, KeyCode.LeftShift, KeyCode.RightShift );
        // Any bind without a default above still gets an (unbound) entry, so every bind can be edited.
        for ( KeyBind bind = KeyBind.None + 1; bind < KeyBind.Length; bind++ )
        {
            if ( !bindings.Bindings.ContainsKey( bind ) )
                bindings.Add( bind, InputContext.InGame, KeyCode.None );
        }
        return bindings;
    }

    private InputKeyBinding Add( KeyBind Bind, InputContext Context, KeyCode Key1 )
    {
        return Add( Bind, Context, Key1, KeyCode.None );
    }

    /// <summary>
    /// Replaces any earlier binding for the bind. All other slots keep their defaults of None, no
    /// modifiers and noise index 5.
    /// </summary>
    private InputKeyBinding Add( KeyBind Bind, InputContext Context, KeyCode Key1, KeyCode Key2 )
    {
        InputKeyBinding binding = new InputKeyBinding( Bind, Context );
        binding.KeyboardKey1 = Key1;
        binding.KeyboardKey2 = Key2;
        Bindings[Bind] = binding;
        return binding;
    }
    #endregion

    /// <summary>
    /// Overwrites every slot at once, so a caller that passes None for a slot clears it. An unknown
    /// bind or a null entry leaves everything unchanged and records nothing.
    /// </summary>
    public void ReassignBinding( KeyBind Bind, KeyCode Key1, KeyCode Key2, KeyCode ModifierKey1, KeyCode ModifierKey2, KeyCode MouseKey, KeyCode JoystickKey,
        CustomAxis Axis, int AxisNoiseCancelingIndex )
    {
        InputKeyBinding binding;
        if ( !Bindings.TryGetValue( Bind, out binding ) || binding == null )
            return;
        binding.KeyboardKey1 = Key1;
        binding.KeyboardKey2 = Key2;
        binding.KeyboardModifierKey1 = ModifierKey1;
        binding.KeyboardModifierKey2 = ModifierKey2;
        binding.MouseKey = binding.PreventMouseBinding ? KeyCode.None : MouseKey;
        binding.JoystickKey = JoystickKey;
        binding.Axis = Axis;
        binding.AxisNoiseCancelingIndex = AxisNoiseCancelingIndex;
        // Appended on each call and never cleared here, so the same bind can appear more than
        // once.
        tempReassignBindingBuffer.Add( Bind );
    }

    public CustomAxis GetCustomAxisForBinding( KeyBind Bind )
    {
        // Missing or null bindings read as no axis.
        InputKeyBinding binding;
        if ( !Bindings.TryGetValue( Bind, out binding ) || binding == null )
            return CustomAxis.None;
        return binding.Axis;
    }

    public int GetCustomAxisNoiseCancelingIndexForBinding( KeyBind Bind )
    {
        InputKeyBinding binding;
        // Missing or null bindings give 5, the same default as the field, which means a 0.25
        // threshold.
        if ( !Bindings.TryGetValue( Bind, out binding ) || binding == null )
            return 5;
        return binding.AxisNoiseCancelingIndex;
    }

    /// <summary>
    /// The text shown for a key: digits for the number row, "Unbound" for None, else the key's
    /// engine name.
    /// </summary>
    public static string GetKeyCodeText( KeyCode Key )
    {
        // Goes through Language so the unbound text follows the current language.
        if ( Key == KeyCode.None )
            return Language.Current.GetValue( "Unbound" );
        // Number-row keys are consecutive, so KeyCode.Alpha3 minus KeyCode.Alpha0 gives 3 and
        // shows "3" instead of "Alpha3".
        if ( Key >= KeyCode.Alpha0 && Key <= KeyCode.Alpha9 )
            return ( (int)( Key - KeyCode.Alpha0 ) ).ToString();
        return Key.ToString();
    }

    /// <summary>
    /// Remapping takes over the whole call, so no bind fires while the edit window waits for a key.
    /// </summary>
    public void CheckKeys()
    {
        if ( CurrentMapping != null )
        {
            CheckForKeyToMap();
            return;
        }

        CheckKeys_keyboardBindingsToFire.Clear();
        CheckKeys_keyBindsSuppressedByOverridingSpecificityOrContextBindingThisCall.Clear();

        // Each binding uses at most one input kind per call, in this order: held keyboard key,
        // mouse button, joystick button, then axis.
        foreach ( InputKeyBinding binding in Bindings.Values )
        {
            if ( binding == null || !ActiveInputContexts[(int)binding.InputContext] )
                continue;

            KeyCode heldKey = binding.GetHeldKeyboardKey();
            if ( heldKey != KeyCode.None )
            {
                // The key is marked active even if this binding is later suppressed by a more
                // specific one.
                Game.Instance.ActiveKeyboardKeyCodes[(int)heldKey] = true;
                CheckKeys_keyboardBindingsToFire.Add( binding );
            }
            else if ( binding.MouseKey != KeyCode.None && Input.GetKey( binding.MouseKey ) )
                Fire( binding, InputSource.Mouse, 1f, Input.GetKeyDown( binding.MouseKey ) );
            else if ( binding.JoystickKey != KeyCode.None && Input.GetKey( binding.JoystickKey ) )
                Fire( binding, InputSource.Gamepad, 1f, Input.GetKeyDown( binding.JoystickKey ) );
            else if ( binding.Axis != CustomAxis.None )
            {
                // GetPositiveMagnitude is used here only as a size compared with the threshold and
                // passed on to LogKeyDown.
                float magnitude = CustomAxisInternalData.Lookup[(int)binding.Axis].GetPositiveMagnitude();
                // The threshold is index times 0.05. The default 5 needs more than 0.25, and an
                // index of 10 needs more than 0.5.
                if ( magnitude > binding.AxisNoiseCancelingIndex * 0.05f )
                {
                    // Scroll wheel axes are reported as mouse input; all other axes count as
                    // gamepad.
                    InputSource source = binding.Axis == CustomAxis.ScrollwheelUp || binding.Axis == CustomAxis.ScrollwheelDown ? InputSource.Mouse : InputSource.Gamepad;
                    // Axes have no key-down event, so a first press is when Game logged no source
                    // for this bind on the previous step.
                    Fire( binding, source, magnitude, Game.Instance.KeyBindsActiveLastStep[(int)binding.Bind] == InputSource.None );
                }
            }
        }

        // A held key fires only the most specific of the bindings it belongs to.
        for ( int i = 0; i < CheckKeys_keyboardBindingsToFire.Count; i++ )
        {
            // The held key is read again, and a binding with both keys held again reports
            // KeyboardKey1.
            InputKeyBinding binding = CheckKeys_keyboardBindingsToFire[i];
            KeyCode heldKey = binding.GetHeldKeyboardKey();
            for ( int j = 0; j < CheckKeys_keyboardBindingsToFire.Count; j++ )
            {
                InputKeyBinding other = CheckKeys_keyboardBindingsToFire[j];
                // For example, S with no modifiers and LeftControl+S with one: both match while
                // Control and S are held, so the S bind is suppressed. Equal modifier counts never
                // suppress each other.
                if ( other.ModifierCount > binding.ModifierCount && other.GetHeldKeyboardKey() == heldKey )
                {
                    CheckKeys_keyBindsSuppressedByOverridingSpecificityOrContextBindingThisCall.Add( binding.Bind );
                    break;
                }
            }
        }

        for ( int i = 0; i < CheckKeys_keyboardBindingsToFire.Count; i++ )
        {
            InputKeyBinding binding = CheckKeys_keyboardBindingsToFire[i];
            // Suppression is recorded by KeyBind, so every entry with that bind is skipped.
            if ( CheckKeys_keyBindsSuppressedByOverridingSpecificityOrContextBindingThisCall.Contains( binding.Bind ) )
                continue;
            // Only the key that GetHeldKeyboardKey returns is tested for a fresh press.
            Fire( binding, InputSource.Keyboard, 1f, Input.GetKeyDown( binding.GetHeldKeyboardKey() ) );
        }
    }

    /// <summary>
    /// LogKeyDown runs on every call while the input is held; OnKeyDownFirst runs only when
    /// IsFirstPress is true.
    /// </summary>
    private static void Fire( InputKeyBinding Binding, InputSource Source, float PositiveMagnitude, bool IsFirstPress )
    {
        Game.Instance.LogKeyDown( Binding.Bind, Source, PositiveMagnitude );
        if ( IsFirstPress )
            Game.Instance.OnKeyDownFirst( Binding.Bind, Source );
    }

    /// <summary>
    /// Gives the first input of the kind CurrentMappingType asks for that is pressed this frame to
    /// CurrentMapping, then ends the remapping in the edit window.
    /// </summary>
    private void CheckForKeyToMap()
    {
        // Checks only keys pressed this frame, so keys already held when remapping began are
        // ignored.
        for ( int i = 0; i < allKeyCodes.Length; i++ )
        {
            KeyCode key = allKeyCodes[i];
            if ( key == KeyCode.None || !Input.GetKeyDown( key ) )
                continue;
            // Mouse0 to Mouse6 count as mouse, and every KeyCode from JoystickButton0 upward
            // counts as joystick. Everything else is keyboard.
            bool isMouse = key >= KeyCode.Mouse0 && key <= KeyCode.Mouse6;
            // The continue statements inside the switch skip to the next key, so a key of the
            // wrong kind leaves the mapping open.
            bool isJoystick = key >= KeyCode.JoystickButton0;
            switch ( CurrentMappingType )
            {
                // The keyboard slots, modifiers included, accept only non-mouse, non-joystick
                // keys; any such key may become a modifier.
                case KeyBindMappingType.Keyboard1:
                    if ( isMouse || isJoystick )
                        continue;
                    CurrentMapping.KeyboardKey1 = key;
                    break;
                case KeyBindMappingType.Keyboard2:
                    if ( isMouse || isJoystick )
                        continue;
                    CurrentMapping.KeyboardKey2 = key;
                    break;
                case KeyBindMappingType.KeyboardModifier1:
                    if ( isMouse || isJoystick )
                        continue;
                    CurrentMapping.KeyboardModifierKey1 = key;
                    break;
                case KeyBindMappingType.KeyboardModifier2:
                    if ( isMouse || isJoystick )
                        continue;
                    CurrentMapping.KeyboardModifierKey2 = key;
                    break;
                case KeyBindMappingType.Mouse:
                    if ( !isMouse )
                        continue;
                    CurrentMapping.MouseKey = key;
                    break;
                // A joystick button clears the axis and an axis clears the button, so this binding
                // keeps one of the two.
                case KeyBindMappingType.JoystickOrAxis:
                    if ( !isJoystick )
                        continue;
                    CurrentMapping.JoystickKey = key;
                    CurrentMapping.Axis = CustomAxis.None;
                    break;
                // With no mapping type, no key is ever accepted, and remapping stays open.
                default:
                    continue;
            }
            // Only one key is taken per call; the return keeps later pressed keys from overwriting
            // it.
            EditInputBindingWindow.Instance.FinishMappingSelection();
            return;
        }

        // Axes are tried only when no joystick button was pressed this frame.
        if ( CurrentMappingType == KeyBindMappingType.JoystickOrAxis )
        {
            for ( CustomAxis axis = CustomAxis.Left; axis < CustomAxis.Length; axis++ )
            {
                // Scroll wheel axes cannot be picked here, so remapping never assigns them to a
                // binding.
                if ( axis == CustomAxis.ScrollwheelUp || axis == CustomAxis.ScrollwheelDown )
                    continue;
                // A fixed 0.5 push is needed to pick an axis, whatever the binding's noise index;
                // the first qualifying axis in enum order is taken.
                if ( CustomAxisInternalData.Lookup[(int)axis].GetPositiveMagnitude() < 0.5f )
                    continue;
                CurrentMapping.Axis = axis;
                CurrentMapping.JoystickKey = KeyCode.None;
                EditInputBindingWindow.Instance.FinishMappingSelection();
                return;
            }
        }
    }
}
