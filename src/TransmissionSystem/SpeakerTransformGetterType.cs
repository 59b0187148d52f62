/*
 * How a speaker transform is found: none, or the first squad on the map.
 */
namespace TransmissionSystem
{
    public enum SpeakerTransformGetterType
    {
        None,
        FirstSquadOnMap
    }
}
