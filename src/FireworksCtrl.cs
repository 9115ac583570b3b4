/*
 * Plays a one-shot fireworks effect. The object hides itself at start. ShowFireworks reactivates
 * it and runs a coroutine that plays timed sounds and hides the object again.
 */
using UnityEngine;
using System.Collections;

public class FireworksCtrl : MonoBehaviour {
	// Use this for initialization
	void Start () {
        gameObject.SetActive(false);
	}

    public void ShowFireworks()
    {
        gameObject.SetActive(true);
        // Activation must come first, because Unity cannot start a coroutine on an inactive
        // object.
        StartCoroutine(Disable());
    }

    IEnumerator Disable()
    {
        gameObject.SetActive(true);
        // Sounds fire at 0, 0.1, 0.6, 1.6 and 2.1 seconds after the start.
        AudioManager.Instance.PlayEffect("firework_up");

        yield return new WaitForSeconds(0.1f);
        AudioManager.Instance.PlayEffect("firework_up");

        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlayEffect("firework_explode2");

        yield return new WaitForSeconds(1.0f);
        AudioManager.Instance.PlayEffect("firework_explode2");

        yield return new WaitForSeconds(0.5f);
        AudioManager.Instance.PlayEffect("firework_explode1");

        yield return new WaitForSeconds(0.55f);

        // 动画最大0.3s
        yield return new WaitForSeconds(0.3f);
        // Deactivates at 2.95 s (0.1+0.5+1.0+0.5+0.55+0.3).
        gameObject.SetActive(false);
    }

	// Update is called once per frame
	void Update () {
	
	}
}
