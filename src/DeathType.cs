/*
 * Serializable kinds of death: ROTATE, THROW and THROW_AWAY, numbered 0 to 2.
 */
using UnityEngine;
using System;

[Serializable]
public enum DeathType
{
	ROTATE,
	THROW,
	THROW_AWAY
}
