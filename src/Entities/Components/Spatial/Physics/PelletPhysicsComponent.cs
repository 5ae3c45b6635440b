/*
 * Gives a pellet a static, rotation-locked physics rectangle that collides only with the player,
 * and turns the first touch into a pickup. On that collision the pellet stops colliding, sends
 * Kill to its own entity, and broadcasts a Points award and a Pellet event.
 */
using System;
using System.Xml.Linq;
using FarseerPhysics;
using FarseerPhysics.Dynamics;
using FarseerPhysics.Dynamics.Contacts;
using FarseerPhysics.Factories;
using Microsoft.Xna.Framework;

namespace ParticleManLibrary.Entities.Components.Spatial.Physics
{
    public class PelletPhysicsComponent : PhysicsComponent
    {
        protected bool isPhoton;

        public PelletPhysicsComponent(Entity entity, XElement componentElement, Rectangle rectangle, World world)
            : base(entity, componentElement, rectangle, world)
        {
            // A PelletType of "photon", in any letter case, scores Points.Photon; any other value,
            // or no attribute, scores Points.Pellet.
            isPhoton = componentElement.Attribute("PelletType") != null && componentElement.Attribute("PelletType").Value.ToLower() == "photon";
        }

        public override void InitializePhysics()
        {
            Body = BodyFactory.CreateRectangle(World, ConvertUnits.ToSimUnits(Size.X), ConvertUnits.ToSimUnits(Size.Y), 0);
            Body.BodyType = BodyType.Static;
            Body.Restitution = 0.0f;
            Body.Friction = 0.0f;
            Body.FixedRotation = true;
            Body.IgnoreGravity = true;
            Body.CollisionCategories = PhysicsCategory.Pellet;
            Body.CollidesWith = PhysicsCategory.Player;
            Body.SleepingAllowed = true;
            Body.IgnoreCCD = true;
            Body.Position = ConvertUnits.ToSimUnits(this.Position.Center.X, this.Position.Center.Y);
            Body.OnCollision += new OnCollisionEventHandler(Body_OnCollision);
            base.InitializePhysics();
        }

        protected bool Body_OnCollision(Fixture fixtureA, Fixture fixtureB, Contact contact)
        {
            // Clearing CollidesWith and unhooking the handler make the pickup count only once.
            // Removing with a new delegate works because delegates for the same method and target
            // compare equal.
            Body.CollidesWith = Category.None;
            Body.OnCollision -= new OnCollisionEventHandler(Body_OnCollision);
            this.Entity.MessageManager.SendMessage(MessageType.Kill, null, this);
            this.Entity.MessageManager.SendBroadcast(MessageType.Points, new Points(isPhoton ? Points.Photon : Points.Pellet));
            this.Entity.MessageManager.SendBroadcast(MessageType.Pellet, null);
            // Returning false tells Farseer to ignore the contact, so the player passes through
            // instead of bouncing.
            return false;
        }
    }
}
