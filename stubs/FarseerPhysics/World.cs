// A small stand-in for Farseer Physics, written for this game: the world that moves the bodies,
// finds their contacts, raises the collision events and pushes touching bodies apart.

using System;
using System.Collections.Generic;
using FarseerPhysics.Dynamics.Contacts;
using Microsoft.Xna.Framework;

namespace FarseerPhysics.Dynamics
{
    /// <summary>
    /// Holds the bodies and steps them, in simulation units.
    /// </summary>
    public class World
    {
        /// <summary>
        /// Bodies closer than this still touch, so a body resting on another keeps its contact.
        /// </summary>
        private const float ContactSkin = 0.005f;

        /// <summary>
        /// Below this approach speed a hit does not bounce, so bodies can come to rest.
        /// </summary>
        private const float RestitutionThreshold = 1.0f;

        private List<Body> bodies;
        private Dictionary<long, Contact> contacts;
        private int nextBodyId;

        public World(Vector2 gravity)
        {
            Gravity = gravity;
            bodies = new List<Body>();
            contacts = new Dictionary<long, Contact>();
            nextBodyId = 0;
        }

        public Vector2 Gravity { get; set; }

        /// <summary>
        /// Takes a body out of the world. Safe inside a collision handler: the body is skipped for the
        /// rest of the step, and its contacts end, raising OnSeparation, in the next step.
        /// </summary>
        public void RemoveBody(Body body)
        {
            if (body == null || body.World != this)
                return;

            bodies.Remove(body);
            body.World = null;
        }

        internal Body CreateBody()
        {
            Body body = new Body(this, nextBodyId++);
            bodies.Add(body);
            return body;
        }

        /// <summary>
        /// Advances the world by the given time: moves the bodies, then begins, resolves and ends contacts.
        /// Bodies created while stepping take part from the next step.
        /// </summary>
        public void Step(float seconds)
        {
            Body[] stepped = bodies.ToArray();

            if (seconds > 0)
            {
                foreach (Body body in stepped)
                    Integrate(body, seconds);
            }

            foreach (Contact contact in contacts.Values)
                contact.IsTouchedThisStep = false;

            for (int i = 0; i < stepped.Length; i++)
            {
                for (int j = i + 1; j < stepped.Length; j++)
                    UpdatePair(stepped[i], stepped[j]);
            }

            // Contacts whose bodies were removed, disabled or no longer accept each other
            List<long> endedKeys = new List<long>();
            foreach (KeyValuePair<long, Contact> pair in contacts)
            {
                if (!pair.Value.IsTouchedThisStep)
                    endedKeys.Add(pair.Key);
            }
            foreach (long key in endedKeys)
            {
                Contact contact = contacts[key];
                contacts.Remove(key);
                EndContact(contact);
            }
        }

        private void Integrate(Body body, float seconds)
        {
            if (!body.IsActiveIn(this) || body.BodyType == BodyType.Static)
                return;

            Vector2 velocity = body.LinearVelocity;
            if (body.BodyType == BodyType.Dynamic)
            {
                if (!body.IgnoreGravity)
                    velocity += Gravity * seconds;
                velocity *= 1.0f / (1.0f + seconds * body.LinearDamping);
                body.LinearVelocity = velocity;
            }

            body.Position += velocity * seconds;
        }

