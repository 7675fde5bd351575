/*
 * Turns keyboard, mouse and on-screen button events into movement of the shared playerCharacter.
 * It also runs a text console that sends typed commands to map props and characters found by name,
 * and a warp-in menu of Button objects gated by a shared static score. Update sends input either
 * to GetInput and ControlCharacter or to the console, depending on consoleOn, and PressTilda
 * switches between the two while freezing time when the console is open. Direction flags are set
 * by key and button handlers and read each frame by ControlCharacter. Button state lives in static
 * fields so the static AddScore can re-gate buttons, which needs Start to have filled buttons
 * first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Player : MonoBehaviour
{
    /// <summary>
    /// Held-direction flags, written by the key and touch-button handlers and read every frame by
    /// ControlCharacter; PressTilda clears all four.
    /// </summary>
    private bool up;
    private bool down;
    private bool left;
    private bool right;

    public GUIText scoreText;
    /// <summary>
    /// Displayed score, eased toward score by ShowScore.
    /// </summary>
    private float scoreShow;

    public GUIText tooltipText;
    public Material tooltipMaterial;

    /// <summary>
    /// Button under the cursor at the last menu hit; static so the static CheckIfButtonsAreEnabled
    /// can un-hover it when it gets disabled.
    /// </summary>
    private static Button overButton;
    /// <summary>
    /// Button that received the press; a release over this same button runs its action.
    /// </summary>
    private static Button downButton;
    /// <summary>
    /// Disabled button last hovered; while it or overButton is set, GetInput keeps the tooltip text
    /// instead of clearing it.
    /// </summary>
    private static Button disabledButton;
    /// <summary>
    /// Every Button found in Start, shared across instances.
    /// </summary>
    private static Button[] buttons;

    /// <summary>
    /// Bit masks set in Start: layer 16 for menu buttons, layer 15 for ships.
    /// </summary>
    private LayerMask menuLayer;
    private LayerMask shipsLayer;

    /// <summary>
    /// Ship picked up by a press on the battlefield; set while a drag is in progress.
    /// </summary>
    private GameObject selectedShip;
    private bool dragging;
    public LineRenderer draggingLine;

    // on-screen content
    public GUIContent styleButtonContent;
    public GUIStyle styleButtonExit;
    public GUIStyle styleButtonPause;
    public Texture textureConsole;
    public Texture textureFail;
    public GUIStyle styleLogo;
    public GUIStyle styleConsoleString;
    public GUIStyle styleConsoleInput;
    private string consoleString=string.Empty;

    /// <summary>
    /// Character that movement and commands act on; ControlCharacter does nothing while it is null.
    /// </summary>
    public static Character playerCharacter;
		
    /// <summary>
    /// Console history, static so it outlives a scene reload; commandNumber is the recall index and
    /// is reset to Count after each new entry.
    /// </summary>
    private static List<string> commandsList;
    private static int commandNumber;

    public Fire prefabFire;
    /// <summary>
    /// When true, the next Jump press moves to the elevator level instead of jumping, and the flag
    /// is cleared.
    /// </summary>
    public static bool canUseElevator;

    /// <summary>
    /// Orthographic size for a 16:9 screen.
    /// </summary>
    private float mDefaultOrthographicSize = 60.0f;
    public Camera mainCamera;

    /// <summary>
    /// Keeps the visible width constant by scaling orthographic size inversely with aspect ratio,
    /// for every camera under this object. At 4:3 (1.333) the size becomes 60 * 1.778 / 1.333 = 80,
    /// showing more height; at 16:9 it stays 60.
    /// </summary>
    private void ProcessCamera()
    {
        int width = Screen.width;
        int height = Screen.height;
        float defaultAspectRatio = 16.0f / 9.0f;
        float aspectRatio = (float)width / height;
        float newOrthographicSize = (mDefaultOrthographicSize * defaultAspectRatio) / aspectRatio;
        Camera[] cameras = GetComponentsInChildren<Camera>();
        for (int i = 0; i < cameras.Length; i++)
        {
            cameras[i].orthographicSize = newOrthographicSize;
        }
    }

    // Use this for initialization
    void Start ()
    {
        ProcessCamera();
        // The list is static, so only the first Start creates it and later instances keep earlier
        // commands.
        if(commandsList==null)
        {
            commandsList = new List<string>();
        }
        // Places recall just past the newest entry, so the first up-arrow shows the last command.
        commandNumber=commandsList.Count;
		
        tooltipText = GameObject.Find("Tooltip").GetComponent(typeof(GUIText)) as GUIText;
        // Centres the tooltip horizontally, 110 pixels above the bottom.
        tooltipText.pixelOffset = new Vector2(Screen.width / 2, 110);
		
        menuLayer = 1 << 16;
        shipsLayer = 1 << 15;

        draggingLine.SetVertexCount(2);
        draggingLine.enabled = false;

        // World y of a point 40 pixels above the screen bottom, used to line all buttons up on one
        // row.
        Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(0, 40,120));
		
        // buttons must be filled here before CheckIfButtonsAreEnabled runs below or from AddScore.
        buttons = FindObjectsOfType(typeof(Button)) as Button[];
        for(int i = 0; i < buttons.Length; i++)
        {
            buttons[i].transform.position = new Vector3(buttons[i].transform.position.x, pos.y, buttons[i].transform.position.z);
            if(!buttons[i].isSetup)
            {
                buttons[i].Setup(true);
            }
            buttons[i].Move();
        }

        // score is static but restarts at 0 on every Start; the button gating is then brought in
        // line with it.
        score = 0;
        CheckIfButtonsAreEnabled();

        Sound.PlaySound(SoundType.Sexy,0.1f);
    }

    void OnEnable()
    {
        // Subscribing here and unsubscribing in OnDisable keeps the static events from calling
        // handlers of a disabled or destroyed instance.
        EasyButton.On_ButtonDown += On_ButtonDown;
        EasyButton.On_ButtonPress += On_ButtonPress;
        EasyButton.On_ButtonUp += On_ButtonUp;
        EasyTouch.On_SwipeEnd += On_SwipeEnd;
		
    }
	
    void OnDisable()
    {
        EasyButton.On_ButtonDown -= On_ButtonDown;
        EasyButton.On_ButtonPress -= On_ButtonPress;
        EasyButton.On_ButtonUp -= On_ButtonUp;
        EasyTouch.On_SwipeEnd -= On_SwipeEnd;
    }
	
    void OnDestroy()
    {
    }
				
    /// <summary>
    /// Called by the InputField on end of edit. "reset" stores level 1 and resets, and "retry"
    /// retries. Any other text is recorded in history and sent to every prop and character whose
    /// name appears in it, ignoring case, so several objects can receive one command. Only this
    /// last branch closes the console.
    /// </summary>
    void OnSubmit(string text){
        consoleString = text;
 	    if(consoleString.ToLower().Contains("reset"))
        {
            PlayerPrefs.SetInt("_CUR_LEVEL_NUM",1);
            Map.ResetLevel();
        }
        else if(consoleString.ToLower().Contains("retry"))
        {
            Map.ReTryLevel();
        }
        else
        {
            commandsList.Add(consoleString);
            commandNumber = commandsList.Count;
            for(int i = 0; i < Map.props.Count; i++)
            {
                if(consoleString.ToLower().Contains(Map.props[i].gameObject.name.ToLower()))
                {
                    GiveCommand(Map.props[i].gameObject, consoleString);
                }
            }
    		
            for(int j= 0; j < Map.characters.Count; j++)
            {
                if(consoleString.ToLower().Contains(Map.characters[j].gameObject.name.ToLower()))
                {
                    GiveCommand(Map.characters[j].gameObject, consoleString);
                }
            }
            PressTilda(false);
        }
    }
	
    /// <summary>
    /// A finished swipe releases jump and both horizontal directions but leaves down as it is.
    /// </summary>
    void On_SwipeEnd(Gesture gesture)
    {
        up = false;
        left = false;
        right = false;
    }
	
    /// <summary>
    /// Held Move button: -1 means left and 1 means right, and each clears the opposite flag so only
    /// one is active; other values change nothing.
    /// </summary>
    void On_ButtonPress(string buttonName, int direction)
    {
        if(buttonName.Equals("Move"))
        {
            if (direction==-1)
            {
                right = false;
                left = true;
            }
            else if (direction==1)
            {
                left = false;
                right = true;
            }
        }
    }
	
    /// <summary>
    /// Jump goes to the elevator when allowed and the player is alive; otherwise it sets up and
    /// jumps at once. Enter toggles the console.
    /// </summary>
    void On_ButtonDown(string buttonName, int direction)
    {
        if(buttonName.Equals("Jump"))
        {
            if(canUseElevator &&!playerCharacter.dead)
            {
                Map.ElevatorLevel();
                canUseElevator=false;
            }
            else
            {
                up = true;
                playerCharacter.Jump();
            }
        }
        else if(buttonName.Equals("Enter"))
        {
            if(consoleOn)
            {
                PressTilda(false);
            }
            else
            {
                PressTilda(true);
            }
        }
        else if(buttonName.Equals("Move"))
        {
            if (direction == -1)
            {
                right = false;
                left = true;
            }
            else if (direction == 1)
            {
                left = false;
                right = true;
            }
        }
    }
	
    /// <summary>
    /// Releasing Move clears only the flag for its own direction.
    /// </summary>
    void On_ButtonUp(string buttonName, int direction)
    {
        if(buttonName.Equals("Jump"))
        {
            up = false;
        }
        else if(buttonName.Equals("Enter"))
        {
        }
        else if (buttonName.Equals("Move"))
        {
            if (direction==-1)
            {
                left = false;
            }
            else if (direction==1)
            {
               right = false;
            }
        }
    }
	
    /// <summary>
    /// Draws a 150x40 name label centred over each prop and each living non-player character,
    /// raised by sprite size (x2 for props, x3 for characters). y is flipped because GUI rows grow
    /// downward while screen y grows upward. The fail texture is drawn over the whole screen last.
    /// </summary>
    void OnGUI()
    {
        for(int i= 0; i < Map.props.Count; i++)
        {
            Vector3 pos2d = Camera.main.WorldToScreenPoint(Map.props[i].transform.position);
            Rect posRect = new Rect(pos2d.x-75,Screen.height-pos2d.y-40-Map.props[i].spriteSize*2,150,40);
            GUI.TextArea(posRect,Map.props[i].gameObject.name,40,styleConsoleString);
        }
        for(int i= 0; i < Map.characters.Count; i++)
        {
            if(Map.characters[i].gameObject.name!="PlayerCharacter")
            {
                Vector3 pos2d = Camera.main.WorldToScreenPoint(Map.characters[i].transform.position);
                Rect posRect = new Rect(pos2d.x-75,Screen.height-pos2d.y-40-Map.characters[i].spriteSize*3,150,40);
                if(!Map.characters[i].dead)
                {
                    GUI.TextArea(posRect,Map.characters[i].gameObject.name,40,styleConsoleString);
                }
            }
        }
        if(Map.showingFailScreen)
        {
            GUI.depth=0;
            GUI.DrawTexture( new Rect(0, 0, Screen.width, Screen.height), textureFail, ScaleMode.StretchToFill );
        }
    }
	
    /// <summary>
    /// Shared by all instances and AddScore; PerformAction spends it, and button gating compares it
    /// with each cost.
    /// </summary>
    static int score = 0;
	
    int consoleHeight;			
    bool consoleOn = false;
    UnityEngine.UI.InputField mInputField;
	
	
    /// <summary>
    /// While the console is open, movement and menu input are skipped and only console keys are
    /// read.
    /// </summary>
    void Update()
    {
        if(!consoleOn)
        {
            GetInput();
            ControlCharacter();
        }
        else
        {
            GetConsoleInput();
        }
    }
	
    /// <summary>
    /// Opens or closes the console. If the map has failed it retries the level instead, though the
    /// input field still follows on. Clearing the flags stops a held key from continuing, and
    /// timeScale 0 freezes play while typing. The InputField is found on first use, and removing
    /// before adding keeps OnSubmit registered only once. The object sits at local y -40 while open
    /// and -1 while closed.
    /// </summary>
    void PressTilda(bool on)
    {
        if(!Map.failed)
        {
            up = down =right = left = false;
            consoleString = string.Empty;
            consoleOn = on;
            consoleHeight = 0;
            if(on)
            {
                playerCharacter.GotoLaptop();
                Time.timeScale=0;
            }
            else
            {
                playerCharacter.Animate();
                Time.timeScale=1;
            }
        }
        else
        {
            Map.ReTryLevel();
        }
        if(mInputField==null)
        {
            mInputField = FindObjectOfType<UnityEngine.UI.InputField>();
            mInputField.onEndEdit.RemoveListener(OnSubmit);
            mInputField.onEndEdit.AddListener(OnSubmit);
        }
        mInputField.gameObject.SetActive(on);
        if(on)
        {
            mInputField.ActivateInputField();
            transform.localPosition=new Vector3(0,-40,0);
        }
        else
        {
            mInputField.DeactivateInputField();
            transform.localPosition=new Vector3(0,-1,0);
        }
    }
    /// <summary>
    /// Moves scoreShow 2*deltaTime of the gap toward score, rounding toward the target so it cannot
    /// stall short. From 4 toward 100 with deltaTime 0.02: 4 + 96 * 0.04 = 7.84, ceiled to 8.
    /// </summary>
    private void ShowScore()
    {
        if(scoreShow < score)
            scoreShow = Mathf.Ceil(Mathf.Lerp(scoreShow, score, Time.deltaTime*2f));
        else
            scoreShow = Mathf.Floor(Mathf.Lerp(scoreShow, score, Time.deltaTime*2f));
    }
	
    /// <summary>
    /// Entry point for other code to change the score; it re-gates menu buttons right away.
    /// </summary>
    static public void AddScore(int s)
    {
        score += s;
        CheckIfButtonsAreEnabled();
    }
	
    /// <summary>
    /// Keys can set left and right together, and then both Walk calls run in the same frame; Stop
    /// runs only when neither is held.
    /// </summary>
    void ControlCharacter()
    {
        if(playerCharacter!=null)
        {
            if(up)
            {
                playerCharacter.Jump();
            }
				
            if(down)
            {
            }

            if(left)
            {
                playerCharacter.Walk(new Vector3(-40, 0, 0));
            }
            if(right)
            {
                playerCharacter.Walk(new Vector3(40, 0, 0));
            }
            if (!left && !right)
            {
                playerCharacter.Stop();
            }
        }
    }
	
    /// <summary>
    /// Fire2 or Return sends consoleString to the same name matching as OnSubmit, then closes. Up
    /// arrow steps back through history into the input field and stops at the oldest entry.
    /// </summary>
    void GetConsoleInput()
    {
        if(Input.GetButtonDown("Fire2")||Input.GetKeyDown(KeyCode.Return))
        {
            commandsList.Add(consoleString);
            commandNumber = commandsList.Count;
            for(int i = 0; i < Map.props.Count; i++)
            {
                if(consoleString.ToLower().Contains(Map.props[i].gameObject.name.ToLower()))
                {
                    GiveCommand(Map.props[i].gameObject, consoleString);
                }
            }
					
            for(int j= 0; j < Map.characters.Count; j++)
            {
                if(consoleString.ToLower().Contains(Map.characters[j].gameObject.name.ToLower()))
                {
                    GiveCommand(Map.characters[j].gameObject, consoleString);
                }
            }
            PressTilda(false);
        }
        if(Input.GetKeyDown(KeyCode.UpArrow)&&commandNumber>0&&commandsList.Count>0)
        {
            commandNumber--;
            consoleString= commandsList[commandNumber];
            mInputField.text = consoleString;
        }
    }
    /// <summary>
    /// With no map restriction (null or empty) every verb is allowed; otherwise strCmd must appear
    /// in the lowered restriction text. For a restriction "Push Pull", "push" passes and "swap"
    /// does not.
    /// </summary>
    bool CanUse(string strCmd)
    {
        string cmd = Map.GetCMD();
        if(cmd!=null&&cmd.Length>0)
        {
            if(cmd.ToLower().Contains(strCmd))
            {
                return true;
            }
            else
                return false;
        }
        else
            return true;
    }
    /// <summary>
    /// Applies the first verb found in the order help, push, pull, swap, attack, burn; a verb
    /// blocked by CanUse falls through to the next. A command containing "help" does nothing and
    /// stops all later verbs.
    /// </summary>
    void GiveCommand(GameObject p, string commandString)
    {
        if(commandString.ToLower().Contains("help"))
        {
        }

        else if(commandString.ToLower().Contains("push")&&CanUse("push"))
        {
            // Knocks the target along the player-to-target direction with strength 90; pull below
            // reverses it with strength 60.
            p.SendMessage("Knock",(-playerCharacter.transform.position+p.transform.position).normalized*90);
        }
        else if(commandString.ToLower().Contains("pull")&&CanUse("pull"))
        {
            p.SendMessage("Knock",-(-playerCharacter.transform.position+p.transform.position).normalized*60);
        }
        else if(commandString.ToLower().Contains("swap")&&CanUse("swap"))
        {
            // Swaps positions; the target keeps its own z, while the player takes the target's x
            // and y at z 0.
            Vector3 vTemp = new Vector3(p.transform.position.x,p.transform.position.y,0f);
            p.transform.position = new Vector3(playerCharacter.transform.position.x,playerCharacter.transform.position.y,p.transform.position.z);
            // Lets the target update any stored position; a target without a receiver is not an
            // error.
            p.SendMessage("ResetPosition",SendMessageOptions.DontRequireReceiver);
            playerCharacter.transform.position = vTemp;
            Map.Electric(p.transform.position,40);
            Map.Electric(playerCharacter.transform.position,40);
        }
        else if(commandString.ToLower().Contains("attack")&&CanUse("attack"))
        {
            // Aims 50 units ahead along the target's horizontal movement; Mathf.Sign gives 1 for
            // zero velocity, so a still target aims right. The target needs a Rigidbody.
            Vector3 v = Vector3.right*Mathf.Sign(p.GetComponent<Rigidbody>().velocity.x);
            p.SendMessage("Attack",p.transform.position+v*50);
        }
        else if(commandString.ToLower().Contains("burn")&&CanUse("burn"))
        {
            // A command naming potplant spawns one fire at the target's centre; other targets get
            // two fires offset by Point3OnCircle at angles π apart. Each fire lasts 3 to 5 and is
            // parented to the target so it moves with it.
            if(commandString.ToLower().Contains("potplant"))
            {
                Fire temp = Instantiate(prefabFire, p.transform.position, Quaternion.identity) as Fire;
                temp.time = 3+UnityEngine.Random.value*2;
                temp.transform.parent=p.transform;
            }
            else
            {
                float startAngle = UnityEngine.Random.value*4;
                for(int i = 0; i < 2; i++)
                {
                    Fire temp = Instantiate(prefabFire, p.transform.position+Math.Point3OnCircle(startAngle+i*Mathf.PI,4), Quaternion.identity) as Fire;
                    temp.time = 3+UnityEngine.Random.value*2;
                    temp.transform.parent=p.transform;
                }
            }
            Map.SendAIToInvestigate(p.transform.position);
            
        }
    }
	
    /// <summary>
    /// Movement input outside the console. Keypad plus doubles timeScale up to 4 and minus halves
    /// it down to 1/16. "l" adds 1000 score. W/A/S/D and the arrow keys set flags on press and
    /// clear them on release, and jump also fires once on press.
    /// </summary>
    void GetInput()
    {
        if(Input.GetMouseButtonDown(0)&&Map.failed)
        {
            Map.ReTryLevel();
        }

        if(Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            Time.timeScale = Mathf.Clamp(Time.timeScale*2,0,4);
            Sound.AdjustPitch();
        }
        if(Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            Time.timeScale = Mathf.Clamp(Time.timeScale*0.5f,1f/16,4);
            Sound.AdjustPitch();
        }
		
        if(Input.GetKeyDown("l"))
        {
            score+=1000;
            CheckIfButtonsAreEnabled();
        }
        if (Input.GetKeyDown("w") || Input.GetKeyDown(KeyCode.UpArrow))
        {
            up = true;
            playerCharacter.Jump();
        }
        if(Input.GetKeyUp("w") || Input.GetKeyUp(KeyCode.UpArrow))
        {
            up = false;
        }
        if(Input.GetKeyDown("a") || Input.GetKeyDown(KeyCode.LeftArrow))
        {
            left = true;
        }
        if(Input.GetKeyUp("a") || Input.GetKeyUp(KeyCode.LeftArrow))
        {
            left = false;
        }
        if(Input.GetKeyDown("s") || Input.GetKeyDown(KeyCode.DownArrow))
        {
            down = true;
        }
        if(Input.GetKeyUp("s") || Input.GetKeyUp(KeyCode.DownArrow))
        {
            	down = false;
        }
        if(Input.GetKeyDown("d") || Input.GetKeyDown(KeyCode.RightArrow))
        {
            right = true;
        }
        if(Input.GetKeyUp("d") || Input.GetKeyUp(KeyCode.RightArrow))
        {
            right = false;
        }
				
        // While a ship is being dragged, menu hits are ignored so the drag ends on the
        // battlefield; otherwise the menu is tried first.
        Vector3 mousePos = Input.mousePosition;
		
        if(dragging)
            InteractWithBattlefield(mousePos);
        else if(!InteractWithMenu(mousePos))
            InteractWithBattlefield(mousePos);
			
        // Clears the tooltip only when no button, enabled or disabled, is hovered.
        if(overButton == null && disabledButton == null)
            tooltipText.text = string.Empty;
    }
	
    /// <summary>
    /// Raycasts 200 units into the menu layer. It returns true on any menu hit, even a disabled
    /// button, so the battlefield is skipped that frame; the hit object is assumed to carry a
    /// Button.
    /// </summary>
    bool InteractWithMenu(Vector3 mousePos)
    {		
        RaycastHit hit;
        Ray screenRay = mainCamera.ScreenPointToRay(mousePos);

        if(!dragging && Physics.Raycast(screenRay, out hit, 200, menuLayer))
        {
            Button current = hit.collider.gameObject.GetComponent(typeof(Button)) as Button;

            // Un-highlights the previous button when the cursor moves to another one.
            if(overButton != null)
            {
                if(current != overButton)
                {
                    overButton.Out();
                }
            }
				
            if(current.isEnabled)
            {
                disabledButton = null;
                // The tooltip is rewritten only when the hover changes.
                if(current != overButton)
                {
                    DisplayTooltipText(current.type, true);
                }
                overButton = current;
                overButton.Over();

                // A press makes this the downButton; a release runs its action only if it is the
                // same button, and any release resets all button state.
                if(Input.GetButtonDown("Fire1"))
                {
                    if(downButton != null)
                    {
                        downButton.OtherDown();
                    }
                    downButton = overButton;
                    downButton.Down();
                }

                if(Input.GetButtonUp("Fire1"))
                {
                    
                    if(downButton == current)
                        PerformAction(current.type);
						
                    AllButtonsOut();
                }
            }
            else
            {
                // A disabled button gets a red tooltip, which GetInput keeps while disabledButton
                // is set.
                disabledButton = current;
                DisplayTooltipText(current.type, false);
            }
            return true;
        }
        else
        {
            return false;
        }
    }
	
    /// <summary>
    /// Clears menu hover. A press picks a ship collider within radius 3 of the cursor and starts
    /// the drag line. On release, a ship under a 2000-unit ray other than the dragged one becomes
    /// its destination transform; otherwise the cursor's world point does. Sparks and a beep
    /// follow.
    /// </summary>
    void InteractWithBattlefield(Vector3 mousePos)
    {
        disabledButton = null;
        if(overButton != null)
        {
            overButton.Out();
            overButton = null;
        }
		
        // Cursor position projected 100 units in front of the camera.
        Vector3 worldPos = mainCamera.ScreenToWorldPoint(Input.mousePosition + Vector3.forward * 100);
		
        if(Input.GetButtonDown("Fire1"))
        {
            Collider[] hitColliders = Physics.OverlapSphere(worldPos, 3.0f, shipsLayer);
            if(hitColliders.Length > 0)
            {
                // Takes the first collider's object; the loop stops at the first non-null one.
                for(int i = 0; i < hitColliders.Length; i++)
                {
                    selectedShip = hitColliders[i].gameObject;
						
                    if(selectedShip != null)
                    {
                        break;
                    }
                }
				
                if(selectedShip != null)
                {
                    dragging = true;
                    draggingLine.enabled = true;
                }
            }
        }
		
        if(Input.GetButtonUp("Fire1"))
        {
            if(selectedShip != null)
            {
                dragging = false;
                draggingLine.enabled = false;
				
                RaycastHit hit;
                Ray screenRay = mainCamera.ScreenPointToRay(mousePos);

                GameObject targetShip = null;
                if(Physics.Raycast(screenRay, out hit, 2000, shipsLayer))
                {
                    targetShip = hit.collider.gameObject;
                }

                if(targetShip != null)
                {
                    if(targetShip != selectedShip)
                    {
                        selectedShip.SendMessage("SetDestination", targetShip.transform);
                    }
                    else
                    {
                        selectedShip.SendMessage("SetDestination", worldPos);
                    }
                }
                else
                {
                    selectedShip.SendMessage("SetDestination", worldPos);
                }
                Map.WarpSparks(worldPos,7);
                Sound.PlaySound(SoundType.Beep,0.3f);

                selectedShip = null;
				
                AllButtonsOut();
            }
        }
        // Draws the line from ship to cursor each frame; if the ship has been destroyed, the drag
        // is cancelled.
        if(dragging)
        {
            if(selectedShip != null)
            {
                draggingLine.SetPosition(0, selectedShip.transform.position);
                draggingLine.SetPosition(1, worldPos);
            }
            else
            {
                draggingLine.enabled = false;
                dragging = false;
            }
        }
    }
	
    /// <summary>
    /// Toggles between slow motion (0.1) and normal speed (1).
    /// </summary>
    void Pause()
    {
        if(Time.timeScale > 0.1f)
        {
            Time.timeScale = 0.1f;
        }
        else
        {
            Time.timeScale = 1.0f;
        }
		
        Sound.AdjustPitch();
        Sound.PlaySound(SoundType.Beep, 0.2f);
    }
	
    /// <summary>
    /// Enables each button type once score reaches its cost (Advanced 1500, MissileShip 500,
    /// GunShip 300, BasicShip 100), matching the tooltips and PerformAction. A button is released
    /// and un-hovered before it is disabled, and other types are left alone. At score 400 the
    /// BasicShip and GunShip buttons are on, and MissileShip and Advanced are off.
    /// </summary>
    static void CheckIfButtonsAreEnabled()
    {
        for(int i = 0; i < buttons.Length; i++)
        {
            if(buttons[i].type == ButtonType.Advanced)
            {
                if(score < 1500)
                {
                    if(downButton == buttons[i])
                    {
                        downButton.OtherDown();
                    }

                    if(overButton == buttons[i])
                    {
                        overButton.Out();
                    }
					
                    buttons[i].Enable(false);
                }
                else
                {
                    buttons[i].Enable(true);
                }
            }
            else if(buttons[i].type == ButtonType.BasicShip)
            {
                if(score < 100)
                {
                    if(downButton == buttons[i])
                    {
                        downButton.OtherDown();
                    }
                    if(overButton == buttons[i])
                    {
                        overButton.Out();
                    }
                    buttons[i].Enable(false);
                }
                else
                {
                    buttons[i].Enable(true);
                }
            }
            else if(buttons[i].type == ButtonType.MissileShip)
            {
                if(score < 500)
                {
                    if(downButton == buttons[i])
                    {
                        downButton.OtherDown();
                    }
                    if(overButton == buttons[i])
                    {
                        overButton.Out();
                    }
                    buttons[i].Enable(false);
                }
                else
                {
                    buttons[i].Enable(true);
                }
            }
            else if(buttons[i].type == ButtonType.GunShip)
            {
                if(score < 300)
                {
                    if(downButton == buttons[i])
                    {
                        downButton.OtherDown();
                    }
                    if(overButton == buttons[i])
                    {
                        overButton.Out();
                    }
                    buttons[i].Enable(false);
                }
                else
                {
                    buttons[i].Enable(true);
                }
            }
        }
    }
	
    /// <summary>
    /// Releases the pressed and hovered buttons and clears all three references, so the next frame
    /// starts with no button state.
    /// </summary>
    void AllButtonsOut()
    {
        if(downButton != null)
            downButton.OtherDown();
		
        if(overButton != null)
            overButton.Out();
		
        disabledButton = null;
        overButton = null;
        downButton = null;
        disabledButton = null;
    }
	
    /// <summary>
    /// Colours the tooltip yellow-green when the button is affordable and red when not, and names
    /// the ship and its cost; other types keep the previous text.
    /// </summary>
    void DisplayTooltipText(ButtonType type, bool enabled)
    {
        if(enabled)
        {
            tooltipMaterial.SetColor("_Color", new Color(0.8f, 1, 0));
        }
        else
        {
            tooltipMaterial.SetColor("_Color", new Color(0.8f, 0, 0));
        }
        if(type == ButtonType.Advanced)
        {
            tooltipText.text = "Warp In Battleship (1500)";
        }
        else if(type == ButtonType.BasicShip)
        {
            tooltipText.text = "Warp In Fighter (100)";
        }
        else if(type == ButtonType.GunShip)
        {
            tooltipText.text = "Warp In Gunship (300)";
        }
        else if(type == ButtonType.MissileShip)
        {
            tooltipText.text = "Warp In Bomber (500)";
        }
    }
	
    /// <summary>
    /// Spawns the matching allied ship with -15 on y and deducts its cost; Exit loads scene 0.
    /// Button gating is refreshed afterwards in every case.
    /// </summary>
    void PerformAction(ButtonType type)
    {
        if(type == ButtonType.Advanced)
        {
            Map.SpawnShip(ShipType.AlliedBattleShip, -Vector3.up*15);
            score -= 1500;
            Sound.PlaySound(SoundType.Sexy, 0.5f);
        }
        else if(type == ButtonType.MissileShip)
        {
            Map.SpawnShip(ShipType.AlliedMissileCarrier, -Vector3.up*15);
            score -= 500;
            Sound.PlaySound(SoundType.Sexy, 0.5f);
        }
        else if(type == ButtonType.GunShip)
        {
            Map.SpawnShip(ShipType.AlliedGunShip, -Vector3.up*15);
            score -= 300;
            Sound.PlaySound(SoundType.Sexy, 0.5f);
        }
        else if(type == ButtonType.BasicShip)
        {
            Map.SpawnShip(ShipType.AlliedFighter, -Vector3.up*15);
            score -= 100;
            Sound.PlaySound(SoundType.Sexy, 0.5f);
        }
        else if(type == ButtonType.Exit)
        {
            Application.LoadLevel(0);
        }
        
        CheckIfButtonsAreEnabled();
    }
}
