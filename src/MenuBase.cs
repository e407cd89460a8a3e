/*
 * Shared base for the menu screens. Start resets both page markers to Main, records the screen
 * size and dpi in Stats and on the component, and caches the TitleImage child. Subclasses call
 * base.Start first, then use title to read or write the text of TitleImage's Text child.
 */
using UnityEngine;
using UnityEngine.UI;

#region BranoRen
using branoren;
#endregion

public class MenuBase : MonoBehaviourDispatcher {
	public enum Page {About, Confirmation, HighScores, HighScoreInput, HighScoreResult, InAppPurchase, Main, Pause, Options, Tutorial};

	#region Protected vars
	protected Page currentPage;
	protected Page previousPage;

	protected int menuWidth;
	protected int menuHeight;

	protected Transform titleTransform;
	#endregion

	#region MenuBase implementaion
	public virtual void Start () {
		currentPage = Page.Main;
		previousPage = Page.Main;
		
		Stats.setValue("Screen.height", Screen.height);
		Stats.setValue("Screen.width", Screen.width);
		Stats.setValue("Screen.dpi", Screen.dpi);
		menuWidth = Screen.width;
		menuHeight = Screen.height;

		titleTransform = transform.FindChild("TitleImage");
	}
	#endregion

	#region Protected methods
	/// <summary>
	/// Looks up the Text child on every access, so it works only after Start has cached
	/// titleTransform.
	/// </summary>
	protected string title {
		get {
			Transform textTransform = titleTransform.FindChild("Text");
			Text _text = textTransform.GetComponent<Text> ();
			return _text.text;
		}
		set {
			Transform textTransform = titleTransform.FindChild("Text");
			Text _text = textTransform.GetComponent<Text> ();
			_text.text = value;
		}
	}
	#endregion
}
