/*
 * Answers the InputHandler queries from the arrow keys, using GetKeyDown for the right, up and
 * down press checks, which are true only on the frame the key goes down, and GetKey for the hold
 * checks, which stay true while the key is held.
 */
using UnityEngine;

public class KeyboardInputHandler : InputHandler
{
    public override bool leftPressed()
    {
        return false;
    }

    public override bool leftHold()
    {
        return Input.GetKey(KeyCode.LeftArrow);
    }

    public override bool rightPressed()
    {
        return Input.GetKeyDown(KeyCode.RightArrow);
    }
    
    public override bool rightHold()
    {
        return Input.GetKey(KeyCode.RightArrow);
    }

    public override bool upPressed()
    {
        return Input.GetKeyDown(KeyCode.UpArrow);
    }

    public override bool downPressed()
    {
        return Input.GetKeyDown(KeyCode.DownArrow);
    }
}
