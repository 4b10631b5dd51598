/*
 * Holds an order's food IDs and flags; Awake makes the latest instance static, and each enable
 * clears checkCus.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListOrder : MonoBehaviour
{
    public GameObject Coins;
    public int OrderID;
    public static ListOrder instance = null;
    public int[] idFood;
    public bool checkCus;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        checkCus = false;
    }
}
