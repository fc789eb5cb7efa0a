// Stand-in for Unity's Standard Assets MouseLook: the game only disables it. Turning the view is the
// host's part here.
using UnityEngine;

public class MouseLook : MonoBehaviour
{
}
