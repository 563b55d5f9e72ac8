/*
 * A showable credits panel whose static instance is found in the scene on first access and cached.
 */
using UnityEngine;

public class ControllerCreditsPanel : ControllerShowablePanel {
    private static ControllerCreditsPanel _instance;

    public static ControllerCreditsPanel instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<ControllerCreditsPanel>();
            }
            return _instance;
        }
    }
}
