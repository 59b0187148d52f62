/*
 * Cycles loading-screen background sprites loaded through Addressables. Each load releases the
 * still-pending handle and, once its sprite is shown, the previously displayed one, so at most one
 * pending and one shown sprite stay held. A request counter makes an older load exit without
 * touching the image when a newer load has started. Initialize preloads a sprite, and
 * StartScreenChanging optionally repeats a wait-then-load loop.
 */
using System.Collections;
using Core;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.UI;

namespace UI
{
public class LoadingBackgroundScreenChanger : MonoBehaviour
{
  #region Fields

  [SerializeField] private Image backgroundImage;
  [SerializeField] private bool shouldChangeDuringLoad;
  [SerializeField] private float screenChangingDelay;
  [SerializeField] private AssetReferenceSprite[] _assetReferenceSprite;
  
  /// <summary>
  /// Starts at -1 so the first NextIndex call yields 0.
  /// </summary>
  private int _spriteIndex = -1;
  private WaitForSeconds _waitForNextScreen;
  
  #endregion

  #region UnityMethods

  private void Awake()
  {
    _waitForNextScreen = new WaitForSeconds(screenChangingDelay);
  }

  #endregion

  #region Controlling

  private AsyncOperationHandle<Sprite> _currentHandler;
  private AsyncOperationHandle<Sprite> _loadingHandler;
  private int _loadRequest;
  
  public void Initialize()
  {
    // Random.Range with ints excludes the upper bound, so the pick is 0..Length-1. NextIndex then
    // advances once, so the first sprite shown is the one after the pick.
    _spriteIndex = Random.Range(0, _assetReferenceSprite.Length);
    // Runs on CoroutineRunner rather than this component, so the load continues while this object
    // is inactive.
    CoroutineRunner.StartGlobalCoroutine(LoadNextSprite());
  }

  public void StartScreenChanging()
  {
    // StopAllCoroutines stops only coroutines started on this component, not loads on the global
    // runner.
    StopAllCoroutines();
    if (shouldChangeDuringLoad)
      StartCoroutine(ChangingCoroutine());
  }
  
  public void StopScreenChanging()
  {
    StopAllCoroutines();
  }
  
  private IEnumerator ChangingCoroutine()
  {
    while (true)
    {
      yield return _waitForNextScreen;
      yield return LoadNextSprite();
    }
  }
  
  private void OnDisable()
  {
    // Releases an unfinished load, then preloads the next sprite globally so the next showing
    // starts with a fresh image.
    if (_loadingHandler.IsValid())
      Addressables.Release(_loadingHandler);
    CoroutineRunner.StartGlobalCoroutine(LoadNextSprite());
  }

  private IEnumerator LoadNextSprite()
  {
    if (_loadingHandler.IsValid())
      Addressables.Release(_loadingHandler);

    var handle = Addressables.LoadAssetAsync<Sprite>(_assetReferenceSprite[NextIndex()]);
    _loadingHandler = handle;
    // Each call takes a new request number. If request 3 is still loading when request 4 starts,
    // request 3 sees _loadRequest as 4 and exits.
    int request = ++_loadRequest;
    // A later call may release this handle, making it invalid, which ends the wait.
    while (handle.IsValid() && !handle.IsDone)
      yield return null;
    if (request != _loadRequest)
      yield break;

    backgroundImage.sprite = _loadingHandler.Result;

    // The old sprite is released only after the new one is on the image.
    if (_currentHandler.IsValid())
      Addressables.Release(_currentHandler);
    _currentHandler = _loadingHandler;
    // A default handle is invalid, so the next load will not release the sprite now on display.
    _loadingHandler = new AsyncOperationHandle<Sprite>();
  }
  #endregion

  #region Getters

  private int NextIndex()
  {
    _spriteIndex++;
    // Wraps around: with 3 sprites, index 2 advances to 0.
    if (_spriteIndex >= _assetReferenceSprite.Length)
      _spriteIndex = 0;

    return _spriteIndex;
  }
  
  #endregion
}
}
