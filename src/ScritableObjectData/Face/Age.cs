/*
 * Age bracket of a face: young, adult or old.
 */
namespace ScritableObjectData.Face
{
    public enum Age
    {
        Young,
        Adult,
        Old
    }
}
