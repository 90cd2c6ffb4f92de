/*
 * Ways to compare system modules; None is the default and Length is 5.
 */
using System;

public enum SystemModuleComparisonType {
    None,

    Normal,
    Type,
    Power,
    EffectMagnitude,

    Length
}
