/*
 * Places a "you are here" marker beside a level selector, switching to the left or right graphic
 * the selector asks for and playing the On or Off animation.
 */
using UnityEngine;

public class YouAreHereTag : MonoBehaviour
{
    public Animator animator;
    public Transform leftSide;
    public Transform rightSide;

    private int onAnimationId;
    private int offAnimationId;

    void Awake()
    {
        onAnimationId = Animator.StringToHash("On");
        offAnimationId = Animator.StringToHash("Off");
    }

    public void Hide()
    {
        animator.Play(offAnimationId);
    }

    /// <summary>
    /// The tag sits 0.35 units along world X to the chosen side, copies the selector's rotation and
    /// is scaled to 0.75; a null selector hides it instead.
    /// </summary>
    public void Show(MapLevelSelector selector)
    {
        if (selector == null)
        {
            this.Hide();
            return;
        }

        Vector3 offset = Vector3.zero;

        if (selector.youAreHereTagSide == YouAreHereTagSide.Left)
        {
            offset.x = -0.35f;
            leftSide.gameObject.SetActive(true);
            rightSide.gameObject.SetActive(false);
        }
        else
        {
            offset.x = 0.35f;
            leftSide.gameObject.SetActive(false);
            rightSide.gameObject.SetActive(true);
        }

        animator.Play(onAnimationId);
        transform.position = offset + selector.transform.position;
        transform.rotation = selector.transform.rotation;
        transform.localScale = Vector3.one * 0.75f;
    }
}
