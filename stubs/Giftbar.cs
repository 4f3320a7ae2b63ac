// Stand-in for the promotion bar (an ad service): a singleton, nothing more.
using UnityEngine;

public class Giftbar : MonoBehaviour
{
    public static Giftbar Instance;

    void Awake()
    {
        Instance = this;
    }
}
