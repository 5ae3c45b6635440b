/*
 * Two particle life values, Opacity and Velocity, declared here.
 */
namespace ParticleManLibrary.Entities.Components.Spatial.Graphics {
    public enum ParticleLife {
        Opacity,
        Velocity
    }
}
