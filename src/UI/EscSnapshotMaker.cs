/*
 * Declares an empty class in the UI namespace with no members.
 */
namespace UI
{
    public class EscSnapshotMaker
    {
            
    }
}
