/*
 * Scales the object to 1.2 in x and y over 0.5 s, then back to 1 over 0.5 s.
 */
using UnityEngine;

public class LoadingAnimation : MonoBehaviour
{
    public void Animation()
    {
        LeanTween.scale(gameObject, new Vector3(1.2f, 1.2f, 1), 0.5f).setEase(LeanTweenType.easeInOutSine).setOnComplete(() =>
        {
            LeanTween.scale(gameObject, Vector3.one, 0.5f).setEase(LeanTweenType.easeInOutSine);
        });
    }
}
