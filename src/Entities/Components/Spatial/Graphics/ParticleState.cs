/*
 * Five particle states, declared in order from GoingOut to Done.
 */
namespace ParticleManLibrary.Entities.Components.Spatial.Graphics {
    public enum ParticleState {
        GoingOut,
        Out,
        GoingIn,
        In,
        Done
    }
}
