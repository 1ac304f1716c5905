using UnityEngine;

public class CameraShake : MonoBehaviour
{
  
   public  Animator CamerShakeAnimator;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Requires a trigger parameter named "CameraShakeTrigger" on the assigned Animator.
    /// </summary>
    public void ShakeCamera()
    {
        CamerShakeAnimator.SetTrigger("CameraShakeTrigger");
    
    }

}
