/*
 * While isActive, turns the object about z toward target degrees at speed degrees per second,
 * starting from 360 and stopping exactly on the target.
 */
using UnityEngine;

public class RadialDial : MonoBehaviour {

    public float target;

    public bool isActive = false;

    public float speed = 45.0f;

    private float currentAngle = 360;

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (isActive) {
            // Non-positive targets are remapped as 360 - target: 0 becomes 360 and -90 becomes
            // 450.
            if (target <= 0) {
                target = 360 - target;
            }

            if (currentAngle < target) {
                currentAngle += Time.deltaTime * speed;
                // Clamping keeps the angle from overshooting and swinging back and forth around
                // the target.
                if (currentAngle > target) {
                    currentAngle = target;
                }
            } else {
                currentAngle -= Time.deltaTime * speed;
                if (currentAngle < target) {
                    currentAngle = target;
                }
            }

            // The angle is negated, so a rising angle turns the opposite way to Unity's positive z
            // rotation.
            transform.localEulerAngles = new Vector3(0, 0, -currentAngle);
        }
    }
}
