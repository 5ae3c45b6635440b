/*
 * Moves a point along a waypoint graph in axis-aligned steps. The constructor starts at a waypoint
 * and aims at the first sibling lying in the requested direction. Each Update accumulates time,
 * and once 0.9 of a base frame length has built up, it moves toward the goal by 2 units per base
 * frame length of accumulated time, clamping at the goal. On arrival it picks another sibling at
 * random, excluding siblings behind it unless nothing else is left, and derives the new direction
 * from where that sibling lies.
 */
using System;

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
                    public class WaypointSeeker
                    {
                        protected Vector2 position;

                        /// <summary>
                        /// The current travel direction. Update reads it to flag siblings behind
                        /// the seeker and rewrites it whenever a new goal is picked.
                        /// </summary>
                        protected WaypointSeekerDirection direction;

                        protected Waypoint goal;

                        protected TimeSpan timeMax;
                        /// <summary>
                        /// Time accumulated since the last step; it is reset to zero after each
                        /// step, so one step uses all of it.
                        /// </summary>
                        protected TimeSpan timeElapsed;

                        public Vector2 Position
                        {
                            get { return position; }
                        }

                        public WaypointSeeker(Waypoint startingPoint, WaypointSeekerDirection startingDirection)
                        {
                            goal = startingPoint;
                            direction = startingDirection;
                            position = goal.Position;

                            // The goal == startingPoint test ends the loop at the first matching
                            // sibling. If no sibling lies in startingDirection, goal stays at the
                            // start point, and the first step of Update picks a random goal.
                            for (int i = 0; i < goal.Siblings.Count && goal == startingPoint; i++)
                            {
                                if (startingDirection == WaypointSeekerDirection.Up && goal.Siblings[i].Position.X == position.X && goal.Siblings[i].Position.Y < position.Y)
                                    goal = goal.Siblings[i];
                                else if (startingDirection == WaypointSeekerDirection.Down && goal.Siblings[i].Position.X == position.X && goal.Siblings[i].Position.Y > position.Y)
                                    goal = goal.Siblings[i];
                                else if (startingDirection == WaypointSeekerDirection.Left && goal.Siblings[i].Position.Y == position.Y && goal.Siblings[i].Position.X < position.X)
                                    goal = goal.Siblings[i];
                                else if (startingDirection == WaypointSeekerDirection.Right && goal.Siblings[i].Position.Y == position.Y && goal.Siblings[i].Position.X > position.X)
                                    goal = goal.Siblings[i];
                            }

                            // A step happens at most once per 0.9 of a base frame length, so
                            // frames that each last a full base frame produce one step per frame.
                            timeMax = TimeSpan.FromMilliseconds(GameUtilities.BaseFrameLength * 0.9f);
                            timeElapsed = TimeSpan.Zero;
                        }

                        public void Update(SimpleGameTime gameTime)
                        {
                            timeElapsed += gameTime.ElapsedGameTime;

                            if (timeElapsed >= timeMax)
                            {
                                // Exact equality works because movement clamps the position onto
                                // the goal's coordinates.
                                if (this.Position == goal.Position)
                                {
                                    int count = 0;
                                    // Siblings lying back along the current direction (for
                                    // example, below while moving Up) are flagged and not counted,
                                    // and every other sibling is unflagged and counted. The flags
                                    // live on shared waypoints, but every sibling's flag is
                                    // rewritten here before it is read.
                                    foreach (Waypoint sibling in goal.Siblings)
                                    {
                                        if (direction == WaypointSeekerDirection.Up && sibling.Position.X == position.X && sibling.Position.Y > position.Y)
                                        {
                                            sibling.IsFlagged = true;
                                            continue;
                                        }
                                        else if (direction == WaypointSeekerDirection.Down && sibling.Position.X == position.X && sibling.Position.Y < position.Y)
                                        {
                                            sibling.IsFlagged = true;
                                            continue;
                                        }
                                        else if (direction == WaypointSeekerDirection.Left && sibling.Position.Y == position.Y && sibling.Position.X > position.X)
                                        {
                                            sibling.IsFlagged = true;
                                            continue;
                                        }
                                        else if (direction == WaypointSeekerDirection.Right && sibling.Position.Y == position.Y && sibling.Position.X < position.X)
                                        {
                                            sibling.IsFlagged = true;
                                            continue;
                                        }

                                        count++;
                                        sibling.IsFlagged = false;
                                    }

                                    // At a dead end every sibling is flagged, so the first sibling
                                    // is unflagged and becomes the only candidate.
                                    if (count == 0)
                                    {
                                        count++;
                                        goal.Siblings[0].IsFlagged = false;
                                    }

                                    int index = 0;
                                    // randomIndex counts only unflagged siblings; the loop below
                                    // walks the list and takes the unflagged sibling at that
                                    // position.
                                    int randomIndex = Random.Next(0, count - 1);
                                    for (int i = 0; i < goal.Siblings.Count; i++)
                                    {
                                        if (!goal.Siblings[i].IsFlagged)
                                        {
                                            if (index == randomIndex)
                                            {
                                                goal = goal.Siblings[i];
                                                // The new direction comes from the new goal's
                                                // position relative to the current one, and anything
                                                // not up, down or left is treated as Right.
                                                if (goal.Position.X == position.X && goal.Position.Y < position.Y)
                                                    direction = WaypointSeekerDirection.Up;
                                                else if (goal.Position.X == position.X && goal.Position.Y > position.Y)
                                                    direction = WaypointSeekerDirection.Down;
                                                else if (goal.Position.Y == position.Y && goal.Position.X < position.X)
                                                    direction = WaypointSeekerDirection.Left;
                                                else
                                                    direction = WaypointSeekerDirection.Right;

                                                break;
                                            }
                                            index++;
                                        }
                                    }
                                }

                                if (direction == WaypointSeekerDirection.Up)
                                {
                                    // The distance is 2 units per base frame length of accumulated
                                    // time, so 1.5 base frames of time moves 3 units. The clamp
                                    // stops the seeker exactly on the goal so that the next
                                    // arrival check matches.
                                    position.Y -= 2 * (float)(timeElapsed.TotalMilliseconds / GameUtilities.BaseFrameLength);
                                    if (position.Y < goal.Position.Y)
                                        position.Y = goal.Position.Y;
                                }
                                else if (direction == WaypointSeekerDirection.Down)
                                {
                                    position.Y += 2 * (float)(timeElapsed.TotalMilliseconds / GameUtilities.BaseFrameLength);
                                    if (position.Y > goal.Position.Y)
                                        position.Y = goal.Position.Y;
                                }
                                else if (direction == WaypointSeekerDirection.Left)
                                {
                                    position.X -= 2 * (float)(timeElapsed.TotalMilliseconds / GameUtilities.BaseFrameLength);
                                    if (position.X < goal.Position.X)
                                        position.X = goal.Position.X;
                                }
                                else
                                {
                                    position.X += 2 * (float)(timeElapsed.TotalMilliseconds / GameUtilities.BaseFrameLength);
                                    if (position.X > goal.Position.X)
                                        position.X = goal.Position.X;
                                }

                                timeElapsed = TimeSpan.Zero;
                            }
                        }
                    }
                }
            }
        }
    }
}
