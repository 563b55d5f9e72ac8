/*
 * Abstract base for the title screen. Play goes straight to the game once a mode has been chosen.
 * Otherwise it opens mode selection with GoToGame and BackToTitle as callbacks. A mode change from
 * the switch button goes through the unlock screen instead.
 */
using UnityEngine;

public abstract class TitleController : MonoSingleton<TitleController>
{
	public AudioClip playSound;

	protected virtual void Start()
	{
		if(SwitchPlayButton.instance != null)
		{
			// This is skipped when no switch button exists, and then OnChangedMode is never
			// called.
			SwitchPlayButton.instance.OnChangedMode += OnChangedMode;
		}
	}

    protected abstract void GoToGame();

	protected virtual void OnPlayButtonClicked()
    {
        AudioSourceTypeUtils.PlayOneShotControlled(this.audioSource, playSound, AudioType.Sound);
        if(SwitchPlayButton.playModeSelected)
        {
            GoToGame();
        }
        else
        {
            GoToModeSelection();
        }
    }

    public virtual void BackToTitle()
    {
        SwitchPlayButton.ShowInstance();
        ControllerSettingsPanel.ShowInstance(true);
        Rentaza.CrossPromo.MoreAppsButtonView.PushInstanceFromExternal();
        Show();
    }

    protected virtual void GoToModeSelection()
    {
        ControllerSettingsPanel.HideInstance(true, null);
        ModeSelection.instance.GoToScreen(GoToGame, BackToTitle);
    }

    protected virtual void OnChangedMode()
    {
        if(SwitchPlayButton.instance != null)
        {
            SwitchPlayButton.instance.Hide();
        }
        Hide();
        UnlockScreen.instance.GoToScreen(GoToGame, BackToTitle);
    }

	protected abstract void Show();
	protected abstract void Hide();
}
