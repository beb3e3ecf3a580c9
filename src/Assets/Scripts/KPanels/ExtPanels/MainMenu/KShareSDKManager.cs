/*
 * Empty component with no fields or behaviour.
 */
using UnityEngine;
using UIExtensions;

public class KShareSDKManager : MonoBehaviour
{
}
