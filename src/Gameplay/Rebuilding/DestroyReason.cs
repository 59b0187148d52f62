/*
 * Ways a structure can be removed, with None as the zero default.
 */
namespace Gameplay.Rebuilding
{
    public enum DestroyReason
    {
        None,
        DestroyByHordes,
        DemolishedByTnt,
        Disassembled,
        Deadapted,
    }
}
