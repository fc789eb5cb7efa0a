// Stand-in for Unity's Standard Assets CharacterMotor: only the member the game calls. Moving the
// player is the host's part here.
using UnityEngine;

public class CharacterMotor : MonoBehaviour
{
    public bool canControl = true;
}
