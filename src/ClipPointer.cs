/*
 * Inspector links to a previous and a next Transform.
 */
using UnityEngine;

public class ClipPointer : MonoBehaviour
{
	public Transform previous;
	public Transform next;
}
