namespace Informatik3.Model
{
    /// <summary>
    /// A map tile with a position and type queries. Of these, only isWalkable feeds the walkability
    /// grid that PathfindingDLL passes to the native pathfinder.
    /// </summary>
    public interface IMapcell : IPositionable
    {
        /// <summary>
        /// Checks if the mapcell is walkable.
        /// </summary>
        /// <returns>True if the tile is a walkable mapcell.</returns>
        bool isWalkable();

        /// <summary>
        /// Checks if the mapcell is a wall.
        /// </summary>
        /// <returns>True if the tile is a wall-mapcell.</returns>
        bool isWall();

        /// <summary>
        /// Checks if the mapcell is a forest.
        /// </summary>
        /// <returns>True if the tile is a forest-mapcell.</returns>
        bool isForest();

        /// <summary>
        /// Checks if the mapcell is water.
        /// </summary>
        /// <returns>True if the tile is a water-mapcell.</returns>
        bool isWater();

        /// <summary>
        /// Checks if the mapcell is huntable.
        /// </summary>
        /// <returns>True if the tile is a huntable-mapcell.</returns>
        bool isHuntable();
    }
}
