/*
 * Animates one bug character. BeginJumping shrinks it to zero scale, then after startDelay grows
 * it back over 2 seconds. A gum bug then bounces in place; any other bug jumps back and forth
 * between two targets through a chain of iTween tweens whose oncomplete callbacks alternate JumpUp
 * and JumpDown. Freeze cancels the chain, moves the bug to freezeTarget and shows the ice cube.
 * Update plays jump sounds when the texture swapper changes to index 1 and moves the eyes
 * randomly.
 */
using UnityEngine;
using System.Collections;

public class Bug : MonoBehaviour
{
  public AudioClip[] bugVOList;
  public AudioClip jumpUpClip;
  public AudioClip jumpClip2;
  public AudioClip jumpClip3;
  public EyeMovement leftEye;
  public EyeMovement rightEye;
  public TextureSwapFromBonePosition textureSwapper;
  public Animation characterAnimation;

  public Transform jumpTarget1;
  public Transform jumpTarget2;
  public Transform freezeTarget;
  public float startDelay;
  public GameObject iceCube;

  public bool isGumBug;

  string jumpUpAnimation = "JumpUp";
  string jumpDownAnimation = "JumpDown";

  /// <summary>
  /// Target of the next landing, alternating between 1 and 2; JumpDown assigns no other value.
  /// </summary>
  int currentJumpTarget = 1;
  /// <summary>
  /// Every tween target is given this z, so the bug moves only in x and y.
  /// </summary>
  float startZPosition;

  float jumpTime = 1.0f;
  float randomLookTimer = 1.0f;
  bool lookAtRandomPosition;

  /// <summary>
  /// Scale the bug had before BeginJumping zeroed it; the grow tween restores it.
  /// </summary>
  Vector3 targetScale;

  public void BeginJumping()
  {
    // Must be recorded before the first jump, because every later target uses it.
    startZPosition = transform.position.z;

    if(!isGumBug)
      transform.position = new Vector3(jumpTarget1.position.x, jumpTarget1.position.y, startZPosition);

    lookAtRandomPosition = true;
    leftEye.lookMode = EyeMovement.LookMode.LookAtPosition;
    rightEye.lookMode = EyeMovement.LookMode.LookAtPosition;

    targetScale = transform.localScale;
    transform.localScale = Vector3.zero;

    StartCoroutine(BeginJumpingDelayed());
  }

  IEnumerator BeginJumpingDelayed()
  {
    yield return new WaitForSeconds(startDelay);

    AudioLib.instance.PlayPatientVO(bugVOList);

    // Grows back from zero over 2 seconds while the first jump starts.
    iTween.ScaleTo(gameObject, iTween.Hash("scale", targetScale, "time", 2.0f));

    if(isGumBug)
      characterAnimation.Play("Bounce");
    else
      JumpUp(); 
  }

  public void MoveToFreezePosition()
  {
    // Stopping the tweens also stops the JumpUp/JumpDown chain, since each link starts only from
    // the previous tween's oncomplete.
    iTween.Stop(gameObject);

    if(!isGumBug)
    {
      Vector3 newPosition = freezeTarget.position;
      newPosition.z = transform.position.z;
      iTween.MoveTo(gameObject, iTween.Hash("position", newPosition, "time", 1.0f, "easetype", iTween.EaseType.easeInQuad));
    }
  }

  public void TurnOnFreeze()
  {
    iceCube.SetActive(true);
    characterAnimation.Stop();

    if (isGumBug)
    {
      // A gum bug is played and stopped 0.1 seconds later to rewind its clip.
      StartCoroutine(SetToBeginning());
    }
  }

  //for gum bugs, need to reset the clip to the beginning.
  IEnumerator SetToBeginning()
  {
    characterAnimation.Play();
    yield return new WaitForSeconds(0.1f);
    characterAnimation.Stop();
  }


  public void Freeze()
  {
    StartCoroutine(FreezeRoutine());
  }
  
