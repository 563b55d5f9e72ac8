/*
 * Four screen directions, with left and right before up and down.
 */
namespace Rentaza
{
    public enum Direction
    {
        left = 0,
        right = 1,
        up = 2,
        down = 3
    }
}
