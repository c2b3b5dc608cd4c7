/*
 * Copies text into the label whenever enabled; Close hides the popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupError : MonoBehaviour
{
	public string text;
	public Text tx;
	
	void OnEnable()
	{
		tx.text = text;
	}
	
	public void Close()
	{
		gameObject.SetActive(false);
	}
}
