/*
 * Turns per-player axis and button input from the TeamUtility InputManager into menu and gameplay
 * queries, reached through a lazily created singleton. Direction checks compare the Horizontal or
 * Vertical axis against 0.8, and the parameterless overloads combine players One, Two and Four.
 * Menu navigation adds a cooldown per direction and player: MenuDirectionPressed reports a press
 * and marks the cell, and LateUpdate clears the cell when the direction is released or after
 * menuColdown seconds of holding, so a held direction repeats. Both cooldown arrays are indexed
 * [direction, player] and shared by those methods.
 */
using UnityEngine;
using TeamUtility.IO;

public class InputHandlerManager : MonoBehaviour
{
    private static InputHandlerManager instance;

    /// <summary>
    /// Seconds a held menu direction stays blocked before it fires again; at 0.25 a held stick
    /// repeats about four times a second.
    /// </summary>
    public float menuColdown = 0.25f;

    /// <summary>
    /// Sized 4 by 4, and Direction and PlayerID are cast straight to these indices, so their values
    /// must stay within 0..3.
    /// </summary>
    private bool[,] axisColdown = new bool[4, 4];
    private float[,] currAxisTime = new float[4, 4];

    public static InputHandlerManager Instance {
        get {
            // Uses an instance already in the scene if there is one; otherwise it creates a new
            // GameObject with the component, so callers get a manager even when none was placed.
            if (instance == null) {
                instance = FindObjectOfType(typeof (InputHandlerManager)) as InputHandlerManager;
                if (instance == null) {
                    GameObject container = new GameObject("InputHandlerManager");
                    instance = container.AddComponent<InputHandlerManager>();
                }
            }
            return instance;
        }
    }

    void LateUpdate () {
        UpdateAxisColdown();
    }

    void UpdateAxisColdown()
    {
        for (int playerNum = 0; playerNum < 4; ++playerNum) {
            for (int dirNum = 0; dirNum < 4; ++dirNum) {
                // Example with menuColdown 0.25: when right is held at 60 fps the cell is set,
                // about 15 frames later currAxisTime reaches 0.25, the cell clears and the next
                // MenuDirectionPressed returns true again. Letting go clears the cell in the next
                // LateUpdate, so a fresh tap registers at once.
                if (axisColdown[dirNum, playerNum]) {
                    if (!DirectionPressed((Direction)dirNum, (PlayerID)playerNum)) {
                        ResetAxisColdown((Direction)dirNum, (PlayerID)playerNum);
                    }
                    else {
                        currAxisTime[dirNum, playerNum] += Time.deltaTime;
                        if (currAxisTime[dirNum, playerNum] >= menuColdown) {
                            ResetAxisColdown((Direction)dirNum, (PlayerID)playerNum);
                        }
                    }
                }
            }
        }
    }

    void SetAxisOnColdown(Direction dir, PlayerID playerId)
    {
        int iDir = (int)dir;
        int iPlayerId = (int)playerId;
        axisColdown[iDir, iPlayerId] = true;
        currAxisTime[iDir, iPlayerId] = 0;
    }

    public void ResetAxisColdown(Direction dir, PlayerID playerId)
    {
        int iDir = (int)dir;
        int iPlayerId = (int)playerId;
        axisColdown[iDir, iPlayerId] = false;
        currAxisTime[iDir, iPlayerId] = 0;
    }

    public void ResetAllAxisColdowns()
    {
        for (int playerNum = 0; playerNum < 4; ++playerNum) {
            for (int dirNum = 0; dirNum < 4; ++dirNum) {
                axisColdown[playerNum, dirNum] = false;
                currAxisTime[playerNum, dirNum] = 0;
            }
        }
    }

    public bool DirectionPressed(Direction dir)
    {
        switch (dir) {
            case Direction.LEFT:
                return LeftPressed();
            case Direction.RIGHT:
                return RightPressed();
            case Direction.UP:
                return UpPressed();
            case Direction.DOWN:
                return DownPressed();
            default:
                return false;
        }
    }

    public bool DirectionPressed(Direction dir, PlayerID playerId)
    {
        switch (dir) {
            case Direction.LEFT:
                return LeftPressed(playerId);
            case Direction.RIGHT:
                return RightPressed(playerId);
            case Direction.UP:    
                return UpPressed(playerId);
            case Direction.DOWN:    
                return DownPressed(playerId);
            default:
                return false;
        }
    }

