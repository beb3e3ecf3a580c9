// Stands in for NGUI 2.x UIAtlas: a sprite sheet; here only a component that sprites name.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}
