using UnityEngine;

//marks the analytics object until Anal takes it over on Awake and removes this component
public class Analytics : MonoBehaviour
{
}
