/*
 * Plays a timed cleaning animation on three Spine graphics and spawns a fireworks prefab, while a
 * second coroutine plays firework sounds and then destroys that prefab. The coroutines share
 * goFireworks, so FireworksCoroutine removes the prefab only if SpineAnimationCoroutine has
 * created it by then.
 */
using UnityEngine;
using System.Collections;
using Spine.Unity;
public class CleanSpineController : MonoBehaviour
{
    public SkeletonGraphic sgCollectGarbage;
    public SkeletonGraphic sgDusting;
    public SkeletonGraphic sgSWeep;

    private GameObject goFireworks;
    // Use this for initialization
    void Start()
    {
        gameObject.SetActive(false);
    }

    public IEnumerator SpineAnimationCoroutine()
    {
        gameObject.SetActive(true);
        sgCollectGarbage.AnimationState.SetAnimation(0, "animation", false);
        sgDusting.AnimationState.SetAnimation(0, "animation", false);
        sgSWeep.AnimationState.SetAnimation(0, "animation", false);
        // Sweep switches to its second animation at 0.333 s and dusting at 0.667 s. The fireworks
        // appear at that same moment, and the object hides 1.9 s later, about 2.57 s after the
        // start.
        yield return new WaitForSeconds(0.333f);

        sgSWeep.AnimationState.SetAnimation(0, "animation2", false);
        yield return new WaitForSeconds(0.334f);
        sgDusting.AnimationState.SetAnimation(0, "animation2", false);

        goFireworks = Instantiate(Resources.Load("UIPanel/PassFireworks")) as GameObject;
        goFireworks.transform.SetParent(GameUIController.Instance.transformFireworksParent, false);
        goFireworks.name = "PassFireworks";

        yield return new WaitForSeconds(1.9f);
        gameObject.SetActive(false);
    }

    public IEnumerator FireworksCoroutine()
    {
        // fire work [up]
        MonoSingleton<AudioManager>.Instance.PlayEffect("firework_up");

        yield return new WaitForSeconds(0.1f);
        // fire work [up]
        MonoSingleton<AudioManager>.Instance.PlayEffect("firework_up");

        yield return new WaitForSeconds(0.5f);
        // fire work [explode2]
        MonoSingleton<AudioManager>.Instance.PlayEffect("firework_explode2");

        yield return new WaitForSeconds(1f);
        // fire work [explode2]
        MonoSingleton<AudioManager>.Instance.PlayEffect("firework_explode2");

        yield return new WaitForSeconds(0.5f);
        // fire work [explode1]
        MonoSingleton<AudioManager>.Instance.PlayEffect("firework_explode1");

        yield return new WaitForSeconds(0.55f);

        yield return new WaitForSeconds(0.3f);

        // The sounds play at 0, 0.1, 0.6, 1.6 and 2.1 s, and the prefab is removed about 2.95 s
        // after this coroutine starts.
        if (goFireworks != null)
        {
            Destroy(goFireworks);
        }
    }
}
