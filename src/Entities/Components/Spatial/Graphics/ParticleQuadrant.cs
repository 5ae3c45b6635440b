/*
 * Any, plus four numbered values for a particle quadrant.
 */
namespace ParticleManLibrary.Entities.Components.Spatial.Graphics {
    public enum ParticleQuadrant {
        Any,
        One,
        Two,
        Three,
        Four
    }
}
