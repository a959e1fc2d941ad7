/*
 * Holds a start and an end position as two 2D vectors.
 */
using Microsoft.Xna.Framework;

namespace TorveFen
{
    struct SOriginDestinationVector
    {
        public Vector2 Origin;
        public Vector2 Destination;
    }
}
