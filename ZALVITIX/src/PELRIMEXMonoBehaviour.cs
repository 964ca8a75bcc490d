/*
 * Empty MonoBehaviour that CoroutineUtil adds to its shared runner object.
 */
using UnityEngine;

public class PELRIMEXMonoBehaviour : MonoBehaviour
{
}
