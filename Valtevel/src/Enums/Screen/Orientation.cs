/*
 * Names the two screen orientations, portrait and landscape.
 */
namespace Valtevel.Enums.Screen
{
    public enum Orientation
    {
        Portrait,
        Landscape
    }
}
