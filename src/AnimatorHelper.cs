/*
 * Wraps the object's Animator so parameter and trigger calls do nothing, and state checks return
 * false, when Awake found no Animator.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class AnimatorHelper : MonoBehaviour
{
	Animator anim = null;
	void Awake()
	{
		anim = GetComponent<Animator>();
	}
	
	public void SetInteger(string parameter, int value) 
	{
		if(anim != null)
		{
			anim.SetInteger(parameter, value);
		}
	}
	
	public void SetTrigger(string trigger) 
	{
		if(anim != null)
		{
			anim.SetTrigger(trigger);
		}
	}
	
	public void ResetTrigger(string trigger) 
	{
		if(anim != null)
		{
			anim.ResetTrigger(trigger);
		}
	}

	public bool IsCurrentState(string stateName, int layer=0) 
	{
		// Compares only against the state currently playing on that layer.
		if(anim != null) return anim.GetCurrentAnimatorStateInfo(layer).IsName(stateName);
		return false;
	}
}
