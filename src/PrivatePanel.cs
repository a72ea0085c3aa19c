/*
 * Hides its own object when ClosePrivatePanel is called.
 */
using UnityEngine;

public class PrivatePanel : MonoBehaviour {
    public void ClosePrivatePanel()
    {
        gameObject.SetActive(false);
    }
}
