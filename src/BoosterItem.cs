using UnityEngine;

// The lower-case name is the booster's wallet id.
public enum BOOSTER_TYPE { LINER, BOMB, RAINBOW }

/// <summary>
/// Marks a booster slot of the ready popup with its type.
/// </summary>
public class BoosterItem : MonoBehaviour
{
    public BOOSTER_TYPE type;
}
