/*
 * Runs the upgrade screen. On Start it gathers the numbered slide images under the purchase panel,
 * hides them, scatters them slightly and then disables itself until show is called. While enabled,
 * Update reveals the slides one at a time. show pauses the game through the sibling PauseMenu and
 * hide undoes both. The buy and restore buttons call StoreKit and report the outcome as
 * InAppPurchaseEvent objects dispatched through the StoreKitDecorator on the same object; when the
 * store call returns false, the alert panel is shown instead.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

#region BranoRen
using branoren;
#endregion

[AddComponentMenu("Scripts/Controls/InAppPurchaseMenu")]

public class InAppPurchaseMenu : MenuBase {
	#region Public vars
	public StoreKitDecorator storeKitEventListener;
	#endregion

	#region Private vars
	/// <summary>
	/// Set in Awake and read through the instance property.
	/// </summary>
	private static InAppPurchaseMenu _instance;

	private List<Image> slideList = new List<Image>();
	private int currentSlideIndex = 0;
	private float nextSlideDelay = 0f;

	private Transform inAppPurchaseTransform;
	private Transform confirmationTransform;
	#endregion

	#region MenuBase implementaion
	public void Awake() {
		_instance = this;
	}
	
	public override void Start () {
		base.Start();
		
		storeKitEventListener = GetComponent<StoreKitDecorator> ();

		// Panels
		inAppPurchaseTransform = transform.FindChild("InAppPurchasePanel");
		confirmationTransform = transform.FindChild("ConfirmationPanel");

		// Images
		Transform slidePanelTransform = inAppPurchaseTransform.FindChild("Panel");
		Transform imagesPanelTransform = slidePanelTransform.FindChild("ImagesPanel");
		// Walks Image_1, Image_2 and so on, and stops at the first missing number, so a gap in the
		// numbering drops every later slide.
		for(int i = 1; imagesPanelTransform.FindChild("Image_" + i ) ; i++) {
			Transform slideTransform = imagesPanelTransform.FindChild("Image_" + i);
			Image slideImage = slideTransform.GetComponent <Image> ();
			// Each slide starts fully transparent and shifted by up to 40 units on x and y.
			slideImage.color = new Color(1f, 1f, 1f, 0f);
			slideTransform.localPosition += new Vector3(UnityEngine.Random.Range(-40f, 40f), UnityEngine.Random.Range(-40f, 40f), 0f);

			slideList.Add(slideImage);
		}
		
		// Other
		enabled = false;
	}
	
	public void Update () {
		// Unscaled time keeps the slideshow independent of Time.timeScale.
		nextSlideDelay += Time.unscaledDeltaTime;
		// Once more than a second has built up, the next slide is picked. The index is clamped to
		// the last slide, so with three slides it goes 0, 1, 2 and then stays at 2.
		if(nextSlideDelay > 1) {
			currentSlideIndex = Mathf.Clamp(currentSlideIndex + 1, 0, slideList.Count - 1);
			nextSlideDelay = 0f;
		}
		Image _slide = slideList[currentSlideIndex];
		Color _color = _slide.color;
		// Alpha rises by 2 per second, so a slide is fully shown 0.5 s after it is picked. hide
		// resets neither the index nor the alphas, so a later show continues where it stopped.
		_color.a = Mathf.Clamp01(_color.a + 2f * Time.unscaledDeltaTime);
		_slide.color = _color;
	}
	#endregion
	
	#region Public methods
	public static InAppPurchaseMenu instance {
		get {
			// Throws rather than returning null when no instance has run Awake.
			if(_instance != null) return _instance;
			else throw new UnityEngine.UnityException("InAppPurchaseMenu instance is not initialized.");
		}
	}
	
	public void show(Transform cautionLineTransform) {
		title = "R-Climber";
		titleTransform.gameObject.SetActive(true);

		inAppPurchaseTransform.gameObject.SetActive(true);
		// Enabling the component starts the slideshow in Update.
		enabled = true;
		
		PauseMenu pauseMenu = GetComponent<PauseMenu>();
		pauseMenu.pauseGame = true;
	}

	public void hide() {
		inAppPurchaseTransform.gameObject.SetActive(false);
		confirmationTransform.gameObject.SetActive(false);
		
		enabled = false;
		
		PauseMenu pauseMenu = GetComponent<PauseMenu>();
		pauseMenu.pauseGame = false;
	}
	#endregion
	
	#region Private methods
	protected void showAlert(string label, bool continueButton) {
		confirmationTransform.gameObject.SetActive(true);

		Transform panelTransform = confirmationTransform.FindChild("Panel_1");
		Transform labelTransform = panelTransform.FindChild("Text");
		Text _text = labelTransform.GetComponent<Text>();
		_text.text = label;

		Transform buttonTransform = confirmationTransform.FindChild("ContinueButton");
		buttonTransform.gameObject.SetActive(continueButton);
	}

	public void backButtonClick() {
		storeKitEventListener.dispatchEvent(new InAppPurchaseEvent("upgradeCancel"));
	}

	public void continueButtonClick() {
		// Continue, which the failure alerts show, reports the upgrade as failed.
		storeKitEventListener.dispatchEvent(new InAppPurchaseEvent(InAppPurchaseEvent.UPGRADE_ERROR));
	}

	public void restoreButtonClick() {
		// A true result from StoreKit.Restore counts as a completed upgrade. Otherwise the alert
		// is shown with its continue button.
		if(StoreKit.Restore()) storeKitEventListener.dispatchEvent(new InAppPurchaseEvent(InAppPurchaseEvent.UPGRADE_COMLETE));
		else showAlert("Nothing to restore.", true);
	}

	public void upgradeButtonClick() {
		if(StoreKit.Buy()) storeKitEventListener.dispatchEvent(new InAppPurchaseEvent(InAppPurchaseEvent.UPGRADE_COMLETE));
		else showAlert("The upgrade was not bought.", true);
	}
	#endregion
}
