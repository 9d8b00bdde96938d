using UnityEngine;

//the Home scene's UI root, which sc_DeviceHardwareControls is linked to
public class HomeUiManager : MonoBehaviour
{
}
