/*
 * Node in an undirected graph of waypoints. Each node holds a position, a list of neighbouring
 * waypoints and a flag that the seeker uses as scratch space while choosing its next goal.
 * AddSibling links two waypoints in both directions and compares them by position rather than by
 * reference.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;

namespace ParticleManLibrary
{
    namespace Entities
    {
        namespace Components
        {
            namespace Spatial
            {
                namespace Physics
                {
                    public class Waypoint
                    {
                        Vector2 position;
                        IList<Waypoint> siblings;

                        bool isFlagged;

                        public Vector2 Position
                        {
                            get { return position; }
                            protected set { position = value; }
                        }

                        public IList<Waypoint> Siblings
                        {
                            get { return siblings; }
                            protected set { siblings = value; }
                        }

                        public bool IsFlagged
                        {
                            get { return isFlagged; }
                            set { isFlagged = value; }
                        }

                        public Waypoint(Vector2 position)
                        {
                            this.Position = position;
                            Siblings = new List<Waypoint>();
                        }

                        public void AddSibling(Waypoint waypoint)
                        {
                            // A waypoint at the same position as this one, or as any existing
                            // sibling, is ignored, so self-links and duplicate positions are never
                            // stored.
                            if (this.Position == waypoint.Position)
                                return;
                            foreach (Waypoint sibling in Siblings)
                            {
                                if (sibling.Position == waypoint.Position)
                                    return;
                            }
                            Siblings.Add(waypoint);
                            // The reverse call adds this waypoint to the other one's list. That
                            // call's own call back here then finds the sibling already listed and
                            // returns, so the recursion ends after one round trip.
                            waypoint.AddSibling(this);
                        }
                    }
                }
            }
        }
    }
}
