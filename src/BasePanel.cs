/*
 * Base class for stacked UI panels. Init caches a child Animator, whose integer "status" parameter
 * OnEnter sets to 1 and OnCloseButtonTaped sets to -1. Sibling order moves an entering panel to
 * the last index so it draws above its siblings, and moves a leaving panel to index 0. UIManager
 * calls Init and then OnEnter when opening a panel, and OnExit and then InactivePanel when closing
 * one.
 */
using UnityEngine;

public class BasePanel : MonoBehaviour
{
	private Animator animator;
    protected bool isActive = false;
    public void Init()
    {
        // Must run before OnEnter or OnCloseButtonTaped, because both use animator.
        animator = GetComponentInChildren<Animator>();
    }

    public virtual void OnEnter()
    {
        Debug.Log("OnEnter " + name);
        MonoSingleton<AudioManager>.Instance.PlayEffect("dailog_enter");
        gameObject.SetActive(true);
        animator.SetInteger("status",1);
        int count = transform.parent.childCount;
        transform.SetSiblingIndex(count - 1);
        isActive = true;
       
    }

    public virtual void OnPause()
    {
    }

    public virtual void OnResume()
    {
        transform.SetAsLastSibling();
    }

    public virtual void OnExit()
    {
        Debug.Log("OnExit " + name);
        MonoSingleton<AudioManager>.Instance.PlayEffect("dailog_exit");
        isActive = false;
        transform.SetSiblingIndex(0);
    }

    public void OnCloseButtonTaped()
    {
        MonoSingleton<AudioManager>.Instance.PlayEffect("button_taped");
        animator.SetInteger("status", -1);
    }

    public void OnCloseAnimationFinshied()
    {
        UIManager.Instance.ClosePanel();
        transform.SetSiblingIndex(0);
        gameObject.SetActive(false);
    }

    public void InactivePanel()
    {
        transform.SetSiblingIndex(0);
        gameObject.SetActive(false);
    }

    public virtual void OnOpenAnimationFinshied() { }

	public virtual void RefreshContent(){}
}
