using UnityEngine;

/// <summary>
/// Puts the particle renderer on the DoctorTray layer at order 500 so particles draw above tray
/// sprites.
/// </summary>
public class ParticleSpriteSorting : MonoBehaviour {

	// Use this for initialization
	void Start () {
        ParticleSystem particles = gameObject.GetComponent<ParticleSystem>();
        particles.GetComponent<Renderer>().sortingLayerName = "DoctorTray";
        particles.GetComponent<Renderer>().sortingOrder = 500;
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
