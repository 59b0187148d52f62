/*
 * Writes state from a serializable type; because T is declared in, an info for a base type can
 * serve derived types.
 */
namespace Serialization
{
    public interface ISerializedObjectInfo<in T> where T : ISerializableType
    {
        void Serialize( T serializableType );
    }
}
