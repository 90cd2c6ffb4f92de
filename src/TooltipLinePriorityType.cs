/// <summary>
/// Two priority kinds for a tooltip line; Normal is the zero default.
/// </summary>
public enum TooltipLinePriorityType
	{
		Normal,
		DropdownItem
	}
