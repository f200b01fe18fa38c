// Stand-in for the haptics plugin's controller: a device, not rebuilt; a light impact does nothing here.
using UnityEngine;

public class iOSHapticController : MonoBehaviour
{
    public static iOSHapticController instance;

    void Awake()
    {
        instance = this;
    }

    public void TriggerImpactLight() { }
}
