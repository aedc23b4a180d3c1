// Stand-in for the ProGrids plugin's enums (Axis, SnapUnit).
namespace ProGrids
{
    public enum Axis
    {
        X,
        Y,
        Z,
        NegX,
        NegY,
        NegZ
    }

    public enum SnapUnit
    {
        Meter,
        Centimeter,
        Millimeter,
        Inch,
        Foot,
        Yard,
        Parsec
    }
}
