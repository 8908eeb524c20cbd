/*
 * Serializable UnityEvent that carries a float, so float listeners can be wired in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class HueChangeEvent : UnityEvent<float>
{
}
