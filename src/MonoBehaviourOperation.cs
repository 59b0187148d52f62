/// <summary>
/// Chooses whether to destroy or disable a MonoBehaviour.
/// </summary>
public enum MonoBehaviourOperation
{
    Destroy,
    Disable
}
