/*
 * Plays or crossfades mesh animations chosen in the inspector on the MeshAnimatorBase attached to
 * the same GameObject. Awake caches that animator, so PlayAnim and CrossFadeAnim rely on Awake
 * having run first.
 */
using FSG.MeshAnimator;
using UnityEngine;

public class MeshAnimationInvoker : MonoBehaviour
{
    [SerializeField]
    private float crossFadeSpeed = 0.1f;
    
    [SerializeField]
    private MeshAnimationBase animationToPlay;
    
    [SerializeField]
    private MeshAnimationBase animationToCrossFade;

    private MeshAnimatorBase meshAnimator;

    private void Awake()
    {
        meshAnimator = GetComponent<MeshAnimatorBase>();
    }

    public void PlayAnim()
    {
        meshAnimator.Play(animationToPlay.animationName);
    }

    public void CrossFadeAnim()
    {
        // crossFadeSpeed is passed straight through as the crossfade duration argument. Its
        // default is 0.1.
        meshAnimator.Crossfade(animationToCrossFade.animationName, crossFadeSpeed);
    }
}
