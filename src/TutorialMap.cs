/*
 * SetStep activates the step at that index and deactivates the rest; an out-of-range index hides
 * all.
 */
using UnityEngine;

public class TutorialMap : MonoBehaviour
{
    public static TutorialMap instance;
    public GameObject[] steps;

    void Awake()
    {
        instance = this;
    }

    public void SetStep(int step)
    {
        for (int i = 0; i < steps.Length; i++)
        {
            steps[i].SetActive(i == step);
        }
    }
}
