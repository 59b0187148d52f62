// Stand-in for Unity's IResourceLocation: where an Addressables asset is found.
namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
    }
}
