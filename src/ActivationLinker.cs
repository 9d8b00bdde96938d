/*
 * Mirrors the source object's hierarchy activity onto every direct child of this object, which are
 * cached once in Awake. Each FixedUpdate treats the first child's activeSelf as the state of the
 * whole group and toggles all children when it disagrees with the source.
 */
using UnityEngine;

public class ActivationLinker : MonoBehaviour 
{
    public GameObject source;
    private GameObject[] children;
	// Use this for initialization
	void Awake () 
    {
        children = new GameObject[transform.childCount];
        for (int iter = 0; iter < children.Length; ++iter)
        {
            children[iter] = transform.GetChild(iter).gameObject;
        }
	}
	
	void FixedUpdate () 
    {
        if (source == null || children == null || children.Length == 0)
            return;

        // Children added after Awake are not in the array and are left alone.
        if (source.activeInHierarchy && !children[0].activeSelf)
        {
            for (int iter = 0; iter < children.Length; ++iter)
            {
                children[iter].SetActive(true);
            }
        }
        else if (!source.activeInHierarchy && children[0].activeSelf)
        {
            for (int iter = 0; iter < children.Length; ++iter)
            {
                children[iter].SetActive(false);
            }
        }
	}
}
