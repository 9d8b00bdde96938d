/*
 * Starts one idle tree's squash at random intervals of 1 to 5 seconds after the first. A random
 * index is taken from NotAnimating, and that tree shrinks to 0.9 of its current height over 3.5
 * seconds and back over 1.75. The completion callback returns the index to the pool, so a tree is
 * never picked again before it finishes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TreeGroupManager : MonoBehaviour {

    public TreeAnimation[] Trees;

    public float Counter = 0;

    public float WaitingTime = 7.5f;

    private Vector3 ScaleTree = new Vector3(1, 0.9f, 1);

    private List<int> NotAnimating = new List<int>();

    void Start()
    {
        
        // Counter starts at 3 to 8 against the default WaitingTime of 7.5. The first tree
        // therefore starts at once, or after up to about 4.5 seconds.
        Counter = UnityEngine.Random.Range(3f, 8f);

        for (int i = 0; i < Trees.Length; i++)
        {
            NotAnimating.Add(i);
        }
    }

    // Update is called once per frame
    void Update()
    {
        Counter += Time.deltaTime;
        // While every tree is busy, Counter keeps growing, so the next tree starts on the frame an
        // index returns.
        if (Counter > WaitingTime && NotAnimating.Count > 0)
        {
            Counter = 0;
            WaitingTime = UnityEngine.Random.Range(1f, 5f);

            int index = UnityEngine.Random.Range(0, NotAnimating.Count);
            int TreeIndex = NotAnimating[index];
            NotAnimating.RemoveAt(index);

            Vector3 tempScale = new Vector3(Trees[TreeIndex].m_transform.localScale.x * ScaleTree.x, Trees[TreeIndex].m_transform.localScale.y * ScaleTree.y, Trees[TreeIndex].m_transform.localScale.z * ScaleTree.z);

            // TreeIndex is declared inside this block, so each lambda captures its own index.
            Trees[TreeIndex].StartAnimation(tempScale, Trees[TreeIndex].m_transform.localScale, 3.5f, true, () =>
            {
                NotAnimating.Add(TreeIndex);

            });
        }
        
	}
}
