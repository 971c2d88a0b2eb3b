using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// On-screen hold button for the ride controls: pressed while a finger is down on it.
/// </summary>
public class ControlButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

	[HideInInspector]
	public bool isPressed;

	public void OnPointerDown(PointerEventData eventData)
	{
		isPressed = true;
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		isPressed = false;
	}
}
