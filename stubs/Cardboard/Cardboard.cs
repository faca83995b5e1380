// Stand-in for the Cardboard headset SDK: only the members the game sets. No headset or sensor is
// here, so nothing moves the head and the VR mode is only a flag.
using UnityEngine;

public class Cardboard : MonoBehaviour
{
    public bool VRModeEnabled;
}

public class CardboardHead : MonoBehaviour
{
    public bool trackRotation = true;
}

public class CardboardReticle : MonoBehaviour
{
}
