/*
 * Serializable data for a drifting cloud, editable in the Inspector.
 */
using UnityEngine;
[System.Serializable]
public class Cloud
{
	public float m_MoveSpeed;
	public GameObject m_Cloud;
	public GameObject m_CloudFollower;
	public Vector3 m_OriginalLocalPos;
}
