/*
 * Hooks Unity's Awake, Start and trigger enter and exit callbacks onto a GameObject; every body is
 * empty.
 */
using UnityEngine;

public class ColliderEventObserver : MonoBehaviour
{
    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnTriggerEnter(Collider other)
    {
    }

    void OnTriggerExit(Collider other)
    {
    }
}
