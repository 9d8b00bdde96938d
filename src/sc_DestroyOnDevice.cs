/*
 * When destroyOnAndroid is set, Awake destroys or disables either this whole GameObject or the
 * chosen component, depending on action and target. With the component target and no
 * componentToDestroy assigned, the whole GameObject is used. Destroying a component also removes
 * this script, while disabling one leaves the script in place.
 */
using System;
using UnityEngine;

public class sc_DestroyOnDevice : MonoBehaviour
{
	public sc_DestroyOnDevice.Action action;

	public sc_DestroyOnDevice.Target target;

	public MonoBehaviour componentToDestroy;

	public bool destroyOnIOS;

	public bool destroyOnIpad;

	public bool destroyOnIPhone;

	public bool destroyOnAndroid;

	public bool destroyOnAmazon;

	public bool destroyOnWindowsPhone;

	public bool destroyOnWebPlayer;

	private void Awake()
	{
		if (this.destroyOnAndroid)
		{
			if (this.action == sc_DestroyOnDevice.Action.Destroy)
			{
				// A missing componentToDestroy falls back to the GameObject even when the target
				// is component.
				if (this.target == sc_DestroyOnDevice.Target.gameobject || this.componentToDestroy == null)
				{
					UnityEngine.Object.Destroy(base.gameObject);
				}
				else if (this.target == sc_DestroyOnDevice.Target.component)
				{
					UnityEngine.Object.Destroy(this.componentToDestroy);
					// This script removes itself as well, since it has nothing left to do.
					UnityEngine.Object.Destroy(this);
				}
			}
			else if (this.action == sc_DestroyOnDevice.Action.Disable)
			{
				if (this.target == sc_DestroyOnDevice.Target.gameobject || this.componentToDestroy == null)
				{
					// Disabling the GameObject also stops this script along with it.
					base.gameObject.SetActive(false);
				}
				else if (this.target == sc_DestroyOnDevice.Target.component)
				{
					this.componentToDestroy.enabled = false;
				}
			}
		}
	}

	public enum Target
	{
		gameobject,
		component
	}

	public enum Action
	{
		Destroy,
		Disable
	}
}
