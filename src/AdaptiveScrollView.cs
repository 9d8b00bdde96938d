using UnityEngine;
using System.Collections.Generic;

//a scroll view that shows a list with the children of content, each named by the index of the item it shows,
//given that item through SetItem and placed by SetLayout
public abstract class AdaptiveScrollView<T> : MonoBehaviour
{
	public Transform content;
	public float gridSize = 100f;
	[HideInInspector] public List<T> data = new List<T>();
	protected Transform[] elements = new Transform[0];
	protected int availableElements;

	protected void Awake()
	{
		elements = new Transform[content.childCount];
		for (int i = 0; i < elements.Length; i++)
			elements[i] = content.GetChild(i);
	}

	public void Reset()
	{
		availableElements = Mathf.Min(elements.Length, data.Count);
		for (int i = 0; i < elements.Length; i++)
		{
			elements[i].gameObject.SetActive(i < availableElements);
			if (i >= availableElements)
				continue;
			elements[i].name = i.ToString();
			SetItem(elements[i], data[i]);
		}
		SetLayout();
	}

	public abstract void SetLayout();

	public abstract void SetItem(Transform t, T o);
}