    public bool MenuDirectionPressed(Direction dir)
    {
        // Returns false while any of the four players has this direction on cooldown. After a
        // press the cells of One, Two and Four are set, and LateUpdate clears those whose player
        // is not pushing that way, so only the player actually pressing keeps the block.
        if (
            !axisColdown[(int)dir, (int)PlayerID.One] 
            && !axisColdown[(int)dir, (int)PlayerID.Two] 
            && !axisColdown[(int)dir, (int)PlayerID.Three] 
            && !axisColdown[(int)dir, (int)PlayerID.Four])  {
            bool ret = DirectionPressed(dir);
            if (ret) {
                SetAxisOnColdown(dir, PlayerID.One);
                SetAxisOnColdown(dir, PlayerID.Two);
                SetAxisOnColdown(dir, PlayerID.Four);
            }
            return ret;
        }
        return false;
    }

    /// <summary>
    /// The same gate for a single player, so each player's menu cursor repeats on its own timer.
    /// </summary>
    public bool MenuDirectionPressed(Direction dir, PlayerID playerId)
    {
        if (!axisColdown[(int)dir, (int)playerId]) {
            bool ret = DirectionPressed(dir, playerId);
            if (ret) {
                SetAxisOnColdown(dir, playerId);
            }
            return ret;
        }
        return false;
    }

    /// <summary>
    /// GetButtonUp makes Start fire on the frame the button is released, not when it goes down;
    /// Back works the same way.
    /// </summary>
    public bool StartPressed(PlayerID playerId)
    {
        return InputManager.GetButtonUp("Submit", playerId);
    }

    public bool StartPressed()
    {
        // With joysticks connected, only player Four's Start counts on the SPLIT_SELECT screen,
        // and other screens also accept player One; without joysticks only Four is read.
        if (InputAdapter.Instance.JoystickCount > 0) {
            if (GUIController.Instance.getCurrentState() == ScreenType.SPLIT_SELECT) {
                return StartPressed(PlayerID.Four);
            }
            else {
                return StartPressed(PlayerID.Four) || StartPressed(PlayerID.One);
            }
        }
        else {
            return StartPressed(PlayerID.Four);
        }


    }

    public bool JumpPressed(PlayerID playerId)
    {
        return InputManager.GetButtonDown("Jump", playerId);
    }
	

    public bool JumpPressed()
    {
        // Unlike Start and Back, Jump fires on button-down, and a left mouse click also counts.
        return JumpPressed(PlayerID.One) || JumpPressed(PlayerID.Two) || JumpPressed(PlayerID.Four) || Input.GetMouseButtonDown(0);
    }

    public bool BackPressed(PlayerID playerId)
    {
        return InputManager.GetButtonUp("Cancel", playerId);
    }
	

    public bool BackPressed()
    {
        return BackPressed(PlayerID.One) || BackPressed(PlayerID.Two) || BackPressed(PlayerID.Four);
    }

    public bool LeftPressed(PlayerID playerId)
    {
        bool isJoystick = false;

        if ( TeamUtility.IO.InputAdapter.inputDevice == InputDevice.Joystick ) {
        }

        // Left needs the Horizontal axis below -0.8, and the other directions use the same 0.8
        // threshold with their own axis and sign, so small stick drift does not register as a
        // direction.
        return InputManager.GetAxis("Horizontal", playerId) < -0.8f || isJoystick;
    }

    public bool LeftPressed()
    {
        return LeftPressed(PlayerID.One) || LeftPressed(PlayerID.Two) || LeftPressed(PlayerID.Four);
    }

    public bool RightPressed(PlayerID playerId)
    {
        bool isJoystick = false;

        if ( TeamUtility.IO.InputAdapter.inputDevice == InputDevice.Joystick ) {
        }

        return InputManager.GetAxis("Horizontal", playerId) > 0.8f || isJoystick;
    }
	

    public bool RightPressed()
    {
        return RightPressed(PlayerID.One) || RightPressed(PlayerID.Two) || RightPressed(PlayerID.Four);
    }

    public bool UpPressed(PlayerID playerId)
    {
        bool isJoystick = false;

        if ( TeamUtility.IO.InputAdapter.inputDevice == InputDevice.Joystick ) {
        }
        
        return InputManager.GetAxis("Vertical", playerId) > 0.8f || isJoystick;
    }

    public bool UpPressed()
    {
        return UpPressed(PlayerID.One) || UpPressed(PlayerID.Two) || UpPressed(PlayerID.Four);
    }

    public bool DownPressed(PlayerID playerId)
    {
        bool isJoystick = false;

        if ( TeamUtility.IO.InputAdapter.inputDevice == InputDevice.Joystick ) {
        }
        
        return InputManager.GetAxis("Vertical", playerId) < -0.8f || isJoystick;
    }

    public bool DownPressed()
    {
        return DownPressed(PlayerID.One) || DownPressed(PlayerID.Two) || DownPressed(PlayerID.Four);
    }


}
