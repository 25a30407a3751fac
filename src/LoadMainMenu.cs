using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadMainMenu : MonoBehaviour
{
    private int count = 0;

    // Update is called once per frame
    void Update()
    {
        // The menu scene loads on the second Update, so the current scene gets one frame first.
        count++;
        if (count >= 2)
        {
            SceneManager.LoadScene("Menu");
        }
    }
}
