/*
 * Starts the chosen examination when the scene begins. It enlarges the background on widescreen,
 * caps the frame rate at 60 and clamps GameSettings.examinationIndex to the list. It then
 * activates only that examination's controller and enters the ingame state, whose handler calls
 * StartExamination on that controller. Other code reaches the single engine through the static
 * instance, which is found lazily.
 */
using UnityEngine;
using System.Collections.Generic;

public class DoctorGameEngine : MonoBehaviour {
	
	
	[System.Serializable]
	public class Examination {
		public ExaminationController examinationController;

	}
	public List<Examination> Examinations;
	
	public GameObject selfDestructSparkles;
	
	
	int currentExaminationIndex = 0;
	
	public int overrideExaminationIndexInEditor = -1;
	
	public Camera camFGParticles;

	public GameObject[] FxParticleInstrumentActionComple;

	public GameObject backgroundGO;
	
	public bool  isCursorOverOverlayUI(){
		// Casts a 3D physics ray from the main camera through the mouse position; only a hit
		// collider on layer 5, Unity's built-in UI layer, counts as over the UI.
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit)) {
			if(hit.collider.gameObject.layer==5){
				return true;
			}else{
				return false;
			}
		} else {
			return false;
		}
	}
	

	
	protected static DoctorGameEngine _instance;
	
	
	bool isEditor;


	
	// Use this for initialization
	void Start () {
		
		if(ControllerUI.instance!=null && ControllerUI.instance.isWidescreen) {
			backgroundGO.transform.localScale = new Vector3(1.354142f,1.354142f,1.000000f);
		}
		
		Application.targetFrameRate = 60;
		
		// An out-of-range index, such as 5 with three examinations, is reset to 0 and stored back
		// in GameSettings. With an empty list the index would become -1, so the list needs at
		// least one entry.
		if(GameSettings.examinationIndex > Examinations.Count-1) {
			GameSettings.examinationIndex = 0;
		}

		currentExaminationIndex = Mathf.Min(GameSettings.examinationIndex,Examinations.Count-1); 
		for (int i = 0; i < Examinations.Count; i++) {
			Examinations[i].examinationController.gameObject.active = i==currentExaminationIndex?true:false;
		}
		
		SetApplicationState( ApplicationState.ingame );
		
	}
	
	
	
	
	
	public static DoctorGameEngine instance {
		get {
			if(_instance == null) {
				_instance = FindObjectOfType( typeof( DoctorGameEngine ) ) as DoctorGameEngine;
				if( _instance == null ) {
					Debug.Log( "Warning: there should always be an instance of DoctorGameEngine in the scene." );
				}
			}
			
			return _instance;
		}
	}
	
	
	
	public ApplicationState currentApplicationState;
	ApplicationState previousApplicationState;
	
	public ApplicationState GetPreviousApplicationState () {
		return previousApplicationState;
	}
	
	ExaminationController GetCurrentExaminationController () {
		return Examinations[currentExaminationIndex].examinationController;
	}
	

	
	
	
	
	public void SetApplicationState(ApplicationState targetState) {

		// The old state is kept for GetPreviousApplicationState. Only ingame has a handler; any
		// other state is just recorded.
		previousApplicationState = currentApplicationState;
		currentApplicationState = targetState;

		
		ExaminationController examinationController;
		switch(currentApplicationState)
		{
		case ApplicationState.ingame:			
			examinationController = GetCurrentExaminationController();
			examinationController.StartExamination();			
			break;		
			
		}		



	}
	
	
	
	
	


	
}
