/*
 * At Start, turns on the camera's depth texture when no depth mode is set, and leaves any existing
 * mode unchanged.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class EnableCameraDepthInForward: MonoBehaviour
{
    void Start()
    {
       Set(); 
    }

    private void Set()
    {
        if(GetComponent<Camera>().depthTextureMode == DepthTextureMode.None)
        {
            GetComponent<Camera>().depthTextureMode = DepthTextureMode.Depth;
        }
    }
}
