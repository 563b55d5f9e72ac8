/*
 * Treats a list of GameObjects as animation frames, keeping exactly one of them active and moving
 * on every timePerFrame seconds while active. Start either shows a frame at once or hides every
 * frame, and TurnOn and TurnOff switch the cycle later on.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectFrameAnimator : MonoBehaviour {

    public List<GameObject> frames;
    public float timePerFrame;

    public bool isActiveOnStart;

    private float timer;
    private bool isActive;
    private int currentFrame;

    private void Start() {
        if (isActiveOnStart) {
            isActive = true;
            // currentFrame starts at 0 and is incremented before use, so the first frame shown is
            // index 1; with a single frame it wraps to 0.
            SetNextFrame();
            timer = timePerFrame;
        } else {
            TurnOff();
            timer = timePerFrame;
        }
    }

    private void Update() {
        if (isActive) {
            timer -= Time.deltaTime;
            if (timer < 0) {
                SetNextFrame();
                timer = timePerFrame;
            }
        }
    }

    private void SetNextFrame() {
        currentFrame++;
        // Wraps around, so with 3 frames the order is 1, 2, 0, 1, and so on.
        if (currentFrame >= frames.Count) {
            currentFrame = 0;
        }
        for (int i = 0; i < frames.Count;i++) {
            if (i == currentFrame) {
                frames[i].SetActive(true);
            } else {
                frames[i].SetActive(false);
            }
        }
    }

    /// <summary>
    /// The timer is not reset, so the next advance comes after whatever time was left on it.
    /// </summary>
    public void TurnOn() {
        isActive = true;
        SetNextFrame();
    }

    public void TurnOff() {
        isActive = false;
        foreach(GameObject obj in frames) {
            obj.SetActive(false);
        }
    }
}