        private void UpdatePair(Body bodyA, Body bodyB)
        {
            // An inactive body's contacts are left untouched and end after the pair pass
            if (!bodyA.IsActiveIn(this) || !bodyB.IsActiveIn(this) || bodyA.FixtureList.Count == 0 || bodyB.FixtureList.Count == 0)
                return;

            // Bodies are stepped in creation order, so bodyA is always the older one of the pair
            Fixture fixtureA = bodyA.FixtureList[0];
            Fixture fixtureB = bodyB.FixtureList[0];
            long key = ((long)bodyA.Id << 32) | (uint)bodyB.Id;
            Contact contact;
            contacts.TryGetValue(key, out contact);

            bool isAccepted = (bodyA.CollidesWith & fixtureB.CollisionCategories) != 0 && (bodyB.CollidesWith & fixtureA.CollisionCategories) != 0;
            Vector2 normal;
            float penetration;
            if (!isAccepted || !Collide(fixtureA, fixtureB, out normal, out penetration))
            {
                if (contact != null)
                {
                    contacts.Remove(key);
                    EndContact(contact);
                }
                return;
            }

            if (contact == null)
            {
                contact = new Contact(fixtureA, fixtureB);
                contacts.Add(key, contact);
                contact.Manifold.PointCount = 1;
                contact.Manifold.Points[0].NormalImpulse = 0;

                bool isAcceptedByA = bodyA.RaiseOnCollision(fixtureA, fixtureB, contact);
                bool isAcceptedByB = bodyB.RaiseOnCollision(fixtureB, fixtureA, contact);
                contact.IsEnabled = isAcceptedByA && isAcceptedByB;
            }

            contact.IsTouchedThisStep = true;
            contact.Manifold.PointCount = 1;
            contact.Manifold.Points[0].NormalImpulse = 0;

            if (!contact.IsEnabled || bodyA.IsSensor || bodyB.IsSensor || !bodyA.IsActiveIn(this) || !bodyB.IsActiveIn(this))
                return;

            contact.Manifold.Points[0].NormalImpulse = Resolve(bodyA, bodyB, normal, penetration);
            fixtureA.RaiseAfterCollision(fixtureB, contact);
            fixtureB.RaiseAfterCollision(fixtureA, contact);
        }

        private static void EndContact(Contact contact)
        {
            contact.Manifold.PointCount = 0;
            contact.FixtureA.Body.RaiseOnSeparation(contact.FixtureA, contact.FixtureB);
            contact.FixtureB.Body.RaiseOnSeparation(contact.FixtureB, contact.FixtureA);
        }

        /// <summary>
        /// Pushes the dynamic bodies out along the normal (from A to B), splitting the push by inverse mass,
        /// and, when they approach, reflects their normal velocity with the larger restitution and
        /// applies friction. Returns the normal impulse.
        /// </summary>
        private static float Resolve(Body bodyA, Body bodyB, Vector2 normal, float penetration)
        {
            float inverseMassA = bodyA.InverseMass;
            float inverseMassB = bodyB.InverseMass;
            float inverseMassSum = inverseMassA + inverseMassB;
            if (inverseMassSum <= 0)
                return 0;

            if (penetration > 0)
            {
                Vector2 correction = normal * (penetration / inverseMassSum);
                bodyA.Position -= correction * inverseMassA;
                bodyB.Position += correction * inverseMassB;
            }

            Vector2 relativeVelocity = bodyB.LinearVelocity - bodyA.LinearVelocity;
            float normalVelocity = Vector2.Dot(relativeVelocity, normal);
            if (normalVelocity >= 0)
                return 0;

            float restitution = -normalVelocity > RestitutionThreshold ? Math.Max(bodyA.Restitution, bodyB.Restitution) : 0;
            float impulse = -(1 + restitution) * normalVelocity / inverseMassSum;
            bodyA.LinearVelocity -= normal * (impulse * inverseMassA);
            bodyB.LinearVelocity += normal * (impulse * inverseMassB);

            relativeVelocity = bodyB.LinearVelocity - bodyA.LinearVelocity;
            Vector2 tangentVelocity = relativeVelocity - normal * Vector2.Dot(relativeVelocity, normal);
            float tangentSpeed = tangentVelocity.Length();
            if (tangentSpeed > 0)
            {
                float friction = (float)Math.Sqrt(Math.Max(0, bodyA.Friction * bodyB.Friction));
                float frictionImpulse = Math.Min(tangentSpeed / inverseMassSum, friction * impulse);
                Vector2 tangent = tangentVelocity / tangentSpeed;
                bodyA.LinearVelocity += tangent * (frictionImpulse * inverseMassA);
                bodyB.LinearVelocity -= tangent * (frictionImpulse * inverseMassB);
            }

            return impulse;
        }

