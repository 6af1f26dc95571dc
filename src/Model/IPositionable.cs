namespace Informatik3.Model
{
    /// <summary>
    /// Grid coordinates; the pathfinding code and Pathwalker treat x as the column and y as the
    /// row.
    /// </summary>
    public interface IPositionable
    {
        /// <summary>
        /// Returns the X position of the IPositionable object. 
        /// </summary>
        /// <returns>The X position value.</returns>
        int getXPosition();
        /// <summary>
        /// Returns the Y position of the IPositionable object. 
        /// </summary>
        /// <returns>The Y position value.</returns>
        int getYPosition();
    }
}
