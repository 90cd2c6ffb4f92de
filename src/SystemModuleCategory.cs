/*
 * Flags set of module categories; bits combine, for example Weapons | Shields is 9.
 */
using System;

[Flags]
public enum SystemModuleCategory {
    None = 0,

    Weapons = 1,
    AreaOfEffectWeapons = 2,
    Propulsion = 4,
    Shields = 8,
    Computer = 16,
    Reactor = 32,
    EnergyWeapons = 64,
    ProjectileWeapons = 128,

    Length = 256
}
