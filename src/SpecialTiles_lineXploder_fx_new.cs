/*
 * Plays the line explosion with animators. Enabling the object fires the flare trigger and inner
 * and outer spark triggers on the right and left animators. Update destroys or hides the object
 * once the right inner animator's base layer is in Finished. SetMask points the object along the
 * first matching direction axis. Recycle moves and re-enables a hidden instance, which restarts
 * the triggers through OnEnable.
 */
using UnityEngine;

public class SpecialTiles_lineXploder_fx_new : MonoBehaviour {

	public enum FinishedAction
	{
		Destroy,
		Hide
	}

	public FinishedAction whenFinished;

	public Animator animator_Flare;

	public Animator animator_Right_Inner;
	public Animator animator_Right_Outer;

	public Animator animator_Left_Inner;
	public Animator animator_Left_Outer;

	void OnEnable () {
		StartAnimation();
	}

	void Update () {

		if(animator_Right_Inner.GetCurrentAnimatorStateInfo(0).IsName("Finished"))
		{
			switch (whenFinished) 
			{
			case FinishedAction.Destroy:
				Destroy(gameObject);
				break;
			case FinishedAction.Hide:
				gameObject.SetActive(false);
				break;
			}
		}
	}

	/// <summary>
	/// Vertical is checked first, then horizontal, then the diagonals. With no flag set, the
	/// current rotation stays.
	/// </summary>
	public void SetMask(bool n, bool ne, bool e, bool se, bool s, bool sw, bool w, bool nw)
	{
		if(n || s)
		{
			transform.rotation = Quaternion.Euler(0, 0, 90);
		}
		else if(e || w)
		{
			transform.rotation = Quaternion.Euler(0, 0, 0);
		}
		else if(ne || sw)
		{
			transform.rotation = Quaternion.Euler(0, 0, 45);
		}
		else if(nw || se)
		{
			transform.rotation = Quaternion.Euler(0, 0, -45);
		}
	}

	void StartAnimation()
	{
		animator_Flare.SetTrigger("Flare");

		animator_Right_Inner.SetTrigger("InnerSpark");
		animator_Right_Outer.SetTrigger("OuterSpark");
		
		animator_Left_Inner.SetTrigger("InnerSpark");
		animator_Left_Outer.SetTrigger("OuterSpark");
	}

	public void Recycle(Vector3 position)
	{
		transform.position = position;
		gameObject.SetActive(true);
	}
}
