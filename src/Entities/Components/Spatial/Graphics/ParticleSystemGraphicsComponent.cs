#region Using Statements
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

#endregion

namespace ParticleManLibrary.Entities.Components.Spatial.Graphics
{
	/// <summary>
	/// The component that updates and draws the particles broadcast by other components, and merges the particles that share a merge id.
	/// </summary>
	public class ParticleSystemGraphicsComponent : GraphicsComponent
	{
		#region Properties
		/// <summary>
		/// The particles being updated and drawn
		/// </summary>
		protected List<Particle> particles;

		/// <summary>
		/// The paired particles that go in to their merge place
		/// </summary>
		protected List<Particle> mergingParticles;

		#endregion

		#region Constructors and Finalizers
		/// <summary>
		/// Initializes a new instance of the <see cref="ParticleSystemGraphicsComponent"/> class.
		/// </summary>
		/// <param name="entity">The entity that owns this component</param>
		/// <param name="componentElement">The XML element that defines the initial state of this component</param>
		/// <param name="content">The content manager</param>
		/// <param name="spriteBatch">The sprite batch</param>
		public ParticleSystemGraphicsComponent(Entity entity, XElement componentElement, ContentManager content, SpriteBatch spriteBatch)
			: base(entity, componentElement, new Rectangle(), content, spriteBatch)
		{
			particles = new List<Particle>();
			mergingParticles = new List<Particle>();

			// Particles reach this component only as Particle broadcasts, which ReceiveBroadcast
			// adds to the list.
			Entity.MessageManager.AddBroadcastListener(MessageType.Particle, this);
		}
		#endregion

		#region Update and Draw Methods
		/// <summary>
		/// Updates the particles, drops the dead ones, and sends the paired ones that are out in once none is still going out
		/// </summary>
		/// <param name="gameTime">The game's time</param>
		protected override void OnUpdate(SimpleGameTime gameTime)
		{
			// Dead particles are dropped before the update, so one that dies in this update is
			// still drawn this frame and is removed in the next.
			particles.RemoveAll(x => x.IsDead);
			foreach (Particle particle in particles) particle.Update(gameTime);

			if (mergingParticles.Count > 0)
			{
				// Pairs that arrive later go in once they too are out, while the earlier ones go in or are done
				if (mergingParticles.Exists(x => x.ParticleState == ParticleState.Out) && !mergingParticles.Exists(x => x.ParticleState == ParticleState.GoingOut))
				{
					List<Particle> outParticles = mergingParticles.FindAll(x => x.ParticleState == ParticleState.Out);

					// The merge place is the top left of where the particles go in
					Vector2 place = outParticles[0].InPosition;
					foreach (Particle particle in outParticles)
					{
						// Once GoingIn, these no longer count as Out, so ParticlesMerging is sent
						// once for each batch that comes out together.
						particle.ParticleState = ParticleState.GoingIn;
						// Vector2.Min takes each axis apart: in positions (10, 40) and (30, 20) it
						// gives (10, 20), which need not be any particle's own position.
						place = Vector2.Min(place, particle.InPosition);
					}

					Entity.MessageManager.SendBroadcast(MessageType.ParticlesMerging, place);
				}
				else if (mergingParticles.TrueForAll(x => x.ParticleState == ParticleState.Done))
				{
					// The paired particles are removed together, and ParticlesMerged is sent once,
					// only when every one of them is Done, the earlier and later pairs alike.
					particles.RemoveAll(mergingParticles.Contains);
					mergingParticles.Clear();

					Entity.MessageManager.SendBroadcast(MessageType.ParticlesMerged, null);
				}
			}

			base.OnUpdate(gameTime);
		}

		/// <summary>
		/// Draws the particles
		/// </summary>
		/// <param name="gameTime">The game's time</param>
		protected override void OnDraw(SimpleGameTime gameTime)
		{
			foreach (Particle particle in particles) particle.Draw(gameTime);
		}
		#endregion

		#region Message Handling Methods
		/// <summary>
		/// Receives a broadcast
		/// </summary>
		/// <param name="type">The type of broadcast</param>
		/// <param name="data">The data in the broadcast</param>
		public override void ReceiveBroadcast(MessageType type, object data)
		{
			// A new particle pairs with an unpaired one of its merge id
			if (type == MessageType.Particle)
			{
				// The data must be a Particle: data of another type fails the cast, and null fails
				// on MergeId.
				Particle particle = (Particle)data;

				if (!String.IsNullOrEmpty(particle.MergeId))
				{
					// The new particle is not yet in the list, so it cannot pair with itself;
					// paired particles are skipped, so each pairs once, and of three sharing a
					// merge id the third waits for a fourth.
					Particle pair = particles.Find(x => x.MergeId == particle.MergeId && !mergingParticles.Contains(x));
					if (pair != null)
					{
						particle.Merge(pair);
						mergingParticles.Add(pair);
						mergingParticles.Add(particle);
					}
				}

				// Every particle is drawn, paired or not; a null or empty merge id never pairs.
				particles.Add(particle);
			}

			base.ReceiveBroadcast(type, data);
		}
		#endregion
	}
}
