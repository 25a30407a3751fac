/*
 * Opens the address in url through Unity's Application.OpenURL when OpenURL is invoked.
 */
using UnityEngine;
using UnityEngine.UI;

public class URLIntegration : MonoBehaviour
{
    public string url;

    public void OpenURL()
    {
        Application.OpenURL(url);
    }
}
