// Stand-in for the TextGizmo editor helper: an editor gizmo label; there is no scene view, so it draws nothing.
using UnityEngine;

public static class TextGizmo
{
    public static void Draw(Vector3 position, string text)
    {
    }
}
