/*
 * Declares four named directions (left, right, up and down) for slide movement.
 */
namespace Assets._Scripts.Infrastructure.Screen
{
    public enum SlideDirection
    {
        Left,
        Right,
        Up,
        Down
    }
}
