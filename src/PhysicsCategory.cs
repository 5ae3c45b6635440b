/*
 * Gives each kind of game body its own collision category bit, from Cat1 through Cat11. The world
 * accepts a pair of bodies only when each body's CollidesWith mask shares a bit with the other
 * body's category, as the boost pad's Player-only mask shows.
 */
using FarseerPhysics.Dynamics;

namespace ParticleManLibrary
{
    /// <summary>
    /// The collision categories of the game's bodies, each its own bit
    /// </summary>
    public static class PhysicsCategory
    {
        public const Category Player = Category.Cat1;
        public const Category Wall = Category.Cat2;
        public const Category Pellet = Category.Cat3;
        public const Category Boss = Category.Cat4;
        public const Category Paddle = Category.Cat5;
        public const Category Shot = Category.Cat6;
        public const Category Lift = Category.Cat7;
        public const Category Boost = Category.Cat8;
        public const Category Paralyzer = Category.Cat9;
        public const Category DarkMatter = Category.Cat10;
        public const Category Breakable = Category.Cat11;
    }
}
