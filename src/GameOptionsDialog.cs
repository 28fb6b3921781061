/*
 * Shows the game option switches and flips the matching GameOptions flag when one is pressed.
 * Start registers the static instance, finds the GameController-tagged object, paints every switch
 * from the current options, and only then hooks the press-down handlers. Each handler ignores
 * presses from other objects, flips its flag, saves and notifies the level through OptionsChanged,
 * repaints its own switch, and reports the new state to analytics. Draw 3 is the exception: under
 * Vegas scoring the level is asked to show a dialog instead of flipping the flag here.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GameOptionsDialog : MonoBehaviour
{
	/// <summary>
	/// The two sprites swapped onto each button image. Flags named "...Off" map true to switchOff,
	/// while draw3 and Vegas map true to switchOn.
	/// </summary>
	public Sprite switchOn;
	public Sprite switchOff;
	public Button draw3Button;
	public Button vegasButton;
	public Button hintButton;
	public Button soundButton;
	public Button musicButton;
	public Button scoreAnimButton;

	/// <summary>
	/// Set in Start and used as the target of every SendMessage call, so handlers rely on Start
	/// having found a GameController-tagged object.
	/// </summary>
	GameObject level;

	/// <summary>
	/// Assigned in Start, so it stays null until this component has started.
	/// </summary>
	public static GameOptionsDialog gameoptionsdialog;

	void Start () {
		gameoptionsdialog = this;
		level = GameObject.FindGameObjectWithTag ("GameController");

		// Painting runs before the listeners are wired, so each switch already shows the saved
		// state when it first becomes pressable.
		AdjustDraw ();
		AdjustScore ();
		AdjustSound ();
		AdjustHint ();
		AdjustScoreAnim ();
		AdjustMusic ();

		EventTriggerListener.Get(draw3Button.gameObject).onDown = OnDraw3Click;
		EventTriggerListener.Get(vegasButton.gameObject).onDown = OnVegasClick;
		EventTriggerListener.Get(hintButton.gameObject).onDown = OnHintClick;
		EventTriggerListener.Get(soundButton.gameObject).onDown = OnSoundClick;
		EventTriggerListener.Get (musicButton.gameObject).onDown = OnMusicClick;
		EventTriggerListener.Get(scoreAnimButton.gameObject).onDown = OnScoreAnimatinClick;
	}

	public void OnDraw3Click(GameObject go) {
		// The listener passes the pressed GameObject, and the handler returns early unless it is
		// this button.
		if (draw3Button.gameObject != go) {
			return;
		}

		// Under Vegas scoring the flag is left unchanged here, so the analytics value below
		// reports the old draw3 state.
		if (GameOptions.options.IsVegasScore ()) {
			level.SendMessage ("ShowDraw3Dialog");
		} else {
			Draw3Change ();
		}

		// Example: Vegas off and draw3 false means Draw3Change sets it true, so "on" is reported.
		String output = "off";
		if (GameOptions.options.draw3) {
			output = "on";
		}
		AnalyticsHelper.ReportPDEvent ("ui_options", "draw3",output);
	}

	public void Draw3Change() {
		GameOptions.options.draw3 = !GameOptions.options.draw3;
		OptionsChanged ();
		AdjustDraw ();
	}

	public void OnVegasClick(GameObject go) {
		if (vegasButton.gameObject != go) {
			return;
		}

		if (!GameOptions.options.IsVegasScore()) {
			GameOptions.options.SetScoreVegas ();
		} else {
			GameOptions.options.SetScoreStandard ();
		}

		// Only this toggle passes true, so the level's OptionsChanged receives vegasModeChanged =
		// true.
		OptionsChanged (true);
		AdjustScore ();

		String output = "off";
		if (GameOptions.options.IsVegasScore ()) {
			output = "on";
		}
		AnalyticsHelper.ReportPDEvent ("ui_options", "vegas",output);
	}


	public void OnSoundClick(GameObject go) {
		if (soundButton.gameObject != go) {
			return;
		}

		GameOptions.options.soundOff = !GameOptions.options.soundOff;
		OptionsChanged ();
		AdjustSound ();

		// The flag is stored inverted, so soundOff false is reported as "on".
		String output = "on";
		if (GameOptions.options.soundOff) {
			output = "off";
		}
		AnalyticsHelper.ReportPDEvent ("ui_options", "sound",output);
	}
		
	public void OnHintClick(GameObject go) {
		if (hintButton.gameObject != go) {
			return;
		}

		GameOptions.options.autoHintOff = !GameOptions.options.autoHintOff;
		OptionsChanged ();
		AdjustHint ();

		String output = "on";
		if (GameOptions.options.autoHintOff) {
			output = "off";
		}
		AnalyticsHelper.ReportPDEvent ("ui_options", "auto_hint",output);
	}

	public void OnMusicClick(GameObject go) {
		if (musicButton.gameObject != go) {
			return;
		}

		GameOptions.options.musicOff = !GameOptions.options.musicOff;
		OptionsChanged ();
		// Music also sends MusicOptionChange after the save and notify, so the level sees the
		// already-saved flag.
		level.SendMessage ("MusicOptionChange");
		AdjustMusic ();

		String output = "on";
		if (GameOptions.options.musicOff) {
			output = "off";
		}
		AnalyticsHelper.ReportPDEvent ("ui_options", "music",output);
	}

	public void OnScoreAnimatinClick(GameObject go) {
		if (scoreAnimButton.gameObject != go) {
			return;
		}

		GameOptions.options.scoreAnimationOff = !GameOptions.options.scoreAnimationOff;
		OptionsChanged ();
		AdjustScoreAnim ();

		String output = "on";
		if(GameOptions.options.scoreAnimationOff) {
			output = "off";
		}
		AnalyticsHelper.ReportPDEvent ("ui_options", "score_anim",output);
	}

	public void OnHowToPlayClick() {
		// Hides this dialog and the remove-ad button before the level shows the how-to-play panel.
		gameObject.SetActive (false);
		RemoveAD.removead.HideRemoveAdButton ();
		AnalyticsHelper.ReportPDEvent ("ui_options", "how_to_play", string.Empty);

		level.SendMessage ("ShowHowToPlayPanel");
	}

	void AdjustDraw() {
		draw3Button.image.sprite = GameOptions.options.draw3 
		                           ? switchOn
		                           : switchOff;
	}

	void AdjustScore() {
		vegasButton.image.sprite = GameOptions.options.IsVegasScore () 
		                                  ? switchOn
		                                  : switchOff;
	}

	void AdjustSound() {
		soundButton.image.sprite = GameOptions.options.soundOff
		                           ? switchOff
		                           : switchOn;
	}

	void AdjustHint() {
		hintButton.image.sprite = GameOptions.options.autoHintOff
		                            ? switchOff
		                            : switchOn;
	}


	void AdjustScoreAnim() {
		scoreAnimButton.image.sprite = GameOptions.options.scoreAnimationOff
		                               ? switchOff
		                               : switchOn;
	}

	void AdjustMusic() {
		musicButton.image.sprite = GameOptions.options.musicOff
		                            ? switchOff
		                            : switchOn;
	}

	/// <summary>
	/// Saves first, so the level's OptionsChanged handler runs with options already persisted.
	/// vegasModeChanged defaults to false for every toggle except Vegas.
	/// </summary>
	void OptionsChanged(bool vegasModeChanged = false) {
		GameOptions.Save ();
		level.SendMessage ("OptionsChanged", vegasModeChanged);
	}

}
