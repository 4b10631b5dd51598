/*
 * Awake stores the component in instance; GameWin activates the _gameWin object.
 */
using UnityEngine;

public class GameManage : MonoBehaviour
{
    public static GameManage instance;
    public GameObject _gameWin;
    public GameObject _gameLose;

    void Awake()
    {
        instance = this;
    }

    public void GameWin()
    {
        _gameWin.SetActive(true);
    }
}