  IEnumerator FreezeRoutine()
  {
    iTween.Stop(gameObject);

    if(!isGumBug)
    {
      Vector3 newPosition = freezeTarget.position;
      newPosition.z = transform.position.z;
      iTween.MoveTo(gameObject, iTween.Hash("position", newPosition, "time", 1.5f, "easetype", iTween.EaseType.easeInQuad));
    }

    // The 2-second wait outlasts the 1.5-second move before the ice cube appears.
    yield return new WaitForSeconds(2.0f);

    iceCube.SetActive(true);

    if(isGumBug)
    {
      characterAnimation.Stop();
      characterAnimation.Play("Bounce");
    }
    else
    {
      characterAnimation.Stop();
    }

    // The gum bug bounces for 0.3 seconds, then is stopped and holds that pose.
    yield return new WaitForSeconds(0.3f);

    if(isGumBug)
    {
      characterAnimation.Stop();
    }
  }
  
  void Update() 
  {
    if(textureSwapper != null)
    {
      // Fires only when the current index is 1 and differs from GetLastIndex, then picks one of
      // three jump clips with roughly equal odds.
      if (textureSwapper.GetCurrentIndex() != textureSwapper.GetLastIndex() && textureSwapper.GetCurrentIndex() == 1)
      {
        float rand = UnityEngine.Random.value;                
        if (rand < 0.33f)
        {
          AudioLib.instance.PlaySFX(jumpUpClip, false);
        }
        else if (rand < 0.66f)
        {
          AudioLib.instance.PlaySFX(jumpClip2, false);
        }
        else
        {
          AudioLib.instance.PlaySFX(jumpClip3, false);
        }
      }
    }    
    
    //Random eye shifting
    randomLookTimer -= Time.deltaTime;
    
    if(randomLookTimer < 0.0f)
    {
      // The first look comes after 1 second, then one every 1.5 seconds.
      randomLookTimer = 1.5f;
      
      if(lookAtRandomPosition)
      {
        Vector3 lookDirection = Vector3.zero;
        // Each coordinate spans -2 to 2: a value of 0.25 gives -1.
        lookDirection.x = UnityEngine.Random.value * 4.0f - 2.0f;
        lookDirection.y = UnityEngine.Random.value * 4.0f - 2.0f;
        
        leftEye.lookPosition = lookDirection;
        rightEye.lookPosition = lookDirection;
      }
    }
  }
  
  public void JumpUp()
  {
    characterAnimation.Play(jumpUpAnimation);
    transform.localEulerAngles = new Vector3(0.0f, 0.0f, UnityEngine.Random.Range(-15.0f, 15.0f));

    // Apex is midway between the targets and 1.75 to 3 units higher: targets at y 0 and y 2 give
    // an apex y from 2.75 to 4.
    Vector3 jumpTarget = (jumpTarget1.position + jumpTarget2.position) * 0.5f;
    jumpTarget.y += 1.75f + UnityEngine.Random.value * 1.25f;
    jumpTarget.z = startZPosition;

    AudioLib.instance.PlaySFX(jumpUpClip, false);

    // 35% chance per jump of a bug line.
    if (UnityEngine.Random.value < 0.35f)
    {
      AudioLib.instance.PlayPatientVO(bugVOList);
    }

    // The oncomplete message names JumpDown as a string, so renaming that method breaks the loop.
    iTween.MoveTo(gameObject, iTween.Hash("position", jumpTarget, "time", jumpTime, "easetype", iTween.EaseType.easeOutCubic, "oncomplete", "JumpDown"));
  }
  
  public void JumpDown()
  {
    characterAnimation.CrossFade(jumpDownAnimation, 0.1f);

    Vector3 jumpTarget = Vector3.zero;
    
    if(currentJumpTarget == 1)
    {
      currentJumpTarget = 2;
      jumpTarget = jumpTarget2.position;
    }
    else if(currentJumpTarget == 2)
    {
      currentJumpTarget = 1;
      jumpTarget = jumpTarget1.position;
    }
    
    //Flatten out z-position
    jumpTarget.z = startZPosition;
    
    iTween.MoveTo(gameObject, iTween.Hash("position", jumpTarget, "time", jumpTime, "easetype", iTween.EaseType.easeInCubic, "oncomplete", "JumpUp"));
  }
}
