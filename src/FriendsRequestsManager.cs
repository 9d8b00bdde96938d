using UnityEngine;

//the friends' requests panel of the map, which UiController shows and hides
public class FriendsRequestsManager : MonoBehaviour
{
}
