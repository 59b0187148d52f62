// Stand-in for Unity's AsyncOperationStatus: how an Addressables operation ended.
namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed
    }
}
