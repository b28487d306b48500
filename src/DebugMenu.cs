/*
 * Empty component; adding it gives its GameObject no behaviour.
 */
using UnityEngine;

public class DebugMenu : MonoBehaviour
{
}
