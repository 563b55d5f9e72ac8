/*
 * Abstract base for the play-mode screen. GoToScreen stores the caller's success and cancel
 * callbacks and shows the screen. The buttons then choose touch or toy play and report back
 * through those callbacks. Toy play while locked hands off to the unlock screen, which gets
 * RaiseSuccessCallback and BackToModeSelection so it can finish or return here.
 */
using UnityEngine;

public abstract class ModeSelection : MonoSingleton<ModeSelection>
{
    public AudioClip modeSelectedSound;
    public AudioClip backButtonSound;

    public delegate void OnCancelHandler();
    public OnCancelHandler onCancel;
    
    public delegate void OnSuccessHandler();
    public OnSuccessHandler onSuccess;

    protected abstract void Show();
    protected abstract void Hide();

    public virtual void GoToScreen(OnSuccessHandler onSuccess = null, OnCancelHandler onCancel = null)
    {
        // Each call replaces both callbacks, so a handler from an earlier visit never fires on
        // this one.
        this.onSuccess = onSuccess;
        this.onCancel = onCancel;

        Rentaza.CrossPromo.MoreAppsButtonView.PullInstance(null);

        this.Show();
    }

    protected virtual void ToyButtonClicked()
    {
        AudioSourceTypeUtils.PlayOneShotControlled(this.audioSource, modeSelectedSound, AudioType.Sound);
        if(BRILELORManager.instance.unlocked)
        {
            BRILELORManager.instance.toyMode = true;
            RaiseSuccessCallback();
        }
        else
        {
            // This screen is hidden while unlocking, and cancelling the unlock shows it again; a
            // completed unlock sets toy play before reporting success.
            UnlockScreen.instance.GoToScreen(delegate { BRILELORManager.instance.toyMode = true; RaiseSuccessCallback(); }, BackToModeSelection);
            Hide();
        }
    }

    protected virtual void FingerButtonClicked()
    {
        AudioSourceTypeUtils.PlayOneShotControlled(this.audioSource, modeSelectedSound, AudioType.Sound);
        BRILELORManager.instance.toyMode = false;
        RaiseSuccessCallback();
    }

    protected virtual void BackButtonClicked()
    {
        AudioSourceTypeUtils.PlayOneShotControlled(this.audioSource, backButtonSound, AudioType.Sound);
        RaiseCancelCallback();
    }

    protected void RaiseCancelCallback()
    {
        if(onCancel != null)
        {
            onCancel();
        }
    }

    protected void RaiseSuccessCallback()
    {
        if(onSuccess != null)
        {
            onSuccess();
        }
        
        // This is set after the callback, so later title play presses skip this screen.
        SwitchPlayButton.playModeSelected = true;
    }

    protected virtual void BackToModeSelection()
    {
        Show();
    }
}
