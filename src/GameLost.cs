/*
 * Awake stores the component in intance; BackMap loads scene 2.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameLost : MonoBehaviour
{
    public static GameLost intance;

    void Awake()
    {
        intance = this;
    }

    public void BackMap()
    {
        SceneManager.LoadScene(2);
    }
}
