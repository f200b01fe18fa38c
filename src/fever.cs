using UnityEngine;

public class fever : MonoBehaviour
{
    public bool isFever;
    public gameManager gameManagerScript;

    public void toggleFever(bool state)
    {
        isFever = state;
        // When fever ends the streak multiplier goes back to 0.
        if (!state)
        {
            gameManagerScript.resetFeverMultiplier();
        }
    }

    public void resetFever()
    {
        toggleFever(false);
    }
}
