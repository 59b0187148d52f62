/*
 * Turns holding the pointer on a button into repeated clicks. Pointer down and up set a pressed
 * flag. While the flag is set, Update adds frame time and invokes the button's onClick each time
 * the total passes timeToClick, then restarts the count.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonMouseDown : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    [SerializeField]
    private float timeToClick = 0.1f;

    [SerializeField]
    private Button button;

    private float timeCounter;

    private bool presed; 

    // Update is called once per frame
    private void Update()
    {
        timeCounter += Time.deltaTime;
    
        if (presed)
        {
            if (timeCounter > timeToClick)
            {
                timeCounter = 0;
                button.onClick.Invoke();
            }
        }
        else 
        {
            // Resetting while the pointer is up means the first click fires a full timeToClick
            // after the press, about 0.1 s with the default.
            timeCounter = 0;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        presed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        presed = false;
    }
}
