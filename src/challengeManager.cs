using UnityEngine;

public class challengeManager : MonoBehaviour
{
    // Each challenge keeps its progress under its own tag.
    public void saveProgress(int challenge, int amount)
    {
        string key = "challenge?tag=" + challenge;
        int progress = 0;
        if (ES2.Exists(key))
        {
            progress = ES2.Load<int>(key);
        }
        ES2.Save(progress + amount, key);
    }
}
