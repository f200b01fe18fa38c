using UnityEngine;

// Its object carries the music's AudioSources.
public class bgmusic : MonoBehaviour
{
    public static bgmusic instance;

    void Awake()
    {
        instance = this;
    }
}
