// Stand-in for the Polybrush plugin's enums (z_BrushMirror, z_Direction).
using System;

namespace Polybrush
{
    [Flags]
    public enum z_BrushMirror
    {
        X = 1,
        Y = 2,
        Z = 4
    }

    public enum z_Direction
    {
        Up,
        Right,
        Forward
    }
}