        /// <summary>
        /// Tests whether two fixtures touch. The normal points from A to B; the penetration is
        /// positive when they overlap and slightly negative when they are within the contact skin.
        /// </summary>
        private static bool Collide(Fixture fixtureA, Fixture fixtureB, out Vector2 normal, out float penetration)
        {
            Vector2 positionA = fixtureA.Body.Position;
            Vector2 positionB = fixtureB.Body.Position;

            if (fixtureA.IsCircle && fixtureB.IsCircle)
                return CollideCircles(positionA, fixtureA.Radius, positionB, fixtureB.Radius, out normal, out penetration);

            if (!fixtureA.IsCircle && !fixtureB.IsCircle)
                return CollideBoxes(positionA, fixtureA.HalfSize, positionB, fixtureB.HalfSize, out normal, out penetration);

            bool isTouching;
            if (fixtureB.IsCircle)
            {
                isTouching = CollideBoxCircle(positionA, fixtureA.HalfSize, positionB, fixtureB.Radius, out normal, out penetration);
            }
            else
            {
                isTouching = CollideBoxCircle(positionB, fixtureB.HalfSize, positionA, fixtureA.Radius, out normal, out penetration);
                normal = -normal;
            }
            return isTouching;
        }

        private static bool CollideCircles(Vector2 positionA, float radiusA, Vector2 positionB, float radiusB, out Vector2 normal, out float penetration)
        {
            Vector2 offset = positionB - positionA;
            float distance = offset.Length();
            normal = distance > 0 ? offset / distance : Vector2.UnitY;
            penetration = radiusA + radiusB - distance;
            return penetration > -ContactSkin;
        }

        private static bool CollideBoxes(Vector2 positionA, Vector2 halfSizeA, Vector2 positionB, Vector2 halfSizeB, out Vector2 normal, out float penetration)
        {
            Vector2 offset = positionB - positionA;
            float overlapX = halfSizeA.X + halfSizeB.X - Math.Abs(offset.X);
            float overlapY = halfSizeA.Y + halfSizeB.Y - Math.Abs(offset.Y);

            if (overlapX < overlapY)
            {
                normal = new Vector2(offset.X < 0 ? -1 : 1, 0);
                penetration = overlapX;
            }
            else
            {
                normal = new Vector2(0, offset.Y < 0 ? -1 : 1);
                penetration = overlapY;
            }
            return overlapX > -ContactSkin && overlapY > -ContactSkin;
        }

        /// <summary>
        /// Box against circle; the normal points from the box to the circle.
        /// </summary>
        private static bool CollideBoxCircle(Vector2 boxPosition, Vector2 halfSize, Vector2 circlePosition, float radius, out Vector2 normal, out float penetration)
        {
            Vector2 offset = circlePosition - boxPosition;
            Vector2 closest = Vector2.Clamp(offset, -halfSize, halfSize);

            if (closest == offset)
            {
                // The centre is inside the box: leave through the nearest side
                float distanceX = halfSize.X - Math.Abs(offset.X);
                float distanceY = halfSize.Y - Math.Abs(offset.Y);
                if (distanceX < distanceY)
                {
                    normal = new Vector2(offset.X < 0 ? -1 : 1, 0);
                    penetration = radius + distanceX;
                }
                else
                {
                    normal = new Vector2(0, offset.Y < 0 ? -1 : 1);
                    penetration = radius + distanceY;
                }
                return true;
            }

            Vector2 outside = offset - closest;
            float distance = outside.Length();
            normal = outside / distance;
            penetration = radius - distance;
            return penetration > -ContactSkin;
        }
    }
}
