/*
 * Picks one idle pumpkin at random every 10 to 20 seconds. It runs a 3.5-second scale to 0.9 of
 * the pumpkin's current x and y and back. NotAnimating holds the indices of idle pumpkins. An
 * index is removed when its animation starts and is added back only by the completion callback, so
 * a pumpkin is never picked while it is animating.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PumpkinManager : MonoBehaviour {

    public PumpkinAnimator[] Pumpkins;

    public float Counter = 0;

    public float WaitingTime = 7.5f;

    private Vector3 ScaleTree = new Vector3(0.9f, 0.9f, 1);

    private List<int> NotAnimating = new List<int>();

    void Start()
    {

        // Counter starts at 10 to 20, above the default WaitingTime of 7.5, so the first pumpkin
        // starts on the first frame.
        Counter = UnityEngine.Random.Range(10f, 20f);

        for (int i = 0; i < Pumpkins.Length; i++)
        {
            NotAnimating.Add(i);
        }
    }

    // Update is called once per frame
    void Update()
    {
        Counter += Time.deltaTime;
        // While every pumpkin is busy, Counter keeps growing, so the next one starts on the frame
        // an index returns.
        if (Counter > WaitingTime && NotAnimating.Count > 0)
        {
            Counter = 0;
            WaitingTime = UnityEngine.Random.Range(10f, 20f);

            int index = UnityEngine.Random.Range(0, NotAnimating.Count);
            int TreeIndex = NotAnimating[index];
            NotAnimating.RemoveAt(index);

            Vector3 tempScale = new Vector3(Pumpkins[TreeIndex].m_transform.localScale.x * ScaleTree.x, Pumpkins[TreeIndex].m_transform.localScale.y * ScaleTree.y, Pumpkins[TreeIndex].m_transform.localScale.z * ScaleTree.z);

            // TreeIndex is declared inside this block, so each lambda captures its own index.
            Pumpkins[TreeIndex].StartAnimation(tempScale, Pumpkins[TreeIndex].m_transform.localScale, 3.5f, true, () =>
            {
                NotAnimating.Add(TreeIndex);

            });
        }
        
	}
}
