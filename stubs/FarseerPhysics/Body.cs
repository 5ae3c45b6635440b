// A small stand-in for Farseer Physics, written for this game: a rigid body that never rotates.

using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// How a body moves: static bodies never move, kinematic bodies move by their velocity only,
    /// dynamic bodies also feel gravity and damping and are pushed out of what they hit.
    /// </summary>
    public enum BodyType
    {
        Static,
        Kinematic,
        Dynamic
    }

    /// <summary>
    /// A body with one fixture, positioned by its centre, in simulation units.
    /// </summary>
    public class Body
    {
        private List<Fixture> fixtureList;

        internal World World;
        internal int Id;

        public event OnCollisionEventHandler OnCollision;
        public event OnSeparationEventHandler OnSeparation;

        internal Body(World world, int id)
        {
            World = world;
            Id = id;
            fixtureList = new List<Fixture>();
            CollidesWith = Category.All;
            BodyType = BodyType.Static;
            Friction = 0.2f;
            Enabled = true;
        }

        public BodyType BodyType { get; set; }

        public Vector2 Position { get; set; }

        public Vector2 LinearVelocity { get; set; }

        public float LinearDamping { get; set; }

        public float Restitution { get; set; }

        public float Friction { get; set; }

        /// <summary>
        /// Bodies never rotate in this stand-in, so this is only kept.
        /// </summary>
        public bool FixedRotation { get; set; }

        public bool IgnoreGravity { get; set; }

        /// <summary>
        /// Kept only: this stand-in has no continuous collision.
        /// </summary>
        public bool IgnoreCCD { get; set; }

        /// <summary>
        /// Kept only: bodies never sleep in this stand-in.
        /// </summary>
        public bool SleepingAllowed { get; set; }

        /// <summary>
        /// A disabled body neither moves nor touches anything; its contacts end in the next step.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// A sensor reports its contacts but never pushes or is pushed.
        /// </summary>
        public bool IsSensor { get; set; }

        public Category CollisionCategories
        {
            get { return fixtureList.Count > 0 ? fixtureList[0].CollisionCategories : Category.Cat1; }
            set
            {
                foreach (Fixture fixture in fixtureList)
                    fixture.CollisionCategories = value;
            }
        }

        public Category CollidesWith { get; set; }

        public List<Fixture> FixtureList
        {
            get { return fixtureList; }
        }

        /// <summary>
        /// One over the mass: zero for static and kinematic bodies; a dynamic body weighs
        /// density times area, or 1 when that is zero.
        /// </summary>
        internal float InverseMass
        {
            get
            {
                if (BodyType != BodyType.Dynamic)
                    return 0;

                float mass = 0;
                foreach (Fixture fixture in fixtureList)
                    mass += fixture.Density * fixture.Area;
                return mass > 0 ? 1 / mass : 1;
            }
        }

        internal bool IsActiveIn(World world)
        {
            return World == world && Enabled;
        }

        /// <summary>
        /// Calls every OnCollision handler; the collision happens only if none returns false.
        /// </summary>
        internal bool RaiseOnCollision(Fixture own, Fixture other, Contact contact)
        {
            OnCollisionEventHandler handlers = OnCollision;
            bool isAccepted = true;
            if (handlers != null)
            {
                foreach (Delegate handler in handlers.GetInvocationList())
                    isAccepted = ((OnCollisionEventHandler)handler)(own, other, contact) && isAccepted;
            }
            return isAccepted;
        }

        internal void RaiseOnSeparation(Fixture own, Fixture other)
        {
            OnSeparationEventHandler handler = OnSeparation;
            if (handler != null)
                handler(own, other);
        }
    }
}
