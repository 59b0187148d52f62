using UnityEngine;

/// <summary>
/// Only the serialized reference is used here; every lifecycle method has an empty body.
/// </summary>
public class MenuFollowChecker : MonoBehaviour
{
    #region SERIALIZED FIELDS

    [SerializeField]
    private FollowPublisherChecker followChecker;

    #endregion
    
    private void Awake()
    {
       
    }
    
    private void Start()
    {
     
    }

    private void OnGameInitialization()
    {

    }

    private void OnDestroy()
    {
       
    }
}
