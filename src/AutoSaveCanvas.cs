/*
 * Shows auto-save status driven by the injected AutoSaveController. The start event turns on the
 * in-progress label, and the end event swaps it for a success or failure label that is hidden
 * again after three seconds. Subscriptions are made in Start and removed in OnDestroy, so the
 * controller must already be injected by Start. All labels share one container, which each show or
 * hide call toggles along with its own label.
 */
using System.Collections;
using UnityEngine;

public class AutoSaveCanvas : MonoBehaviour
{
    [SerializeField] private GameObject container;
    [SerializeField] private GameObject autoSaveLabel;
    [SerializeField] private GameObject autoSaveFailLabel;
    [SerializeField] private GameObject autoSaveCompleteLabel;
    [Zenject.Inject] private AutoSaveController _autoSaveController;

    /// <summary>
    /// Created once and reused for every hide delay, so each auto-save end waits the same three
    /// seconds.
    /// </summary>
    private WaitForSeconds _waitToHide = new WaitForSeconds(3); 
    private void Start()
    {
        _autoSaveController.OnStartAutoSave += ShowStartAutoSaveLabel;
        _autoSaveController.OnEndAutoSave += OnEndAutoSave;
    }

    private void OnDestroy()
    {
        _autoSaveController.OnStartAutoSave -= ShowStartAutoSaveLabel;
        _autoSaveController.OnEndAutoSave -= OnEndAutoSave;
    }

    private void ShowStartAutoSaveLabel()
    {
        ShowHideAutoSaveLabel(true);
    }
    
    private void HideAutoSaveLabel()
    {
        ShowHideAutoSaveLabel(false);
    }
    
    private void OnEndAutoSave(bool result)
    {
        HideAutoSaveLabel();
        if (result)
        {
            ShowHideCompleteLabel(true);
        }
        else
        {
            ShowHideFailLabel(true);
        }

        // Each end starts its own coroutine. A second end within three seconds leaves the earlier
        // timer running, and when that timer fires it hides both result labels.
        StartCoroutine(WaitAndHide());
    }

    /// <summary>
    /// Hides both result labels whichever one was shown, which also turns off the shared container.
    /// </summary>
    private IEnumerator WaitAndHide()
    {
        yield return _waitToHide;
        ShowHideCompleteLabel(false);
        ShowHideFailLabel(false);
    }
    
    private void ShowHideAutoSaveLabel(bool show)
    {
        SetActiveContainer(show);
        autoSaveLabel.SetActive(show);
    }

    private void ShowHideFailLabel(bool show)
    {
        SetActiveContainer(show);
        autoSaveFailLabel.SetActive(show);
    }
    private void ShowHideCompleteLabel(bool show)
    {
        SetActiveContainer(show);
        autoSaveCompleteLabel.SetActive(show);
    }

    /// <summary>
    /// Skips SetActive when the container is already in the requested state. Hiding any label
    /// deactivates the container, so in OnEndAutoSave the progress label is hidden first and the
    /// result label is shown after, which turns the container back on.
    /// </summary>
    private void SetActiveContainer(bool active)
    {
        if (container.activeSelf == active)
        {
            return;
        }
        container.SetActive(active);
    }
}
