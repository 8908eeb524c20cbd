/*
 * Serializable UnityEvent that carries a Color, so Color listeners can be wired in the Inspector.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ColorChangeEvent : UnityEvent<Color>
{
}
