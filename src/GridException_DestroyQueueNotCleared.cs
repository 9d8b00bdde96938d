/*
 * Exception type with no message or data; only its type identifies the failure.
 */
using System;
using UnityEngine;
using UnityEngine.UI;


public class GridException_DestroyQueueNotCleared : Exception
{
	public GridException_DestroyQueueNotCleared()
	{

	}
}
