/// <summary>
/// Four UV use modes; an unset field of this type reads as None.
/// </summary>
public enum UVUseType {
		None,
		Basic,
		ExtendedTiled,
		ExtendedStretched
	}
