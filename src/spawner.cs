using UnityEngine;

// The obstacle spawner; startGame only enables it.
public class spawner : MonoBehaviour
{
}
