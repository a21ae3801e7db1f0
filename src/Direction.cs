/*
 * Serializable four directions, numbered LEFT 0, DOWN 1, RIGHT 2 and UP 3.
 */
using UnityEngine;
using System;

[Serializable]
public enum Direction 
{
	LEFT,
	DOWN,
	RIGHT,
	UP
}
