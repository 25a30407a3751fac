/*
 * Modal key capture. ShowInputPanel shows a localized prompt, enables the component so Update
 * polls, and blocks player keyboard input. The first non-Escape key pressed goes to
 * InputSystem.ReturnKey and closes the panel; Cancel closes it without a key.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class InputSystemControl : MonoBehaviour
{
	private GameObject panel;
	private Text msgText;
	private PlayerControl pc;
  void Awake()
	{
		panel = transform.Find("Panel").gameObject;
		msgText = panel.transform.Find("Text").GetComponent<Text>();
		pc = GameObject.FindGameObjectWithTag("Player").GetComponent<PlayerControl>();
		// Starts disabled so Update only polls while the panel is shown.
		enabled = false;
		panel.SetActive(false);
	}
  void Update()
	{
		if (Input.GetButtonDown("Cancel"))
		{
			CloseInputPanel();
			return;
		}
		// Every KeyCode is checked each frame, so keys pressed in the same frame each reach
		// ReturnKey.
		foreach (KeyCode kcode in System.Enum.GetValues(typeof(KeyCode)))
		{
			if (Input.GetKeyDown(kcode))
			{
				if (kcode != KeyCode.Escape)
					ReturnKey(kcode);
			}
		}
	}
	private void ReturnKey(KeyCode key)
	{
		InputSystem.ReturnKey(key);
		CloseInputPanel();
	}
	public void ShowInputPanel(string itemName)
	{
		msgText.text = Lang.Get(6, 65, itemName);
		enabled = true;
		if (pc)
		{
			pc.blockKeyboard = true;
		}
		panel.SetActive(true);
	}
	public void CloseInputPanel()
	{
		enabled = false;
		if (pc)
		{
			pc.blockKeyboard = false;
		}
		panel.SetActive(false);
	}
}
