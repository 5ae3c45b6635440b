/*
 * Four directions, up, down, left and right, for waypoint seeking.
 */
namespace ParticleManLibrary.Entities.Components.Spatial.Physics {
    public enum WaypointSeekerDirection {
        Up,
        Down,
        Left,
        Right
    }
}
