/*
 * Shows the game camera's zoom as a number in a screen-space overlay label. Awake sets up the
 * canvas and creates the label, so Init, which writes the current zoom and then follows
 * zoom-change events, relies on Awake having run first.
 */
using Cameras;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Canvas))]
[RequireComponent(typeof(CanvasScaler))]
[RequireComponent(typeof(GraphicRaycaster))]
internal class ZoomInfoViewer : MonoBehaviour
{
    TextMeshProUGUI textLabel; 
    public void Init(GameCamera gameCamera)
    {
        SetCamHeightInTextLabel(gameCamera.Zoom);
        gameCamera.OnZoomChange += SetCamHeightInTextLabel;
    }

    void SetCamHeightInTextLabel(float height)
    {
        // The zoom is truncated toward zero before lookup, so 12.9 displays as 12.
        textLabel.text = NumbersContainer.GetNumberAsString((int)height);
    }

    void Awake()
    {
        GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;
        var canvasScaler = GetComponent<CanvasScaler>();
        canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        canvasScaler.referenceResolution = new Vector2(1920, 1080);
        
        AddCamHeightLabel();
    }
    
    void AddCamHeightLabel()
    {
        textLabel = new GameObject("CamHeightLabel").AddComponent<TextMeshProUGUI>();
        textLabel.raycastTarget = false;
        textLabel.transform.SetParent(transform);
        var rectTransform = textLabel.GetComponent<RectTransform>();
        // The label sits 50 units above the bottom edge and is 10 high; the next line places it
        // 350 in from the right edge, 200 wide, in the 1920x1080 reference space.
        rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Bottom, 50, 10);
        rectTransform.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Right, 350, 200);
        textLabel.alignment = TextAlignmentOptions.TopRight;
    }
}
