/*
 * Plays the feedback_button sound on each click the event system marks as eligible.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonFx : MonoBehaviour, IPointerClickHandler
{

	#region IPointerClickHandler implementation

	public void OnPointerClick (PointerEventData eventData)
	{
		if (eventData!=null && eventData.eligibleForClick)
		{
			SoundsManager.PlayEffect("feedback_button", -1);
		}
	}

	#endregion
}
