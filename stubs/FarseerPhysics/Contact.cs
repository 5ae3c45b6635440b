// A small stand-in for Farseer Physics, written for this game: a contact between two bodies
// and the manifold that reports how hard they hit.

using FarseerPhysics.Collision;

namespace FarseerPhysics.Collision
{
    /// <summary>
    /// One point of a manifold.
    /// </summary>
    public struct ManifoldPoint
    {
        /// <summary>
        /// The impulse along the contact normal that separated the bodies in the last step
        /// (a dynamic body of zero density weighs 1, so this is its change of normal velocity).
        /// </summary>
        public float NormalImpulse;
    }

    /// <summary>
    /// The touching points of a contact. This stand-in uses one point per touching contact.
    /// </summary>
    public struct Manifold
    {
        public int PointCount;
        public ManifoldPoint[] Points;
    }
}

namespace FarseerPhysics.Dynamics.Contacts
{
    /// <summary>
    /// A contact between the fixtures of two bodies, alive from the step they begin to touch
    /// until the step they separate.
    /// </summary>
    public class Contact
    {
        public Manifold Manifold;

        internal Fixture FixtureA;
        internal Fixture FixtureB;

        /// <summary>
        /// False when an OnCollision handler refused the collision: the bodies then pass
        /// through each other until they separate.
        /// </summary>
        internal bool IsEnabled;

        /// <summary>
        /// Whether the contact was found touching in the current step.
        /// </summary>
        internal bool IsTouchedThisStep;

        internal Contact(Fixture fixtureA, Fixture fixtureB)
        {
            FixtureA = fixtureA;
            FixtureB = fixtureB;
            IsEnabled = true;
            Manifold.PointCount = 0;
            Manifold.Points = new ManifoldPoint[2];
        }
    }
}
