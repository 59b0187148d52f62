using UnityEngine;

/// <summary>
/// Just take the object and destroy it without dependencies
/// </summary>
public class GameObjectDestructor : MonoBehaviour
{
    [SerializeField] private MonoBehaviourOperation actionOnStart;

    private void Start()
    {
        switch (actionOnStart)
        {
            case MonoBehaviourOperation.Destroy:
              // DestroyImmediate removes the object during Start, before the rest of that frame
              // runs.
              DestroyImmediate(gameObject);
              break;
            case MonoBehaviourOperation.Disable:
                gameObject.SetActive(false);
                break;
        }
    }
}
