/// <summary>
/// Marks an object as a touch control.
/// </summary>
public interface IControl
{
}
