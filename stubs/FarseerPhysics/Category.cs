// A small stand-in for Farseer Physics, written for this game: the collision category bits.

using System;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Collision category flags. A body is in the categories of CollisionCategories and
    /// touches the bodies whose categories are in its CollidesWith.
    /// </summary>
    [Flags]
    public enum Category
    {
        None = 0,
        Cat1 = 1 << 0,
        Cat2 = 1 << 1,
        Cat3 = 1 << 2,
        Cat4 = 1 << 3,
        Cat5 = 1 << 4,
        Cat6 = 1 << 5,
        Cat7 = 1 << 6,
        Cat8 = 1 << 7,
        Cat9 = 1 << 8,
        Cat10 = 1 << 9,
        Cat11 = 1 << 10,
        /// <summary>
        /// Farseer's All is int.MaxValue; this one sets every bit.
        /// </summary>
        All = ~0
    }
}
