/*
 * Shows this object only while the current payment status is in activeIf, checking on start and on
 * each resume from pause.
 */
using UnityEngine;
using System.Collections.Generic;

public class ApplePayDependent : MonoBehaviour {

	public List<RentazaPay.Status> activeIf;

	void Start () 
	{
		UpdateState();
	}

	void OnApplicationPause(bool pauseStatus)
	{
		if(!pauseStatus)
		{
			UpdateState();
		}
	}

	void UpdateState()
	{		
		gameObject.SetActive(activeIf.Contains(RentazaPay.applePayEnabled));
	}
}
