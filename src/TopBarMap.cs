/*
 * Awake stores the component in instance; updateHeart writes the stored heart count into txtHeart.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopBarMap : MonoBehaviour
{
    public static TopBarMap instance;
    public Text txtHeart;

    void Awake()
    {
        instance = this;
    }

    public void updateHeart()
    {
        txtHeart.text = GameConstan.GetHeart().ToString();
    }
}
