/// <summary>
/// Lists ways to anchor a tooltip; None is the zero default value.
/// </summary>
public enum TooltipAnchoringType {
    None,
    Up,
    RightEdgeOfTheScreenCenteredVertically,
    Right
}
