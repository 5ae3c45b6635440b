// A small stand-in for Farseer Physics, written for this game: creates bodies in a world.

using FarseerPhysics.Dynamics;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Factories
{
    /// <summary>
    /// Creates static bodies with one box or circle fixture, added to the world at once.
    /// </summary>
    public static class BodyFactory
    {
        public static Body CreateRectangle(World world, float width, float height, float density)
        {
            Body body = world.CreateBody();
            body.FixtureList.Add(new Fixture(body, false, 0, new Vector2(width / 2, height / 2), density));
            return body;
        }

        public static Body CreateCircle(World world, float radius, float density)
        {
            Body body = world.CreateBody();
            body.FixtureList.Add(new Fixture(body, true, radius, new Vector2(radius, radius), density));
            return body;
        }
    }
}
