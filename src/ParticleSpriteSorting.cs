using UnityEngine;

/// <summary>
/// Puts the particle renderer on the DoctorTray layer at order 500 so particles draw above tray
/// sprites.
/// </summary>
public class ParticleSpriteSorting : MonoBehaviour {

	// Use this for initialization
	void Start () {
        ParticleSystem mps = gameObject.GetComponent<ParticleSystem>();
        mps.GetComponent<Renderer>().sortingLayerName = "DoctorTray";
        mps.GetComponent<Renderer>().sortingOrder = 500;
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
