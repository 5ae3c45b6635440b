// A small stand-in for Farseer Physics, written for this game: the shape a body collides with,
// and the collision delegates.

using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Called on each body when it begins to touch another; returning false lets the two pass through
    /// each other until they separate. fixtureA is the body's own fixture, fixtureB the other's.
    /// </summary>
    public delegate bool OnCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    /// <summary>
    /// Called on each body when it stops touching another.
    /// </summary>
    public delegate void OnSeparationEventHandler(Fixture fixtureA, Fixture fixtureB);

    /// <summary>
    /// Called on a fixture in every step a solid contact of it was resolved; the contact's manifold holds the impulse.
    /// </summary>
    public delegate void AfterCollisionEventHandler(Fixture fixtureA, Fixture fixtureB, Contact contact);

    /// <summary>
    /// The shape of a body: an axis-aligned box or a circle centred on the body's position
    /// (every body of the game has a fixed rotation).
    /// </summary>
    public class Fixture
    {
        public Category CollisionCategories { get; set; }

        public event AfterCollisionEventHandler AfterCollision;

        internal Body Body;
        internal bool IsCircle;
        internal float Radius;
        internal Vector2 HalfSize;
        internal float Density;

        internal Fixture(Body body, bool isCircle, float radius, Vector2 halfSize, float density)
        {
            Body = body;
            IsCircle = isCircle;
            Radius = radius;
            HalfSize = halfSize;
            Density = density;
            CollisionCategories = Category.Cat1;
        }

        internal float Area
        {
            get { return IsCircle ? MathHelper.Pi * Radius * Radius : 4 * HalfSize.X * HalfSize.Y; }
        }

        internal void RaiseAfterCollision(Fixture other, Contact contact)
        {
            AfterCollisionEventHandler handler = AfterCollision;
            if (handler != null)
                handler(this, other, contact);
        }
    }
}
