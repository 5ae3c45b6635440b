/*
 * Separates messages within one entity from messages between entities.
 */
namespace ParticleManLibrary.Entities {
    public enum MessageScope {
        IntraEntity,
        InterEntity
    }
}
