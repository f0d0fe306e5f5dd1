/*
 * Has empty Start and Update methods, so attaching it does nothing.
 */
using UnityEngine;

public class OrderPropsByPosition : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {

    }
}
