/*
 * Component with an empty Start, so attaching it adds no behaviour.
 */
using UnityEngine;

public class KVipInfoComp : MonoBehaviour
{

    void Start()
    {
    }
}
