/*
 * Spins the object about its local forward axis by elapsed real time, so timeScale does not affect
 * it.
 */
using UnityEngine;

public class Rotate : MonoBehaviour {
    float deltaTime;
    float mRotationSpeed = 2f;
    float prevTime;
    public bool stopRotating;

    void OnEnable() {
        prevTime = Time.realtimeSinceStartup;
    }

    void Update() {
        if (stopRotating) {
            // prevTime is refreshed while stopped, so resuming causes no jump.
            prevTime = Time.realtimeSinceStartup;
            return;
        }

        deltaTime = Time.realtimeSinceStartup - prevTime;
        transform.RotateAroundLocal(Vector3.forward, -1 * mRotationSpeed * deltaTime);
        prevTime = Time.realtimeSinceStartup;
    }
}
