using UnityEngine;
using System.Collections.Generic;

//a scroll view that shows a long list with few elements: the children of content are reused as it scrolls,
//each named by the index of the item it shows, given that item through SetItem and placed by SetLayout
public abstract class AdaptiveScrollView<T> : MonoBehaviour
{
	public Transform content;
	public float gridSize = 100f;
	[HideInInspector] public List<T> data = new List<T>();
	protected Transform[] elements = new Transform[0];
	protected int availableElements;
	int firstShown = -1;

	protected void Awake()
	{
		elements = new Transform[content.childCount];
		for (int i = 0; i < elements.Length; i++)
			elements[i] = content.GetChild(i);
	}

	public void Reset()
	{
		availableElements = Mathf.Min(elements.Length, data.Count);
		firstShown = -1;
		Show(0);
	}

	void Update()
	{
		//the item at the start of the view, from how far the content has scrolled
		int first = (int)((Mathf.Abs(content.localPosition.x) + Mathf.Abs(content.localPosition.y)) / gridSize);
		Show(Mathf.Clamp(first, 0, data.Count - availableElements));
	}

	void Show(int first)
	{
		if (first == firstShown)
			return;
		firstShown = first;
		for (int i = 0; i < elements.Length; i++)
		{
			elements[i].gameObject.SetActive(i < availableElements);
			if (i >= availableElements)
				continue;
			elements[i].name = (first + i).ToString();
			SetItem(elements[i], data[first + i]);
		}
		SetLayout();
	}

	public abstract void SetLayout();

	public abstract void SetItem(Transform t, T o);
}
