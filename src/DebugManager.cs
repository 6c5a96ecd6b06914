/*
 * An empty component with no behaviour, listed in LogicReferences.
 */
using UnityEngine;

public class DebugManager : MonoBehaviour
{

}
