/// <summary>
/// Border piece type that adds nothing to AbstractShape.
/// </summary>
public class BorderShape: AbstractShape{}
