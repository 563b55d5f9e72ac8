/*
 * Spawns suds at its own position every 0.1 seconds while EmitOn is in effect, adding each to the
 * shared ShampooController.numberOfSuds that the shower later drains. Spawns are tallied by side
 * of middleXPoint and capped at 50 per side. When useFinishIndicator is set, completion is
 * reported once both sides pass 10. Changes of the emit flag start or stop the step's sound 0.
 */
using UnityEngine;

public class SudController : MonoBehaviour
{

    public GameObject sudPrefab;

    public bool useFinishIndicator;
    public float middleXPoint;
    public bool hasSpawnedMinimumAmountOfSuds;

    bool shouldEmit;
    float timer;
    private float emissionRate = 0.1f;
    private int numberOfSudsSpawned = 0;
    private int maxNumberOfSuds = 60;

    private int maxLeftSuds = 50;
    private int maxRightSuds = 50;

    bool wasEmittingLastFrame;
    private bool hasUsedFinishIndicator;
    private int leftSudsSpawned;
    private int rightSudsSpawned;

    void Start()
    {
    }

    void Update()
    {        
        if (useFinishIndicator && !hasUsedFinishIndicator)
        {
            // Needs at least 11 suds on each side, so covering one side alone never completes.
            if (leftSudsSpawned > 10 && rightSudsSpawned > 10)
            {
                hasUsedFinishIndicator = true;
                hasSpawnedMinimumAmountOfSuds = true;
                ExaminationController.instance.OnInstrumentActionComplete(transform.position);
            }
        }

        timer -= Time.deltaTime;

        if (timer < 0)
        {
            timer = emissionRate;

            if (shouldEmit)
            {
                if(transform.position.x < middleXPoint)
                {
                 
                    // At the cap, return leaves Update at once, so that frame skips the sound
                    // check below, which then runs on the next frame.
                    if(leftSudsSpawned >= maxLeftSuds)
                    {
 
                        return;
                    }
                  
                    leftSudsSpawned += 1;
                }
                else
                {
                
                    if(rightSudsSpawned >= maxRightSuds)
                    {
                        return;
                    }
          
                    rightSudsSpawned += 1;
                }
            
                numberOfSudsSpawned += 1;
                ShampooController.numberOfSuds += 1;
    
                GameObject theSud = Instantiate(sudPrefab);
                Vector3 startPosition = transform.position;
                // Jitters the spawn point by up to 0.375 on x and y, and the sud is then scaled by
                // 2 to 2.25 before it starts pulsing.
                float randomRange = 0.75f;
                startPosition.x += Random.value * randomRange - randomRange / 2.0f;
                startPosition.y += Random.value * randomRange - randomRange / 2.0f;
                theSud.transform.position = startPosition;

                Vector3 theScale = theSud.transform.localScale;
                theScale *= 2f + Random.value * 0.25f;
                theSud.transform.localScale = theScale;

                theSud.SendMessage("StartScaling");
            }
        }

        // Compared with the previous frame, so the sound starts or stops only when the flag
        // changes.
        if (shouldEmit != wasEmittingLastFrame)
        {
            if (shouldEmit)
            {
                AudioLib.instance.PlaySFX(ExaminationController.instance.currentExaminationStep.sfxListOnInstrumentUse[0], true);
                Debug.Log("AUDIO ON");
            }
            else
            {
                AudioLib.instance.StopLoopingSFX();
                Debug.Log("AUDIO OFF");
            }
        }

        wasEmittingLastFrame = shouldEmit;
    }

    public void EmitOn()
    {
        shouldEmit = true;
    }

    public void EmitOff()
    {
        shouldEmit = false;
    }

}
