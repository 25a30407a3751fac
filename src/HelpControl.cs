/*
 * Help overlay that hides itself on Awake; opening it in-game (menuMode 1) hides the sibling menu
 * panel, and Close shows that panel again unless passed false.
 */
using UnityEngine;

public class HelpControl : MonoBehaviour {

    private GameObject menuPanel;
    private MenuControl menuControl;

    void Awake() {
        menuPanel = transform.parent.Find("Panel").gameObject;
        menuControl = transform.parent.GetComponent<MenuControl>();
        this.gameObject.SetActive(false);
    }

    public void Open() {
        gameObject.SetActive(true);

        // are we in-game?
        if (menuControl.menuMode == 1) {
            menuPanel.SetActive(false);
        }
    }

    public void Close(bool affectMenuPanel = true) {
        gameObject.SetActive(false);
        if (affectMenuPanel) {
            menuPanel.SetActive(true);
        }
    }
}
