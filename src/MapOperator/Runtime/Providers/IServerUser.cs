using MapOperator.Runtime.Providers.Settings;

namespace MapOperator.Runtime.Providers
{
    /// <summary>
    /// Something that loads data from the map servers, with the record of its last load (null
    /// before any).
    /// </summary>
    public interface IServerUser
    {
        ServerUserData ServerUserData { get; }
    }
}
