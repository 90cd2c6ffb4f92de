using System;

/// <summary>
/// Marks a field that holds display-only data (images, animators, effect profiles) and so has no
/// part in the simulation.
/// </summary>
[AttributeUsage( AttributeTargets.Field )]
public class NonSimAttribute : Attribute
{
}
