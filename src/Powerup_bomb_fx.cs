/*
 * Plays a bomb blast as a flare plus inner and outer spark animators, fired by triggers each time
 * the object is enabled. Update watches the first inner spark, so innerSparks must not be empty.
 * When that spark's base layer is in the Finished state, the object is destroyed or deactivated,
 * and Recycle can later move and re-enable it.
 */
using UnityEngine;

public class Powerup_bomb_fx : MonoBehaviour {

	public enum FinishedAction
	{
		Destroy,
		Hide
	}

	public FinishedAction whenFinished;

	public Animator animator_Flare;

	public Animator[] innerSparks;
	public Animator[] outerSparks;

	void OnEnable () {
		StartAnimation();
	}

	void Update () {

		if(innerSparks[0].GetCurrentAnimatorStateInfo(0).IsName("Finished"))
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
	/// The first matching pair sets the rotation, so vertical beats the diagonals, and east or west
	/// alone keeps the identity rotation.
	/// </summary>
	public void SetMask(bool n, bool ne, bool e, bool se, bool s, bool sw, bool w, bool nw)
	{
		if(n || s)
		{
			transform.rotation = Quaternion.Euler(0, 0, 90);
		}
		else if(ne || sw)
		{
			transform.rotation = Quaternion.Euler(0, 0, 45);
		}
		else if(nw || se)
		{
			transform.rotation = Quaternion.Euler(0, 0, -45);
		}
		else
		{
			transform.rotation = Quaternion.identity;
		}
	}

	void StartAnimation()
	{
		animator_Flare.SetTrigger("Flare");

		for(int i = 0; i < innerSparks.Length; i++)
			innerSparks[i].SetTrigger("InnerSpark");
		for(int i = 0; i < outerSparks.Length; i++)
			outerSparks[i].SetTrigger("OuterSpark");
	}

	public void Recycle(Vector3 position)
	{
		transform.position = position;
		gameObject.SetActive(true);
	}
}
