/*
 * A simple info dialog: SetValues fills in the title, message and OK label and stores an optional
 * callback, and OnClick runs that callback before destroying the dialog.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class InfoDialogController : MonoBehaviour
{
	[SerializeField]
	private Text title;

	[SerializeField]
	private Text message;

	[SerializeField]
	private Text okButtonText;

	private Action onClose = null;
	
	public void SetValues(string title, string message, string ok, Action onClose = null)
	{
		this.title.text = title;
		this.message.text = message;
		this.okButtonText.text = ok;
		// Passing no callback replaces any stored one with null.
		this.onClose = onClose;
	}

	public void OnClick()
	{
		if(this.onClose != null)
		{
			this.onClose();
		}
		Destroy(this.gameObject);
	}
}
