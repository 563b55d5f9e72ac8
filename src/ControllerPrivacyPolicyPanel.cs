/*
 * A showable privacy policy panel; its static instance is located with FindObjectOfType on first
 * access and then cached while non-null.
 */
using UnityEngine;

public class ControllerPrivacyPolicyPanel : ControllerShowablePanel {
    private static ControllerPrivacyPolicyPanel _instance;

    public static ControllerPrivacyPolicyPanel instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<ControllerPrivacyPolicyPanel>();
            }
            return _instance;
        }
    }
}
