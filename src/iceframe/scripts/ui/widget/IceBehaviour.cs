/*
 * An empty MonoBehaviour subclass that widgets such as IceItemContainer derive from.
 */
using UnityEngine;

public class IceBehaviour : MonoBehaviour
{
}
