/*
 * Every SpawnTime seconds, picks one random tentacle and starts its animation toward a point up
 * and to the right of where it is now.
 */
using UnityEngine;

public class OctopusAnimation : MonoBehaviour {

	public TentacleAnimation[] Tentacles;

	private float passed = 0f;
	public float SpawnTime = 3f;


	// Update is called once per frame
	void Update () {
		passed += Time.deltaTime;
		if (passed > SpawnTime) 
		{
            // Integer Range excludes its maximum, so the offset is 4 to 7 in x and 5 to 9 in y.
            int index = UnityEngine.Random.Range(0, Tentacles.Length);
            Tentacles[index].StartAnimation( Tentacles[index].m_transform.localPosition + new Vector3(4 + UnityEngine.Random.Range(0,4), 5 + UnityEngine.Random.Range(0,5), 0) );

            passed = 0;
		}
	}
}
