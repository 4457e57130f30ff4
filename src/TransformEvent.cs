/*
 * Declares a serializable UnityEvent whose listeners receive a Transform.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class TransformEvent : UnityEvent<Transform> { }
