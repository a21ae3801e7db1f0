/*
 * Serializable set of three border colors: yellow, red and green, numbered 0 to 2.
 */
using UnityEngine;

[System.Serializable]
public enum BorderColorType
{
	Yellow,
	Red,
	Green
}
