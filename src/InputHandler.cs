/*
 * Declares the directional queries an input source answers each frame: a press check for each of
 * the four directions and hold checks for left and right only, implemented by the keyboard and
 * mouse handlers.
 */
using UnityEngine;

public abstract class InputHandler : MonoBehaviour
{
    public abstract bool leftPressed();
    public abstract bool rightPressed();
    public abstract bool upPressed();
    public abstract bool downPressed();
    
    public abstract bool leftHold();
    public abstract bool rightHold();
}
