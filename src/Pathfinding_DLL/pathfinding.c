/*
 * Pathfinding_DLL: shortest paths on the game's map for Informatik3.Pathfinding.PathfindingDLL.
 * The map holds mapw*maph cells row after row (index = y*mapw + x), 1 walkable and 0 not;
 * a step goes to one of the four neighbours. Breadth-first search finds a shortest path.
 */
#include <stdlib.h>

/*
 * Returns a new array of plength ints: the cell indices of a shortest path from `to` back to
 * the first step after `from` (`from` not included), the rest -1. NULL when `from` or `to` is
 * outside the map or not walkable, or `to` cannot be reached. Free it with freeArray.
 */
int* findPath(int from, int to, int* map, int mapw, int maph, int plength)
{
    int size = mapw * maph;
    if (mapw <= 0 || maph <= 0 || from < 0 || from >= size || to < 0 || to >= size
        || !map[from] || !map[to] || plength < 0)
    {
        return NULL;
    }
    int* previous = malloc(size * sizeof(int));
    int* queue = malloc(size * sizeof(int));
    int* path = NULL;
    int head = 0, tail = 0;
    for (int i = 0; i < size; i++)
    {
        previous[i] = -1;
    }
    previous[from] = from;
    queue[tail++] = from;
    while (head < tail && previous[to] < 0)
    {
        int cell = queue[head++];
        int x = cell % mapw, y = cell / mapw;
        int neighbours[4] = { x > 0 ? cell - 1 : -1, x < mapw - 1 ? cell + 1 : -1,
                              y > 0 ? cell - mapw : -1, y < maph - 1 ? cell + mapw : -1 };
        for (int n = 0; n < 4; n++)
        {
            if (neighbours[n] >= 0 && map[neighbours[n]] && previous[neighbours[n]] < 0)
            {
                previous[neighbours[n]] = cell;
                queue[tail++] = neighbours[n];
            }
        }
    }
    if (previous[to] >= 0)
    {
        path = malloc((plength > 0 ? plength : 1) * sizeof(int));
        int length = 0;
        for (int cell = to; cell != from && length < plength; cell = previous[cell])
        {
            path[length++] = cell;
        }
        while (length < plength)
        {
            path[length++] = -1;
        }
    }
    free(previous);
    free(queue);
    return path;
}

/* Frees an array returned by findPath; NULL is allowed. */
void freeArray(int* pointer)
{
    free(pointer);
}
