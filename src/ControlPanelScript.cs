/*
 * Routes keyboard input, and key events passed in as strings, to whichever panel of the scene is
 * open, and drives the scene's cannon row or main menu when no panel is open. OnGUI and the public
 * Click(string) both reduce input to one of seven key codes plus a down or up event type. Click
 * then forwards it to the intro or in-game handler chosen by uiMode. Each handler checks panels in
 * a fixed order and gives the key to the first active one. Start reads static LevelLoader and
 * LoadingHandler state to set up cannons, counters and panels, and Update schedules a recurring
 * scrolling prize message.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Start stores this instance in LevelLoader.controlPanel, and every panel handler below receives
/// it as the first argument of its Operate or HandleKeyboard call.
/// </summary>
public class ControlPanelScript : MonoBehaviour
{
    /// <summary>
    /// Values for uiMode; Click drops input for any other value.
    /// </summary>
    public const byte UI_MODE_INTRO = 0;
    public const byte UI_MODE_GAME = 1;

    /// <summary>
    /// Key codes shared with the panels' Operate methods; they also index KEY_NAMES, so this order
    /// must match that array.
    /// </summary>
    public const byte KEY_UP = 0;
    public const byte KEY_RIGHT = 1;
    public const byte KEY_DOWN = 2;
    public const byte KEY_LEFT = 3;
    public const byte KEY_ENTER = 4;
    public const byte KEY_MENU = 5;
    public const byte KEY_BACK = 6;

	/// <summary>
	/// Names of the child Images or Buttons that get the press animation; entry idx belongs to key
	/// code idx, so KEY_ENTER (4) looks for "Center".
	/// </summary>
	private string[] KEY_NAMES = new string[]{ "Up", "Right", "Down", "Left", "Center", "Menu", "Back" };
    /// <summary>
    /// Prize names for the scrolling hint; JianquanExchange indexes this directly, so itemId must
    /// be 0 to 4.
    /// </summary>
    private string[] itemNames = new string[] { 
        "20万金币", 
        "30元移动话费", 
        "50元京东卡", 
        "100元移动话费",
        "300元京东卡"
    };

    /// <summary>
    /// 0 sends keys to ClickInUIIntro, 1 to ClickInUIGame.
    /// </summary>
    public int uiMode;
	public Text hint;
    public Button[] buttons;
    public GameObject cannonSeat;
    /// <summary>
    /// Read only by the Down key in game mode, where true blocks the skill.
    /// </summary>
    public bool isGamePause = false;
    /// <summary>
    /// Selected index into buttons on the intro menu, clamped to 0..buttons.Length-1 after each
    /// move.
    /// </summary>
    public int choosedButton = 0;
    public Text text;

    public Levels scriptLevels;
    public SkillEffect1 scriptEffect1;

    public MallMoneyScript mallMoneyScript;
    public MallJiangquanScript mallJiangquanScript;
    public Choujiang scriptChoujiang;
    public MallGoldScript mallGoldScript;

    public PaotaiSeatBuy paotai;
    public PaotaiSeatBuyHint paotaiBuyHint;
    public PaotaiItemBuy paotaiItems;
    public PaotaiItemBuyHint paotaiItemBuyHint;

    public GameModChoose gamemodChoose;

    public GameObject panelHelp;

    public Text inGameMoney;
    public Text inGameDiamond;
    public Text inGameSkill1;
    public Text inGameJiangquan;

    public GameObject[] cannons;
    public GameObject[] bullets;

    public FishGenerator fishPool;

    public GameObject moneyAddShow;
    public PanelHintScript hintDialog;
    public Text coinUse;
    public Text coinDrop;


    /// <summary>
    /// Guards the one-time icon and cost setup in Start.
    /// </summary>
    private bool cannonIconsInit = false;
    /// <summary>
    /// Cannon from cannons that is currently shown; Up swaps it, and Enter, Left and Right act on
    /// its CannonFire.
    /// </summary>
    public GameObject cannon { get; set; }

    // Use this for initialization
    void Start()
    {
        LevelLoader.controlPanel = this;

        // The return flag is honoured only once levels are loaded (more than 10 entries). A value
        // of 2 opens the mode chooser with the level list on top, and 3 opens only the mode
        // chooser. The flag is reset to 0 so the panels open just once. The Back confirmation in
        // game mode sets these values.
        if (LevelLoader.levels != null && LevelLoader.levels.Count > 10)
        {
            if (LoadingHandler.flagToTarget == 2 || LoadingHandler.flagToTarget == 3)
            {
                gamemodChoose.gameObject.SetActive(true);
                if (LoadingHandler.flagToTarget == 2)
                {
                    this.scriptLevels.gameObject.SetActive(true);
                }
                LoadingHandler.flagToTarget = 0;
            }
        }

        // Runs only when cannonSeat is set and exactly 32 icons are loaded; it needs at least 8
        // entries in cannons.
        if (cannonSeat != null && !cannonIconsInit && LevelLoader.cannonIcons != null && LevelLoader.cannonIcons.Count == 32)
        {
            cannonIconsInit = true;

            for (int i = 0; i < 8; i++)
            {
                var cCannon = cannons[i];

                // Icon id is the 1-based seat number times ten plus the 1-based cannon number:
                // seat index 0 with i = 2 gives 13, and seat index 2 with i = 7 gives 38.
                cCannon.GetComponent<SpriteRenderer>().sprite = LevelLoader.GetCannonIcon((LevelLoader.usingCannonSeatIndex + 1) * 10 + i + 1);
                // Cost grows with position: with a seat damage of 5 the eight cannons cost 5, 10,
                // 15 … 40.
                cCannon.GetComponent<CannonFire>().cost = LevelLoader.GetCannonDatum(LevelLoader.usingCannonSeatIndex + 1).damage * (i + 1);
            }
        }

        if (cannonSeat != null)
        {
            // usedCannonIndex is 1-based, so 3 shows cannons[2]; every other active cannon is then
            // hidden, leaving one visible.
            cannon = cannons[LevelLoader.usedCannonIndex - 1];
            cannon.SetActive(true);
            foreach (GameObject c in cannons)
            {
                if( c != cannon && c != null)
                    if (c.activeSelf)
                    {
                        c.SetActive(false);
                    }
            }
        }

        if (fishPool != null)
        {
            fishPool.gameObject.SetActive(true);
        }

        // Each counter Text is optional and shows its LevelLoader value as a plain number.
        if (inGameMoney != null)
        {
            inGameMoney.text = LevelLoader.money + "";
        }
        if (inGameDiamond != null)
        {
            inGameDiamond.text = LevelLoader.diamond + "";
        }
        if (inGameSkill1 != null)
        {
            inGameSkill1.text = LevelLoader.skill1Count + "";
        }
        if (inGameJiangquan != null)
        {
            inGameJiangquan.text = "" + LevelLoader.jiangquan;
        }

        // The key defaults to 1, so the help panel opens only on the first game; the flag is
        // cleared before the panel shows.
        if (PlayerPrefs.GetInt("first_game", 1) == 1)
        {
            PlayerPrefs.SetInt("first_game", 0);
            if (panelHelp != null)
            {
                panelHelp.SetActive(true);
            }
        }
    }

    void OnGUI()
    {
        // Only key events pass, and both KeyDown and KeyUp reach Click, so releases of held keys
        // such as Left and Right are seen.
        Event e = Event.current;
        if (e.isKey)
        {
            
            // Shows the raw key code and event type for every key event, whether mapped or not.
            text.text = "KEYCODE is " + e.keyCode +"  "+ e.type;
            // Placeholder only; every mapped case overwrites it, and unmapped keys return before
            // Click.
            int iEvent = KEY_LEFT;
            switch(e.keyCode)
            {
                case KeyCode.LeftArrow:
                case KeyCode.A :
                    iEvent = KEY_LEFT;
                    break;
                case KeyCode.RightArrow:
                case KeyCode.D :
                    iEvent = KEY_RIGHT;
                    break;
                case KeyCode.UpArrow:
                case KeyCode.W:
                    iEvent = KEY_UP;
                    break;
                case KeyCode.DownArrow:
                case KeyCode.S:
                    iEvent = KEY_DOWN;
                    break;
                case KeyCode.Delete:
                case KeyCode.Menu:
                    iEvent = KEY_MENU;
                    break;
                case KeyCode.KeypadEnter:
                case KeyCode.End:
                case (KeyCode)10:
                case KeyCode.Return:
                case KeyCode.JoystickButton0:
                    iEvent = KEY_ENTER;
                    break;
                case KeyCode.PageDown:
                case KeyCode.Escape:
                    iEvent = KEY_BACK;
                    break;
                default:
                    return;
            }

            // fromSys is false here, so the handlers play the on-screen key animation.
            Click(iEvent, false, e.type);
        }
    }

    /// <summary>
    /// Expects "keyIndex,flag", for example "4,0" for Enter pressed or "6,1" for Back released; any
    /// flag other than "1" counts as KeyDown. The string needs at least two fields, and the index
    /// must be a valid key code because it indexes KEY_NAMES.
    /// </summary>
    public void Click(string evt)
    {
        string[] evts = evt.Split(',');
        int idx = int.Parse(evts[0]);
        EventType type = EventType.KeyDown;
        if (evts[1] == "1")
        {
            type = EventType.KeyUp;
        }
        Click(idx, false, type);
    }

    private void Click(int keyCode, bool fromSys,EventType type)
    {
        if (uiMode == UI_MODE_INTRO)
        {
            ClickInUIIntro(keyCode, fromSys, type);
        }
        else if (uiMode == UI_MODE_GAME)
        {
            ClickInUIGame(keyCode, fromSys, type);
        }
    }

    /// <summary>
    /// Target cannon number of the latest Up press, also kept when the swap is skipped because the
    /// current cannon's animation is playing.
    /// </summary>
    public int swapCannonId{ get; set; }
    /// <summary>
    /// Builds a rich-text announcement from the tail digits and the prize name, moves the hint to x
    /// = -1062 and replays its Animation.
    /// </summary>
    public void JianquanExchange(string lastPhoneNumber, int itemId)
    {
        string itemText = itemNames[itemId];

        hint.text = "恭喜手机尾号<color=red>" + lastPhoneNumber + "</color>兑换 <color=red>" + itemText + "</color>成功！希望广大渔友再接再厉，更多话费卡，京东卡等你来拿！";
        hint.rectTransform.position = new Vector3(-1062,0,0);
        hint.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Time.time at which the next announcement fires; 0 means nothing is scheduled yet.
    /// </summary>
    private float lastJiangquanDuihuan;
    void Update()
    {
        // The first announcement comes 10–30 s after the first Update and later ones 20–50 s
        // apart. For example, scheduled at time 4 with a roll of 12, it fires just after 16, and
        // the next one falls between about 36 and 66.
        if( lastJiangquanDuihuan == 0)
        {
            lastJiangquanDuihuan = Time.time + Random.Range(10f, 30f);
        }else if (Time.time > lastJiangquanDuihuan)
        {
            lastJiangquanDuihuan = Time.time + Random.Range(20f, 50f);

            // Integer Random.Range excludes its upper bound, so the digits run 1234–9875 and the
            // item index 0–3.
            JianquanExchange(Random.Range(1234, 9876) + "", Random.Range(0, 4));
        }
    }

    /// <summary>
    /// Order matters: hintDialog first, then mallGoldScript, mallMoneyScript, mallJiangquanScript,
    /// paotaiBuyHint, paotai and paotaiItemBuyHint, and the first active one consumes the key. The
    /// malls receive both down and up events; the others get only KeyDown.
    /// </summary>
    private void ClickInUIGame(int idx, bool fromSys, EventType type)
    {
        //模拟按键（鼠标点击）效果
        if (!fromSys)
        {
            // Runs on key-up as well as key-down; rewinding time to 0 restarts the animation even
            // while it is still playing.
            Image[] imgs = this.GetComponentsInChildren<Image>();
            foreach (Image img in imgs)
            {
                if (img.name.Equals(KEY_NAMES[idx]))
                {

                    //模拟按键（鼠标点击）按钮动画
                    img.GetComponent<Animation>()["SimulatorButtonClicked"].time = 0;
                    img.GetComponent<Animation>().Play();
                }
            }
        }

       
        if (hintDialog != null && hintDialog.gameObject.activeSelf)
        {
            if (type != EventType.KeyDown)
            {
                return;
            }
            hintDialog.HandleKeyboard(this,idx);
            return;
        }

        if (mallGoldScript != null && mallGoldScript.gameObject.activeSelf)
        {
            mallGoldScript.Operate(this, idx, type);
            return;
        }


        if (mallMoneyScript != null && mallMoneyScript.gameObject.activeSelf)
        {
            mallMoneyScript.Operate(this, idx,type);
            return;
        }

        if (mallJiangquanScript != null && mallJiangquanScript.gameObject.activeSelf)
        {
            mallJiangquanScript.Operate(this, idx, type);
            return;
        }

        if (paotaiBuyHint != null && paotaiBuyHint.gameObject.activeSelf)
        {
            if (type != EventType.KeyDown)
            {
                return;
            }
            paotaiBuyHint.Operate(this, idx);
            return;
        }

        if (paotai != null && paotai.gameObject.activeSelf)
        {
            if (type != EventType.KeyDown)
            {
                return;
            }
            paotai.Operate(this, idx);
            return;
        }

        if (paotaiItemBuyHint != null && paotaiItemBuyHint.gameObject.activeSelf)
        {
            if (type != EventType.KeyDown)
            {
                return;
            }
            paotaiItemBuyHint.Operate(this, idx);
            return;
        }

        int cannonIndex;

        switch (idx)
        {
            case KEY_ENTER:
                if (type != EventType.KeyDown)
                {
                    return;
                }
                // Reads the single digit after "cannon" in the active cannon's name, so "Cannon3"
                // gives 3; cannon names must follow that pattern.
                cannonIndex = int.Parse(cannon.name.ToLower().Substring("cannon".Length, 1));

                // A locked cannon pauses fishPool and opens paotaiItemBuyHint with this seat's
                // data and this cannon's icon (seat index 1 with cannon 5 gives icon 25); an
                // unlocked one toggles auto-fire.
                if (cannonIndex > LevelLoader.unlockedCannonIndex)
                {
                    fishPool.Pause();
                    paotaiItemBuyHint.cannonDatum = LevelLoader.GetCannonDatum(LevelLoader.usingCannonSeatIndex + 1);
                    paotaiItemBuyHint.cannonIcon.sprite = LevelLoader.GetCannonIcon((LevelLoader.usingCannonSeatIndex + 1) * 10 + cannonIndex);
                    paotaiItemBuyHint.cannonIcon.SetNativeSize();
                    paotaiItemBuyHint.cannonId = cannonIndex;
                    paotaiItemBuyHint.gameObject.SetActive(true);
                }
                else
                {
                    var cscript = cannon.GetComponent<CannonFire>();
                    cscript.autoFire = !cscript.autoFire;

                }
                break;
            case KEY_LEFT:
                // Left keeps moveDir at 1 and Right at 2 while held, and key-up resets it to 0,
                // which is why up events are let through for these keys.
                var cscript2 = cannon.GetComponent<CannonFire>();
                if (type == EventType.KeyDown)
                {
                    cscript2.moveDir = 1;
                }
                else if (type == EventType.KeyUp)
                {
                    cscript2.moveDir = 0;
                }
                break;
            case KEY_RIGHT:
                var cscript3 = cannon.GetComponent<CannonFire>();
                if (type == EventType.KeyDown)
                {
                    cscript3.moveDir = 2;
                }
                else if (type == EventType.KeyUp)
                {
                    cscript3.moveDir = 0;
                }
                break;
            case KEY_UP:
                if (type != EventType.KeyDown)
                {
                    return;
                }
                // Cycles forward, allowing one cannon past the unlocked ones as a locked preview.
                // With 8 cannons and unlockedCannonIndex 3, cannon 3 goes to 4 (the preview), 4
                // goes to 1, and 8 goes to 1.
                cannonIndex = int.Parse(cannon.name.ToLower().Substring("cannon".Length, 1));
                cannonIndex++;
                if (cannonIndex > cannons.Length)
                {
                    //从第一门炮开始
                    cannonIndex = 1;
                }
                else if (cannonIndex > LevelLoader.unlockedCannonIndex + 1)//只能切换到解锁的炮台
                {
                    cannonIndex = 1;
                }
                swapCannonId = cannonIndex;

                if (cannonIndex > LevelLoader.unlockedCannonIndex)
                {
                    // Shows the child named "Lock" on the preview cannon.
                    Transform bg = cannons[cannonIndex - 1].transform;
                    for (int tmp_index = 0; tmp_index < bg.childCount; tmp_index++)
                    {
                        if (bg.GetChild(tmp_index).name == "Lock")
                        { //已经锁定图片显示锁定标志
                            bg.GetChild(tmp_index).gameObject.SetActive(true);
                        }
                    }
                }

                // While the current cannon's animation plays, the swap is skipped and only
                // swapCannonId records the target.
                if (cannon.GetComponent<Animation>().isPlaying)
                {
                    swapCannonId = cannonIndex;
                }
                else
                {
                    // Auto-fire is switched off on the old cannon and carried over to the new one,
                    // but a locked preview never auto-fires. Only an unlocked target is saved as
                    // usedCannonIndex, so Start never restores a locked preview.
                    var cscript = cannon.GetComponent<CannonFire>();
                    var autoFire = cscript.autoFire;
                    cscript.autoFire = false;
                    cannon.SetActive(false);
                    cannon = cannons[cannonIndex - 1];
                    cannon.SetActive(true);
                    if (cannonIndex > LevelLoader.unlockedCannonIndex)
                    {
                        autoFire = false;
                    }
                    else
                    {
                        LevelLoader.usedCannonIndex = cannonIndex;
                    }
                    cannon.GetComponent<CannonFire>().autoFire = autoFire;
                    //如果其他炮台在自动发射状态，切换顺便激活自动发射
                   if (autoFire)
                    {
                      cannon.GetComponent<Animation>().Play();
                    }
                    
                }
                return;
            case KEY_DOWN:
                // Down uses the skill; it does nothing while paused, and nothing while the effect
                // object is already active or is not named "SkillEffect1".
                if (isGamePause)
                {
                    return;
                }
                if (type != EventType.KeyDown)
                {
                    return;
                }
                if (scriptEffect1 != null && scriptEffect1.name == "SkillEffect1" && !scriptEffect1.gameObject.activeSelf)//把激活效果的图片激活
                {
                    // With no charges left, fishPool pauses and the dialog offers 3 charges for 10
                    // diamonds, or opens mallGoldScript when diamonds are short; the purchase
                    // handler here is the one that calls Resume.
                    if (LevelLoader.skill1Count <= 0)
                    {
                        fishPool.Pause();

                        hintDialog.gameObject.SetActive(true);
                        // The check reads the PlayerPrefs diamond count, which LevelLoader.diamond
                        // keeps, and requires the 10 that are deducted.
                        if (PlayerPrefs.GetInt("Diamond", 0) >= 10)
                        {
                            hintDialog.title.text = "提示";
                            hintDialog.hint.text = "是否花费<color=#FF0000> 10钻石 </color>，\n购买 <color=#FF0000> 3次 </color>技能？";
                            hintDialog.sureText.text = "确认";
                            hintDialog.cancelText.text = "取消";


                            hintDialog.sureHandler = () =>
                            {
                                LevelLoader.diamond -= 10;
                                LevelLoader.skill1Count += 3;
                                fishPool.Resume();
                            };
                        }
                        else
                        {
                            hintDialog.title.text = "提示";
                            hintDialog.hint.text = "需要花费<color=#FF0000> 10钻石 </color>，\n钻石不足，是否前往商城？";
                            hintDialog.sureText.text = "确认";
                            hintDialog.cancelText.text = "取消";

                            hintDialog.sureHandler = () =>
                            {
                                mallGoldScript.gameObject.SetActive(true);
                            };
                        }
                        return;
                    }
                    // Spends one charge, shows the effect and sets the Animator flag "canEffect".
                    LevelLoader.skill1Count--;
                    scriptEffect1.gameObject.SetActive(true);
                    scriptEffect1.gameObject.GetComponent<Animator>().SetBool("canEffect", true);
                    return;
                }
                break;
            case KEY_BACK:
                if (type != EventType.KeyDown)
                {
                    return;
                }
                // Back asks before leaving. Confirming sets the flag Start reads, 2 for ordinary
                // levels or 3 when choosedLevel is 1001 or above, then loads the "Loading" scene.
                fishPool.Pause();
                hintDialog.gameObject.SetActive(true);
                hintDialog.title.text = "提示";
                hintDialog.hint.text = "是否离开关卡？";
                hintDialog.sureText.text = "确认";
                hintDialog.cancelText.text = "取消";

                hintDialog.sureHandler = () =>
                {
                    LoadingHandler.flagToTarget = 2;
                    if (LevelLoader.choosedLevel >= 1001)
                    {
                        LoadingHandler.flagToTarget = 3;
                    }
                    SceneManager.LoadScene("Loading");
                    //进入到关卡选择界面
                };
                break;
            default:
                break;
        }
    }

    public void ClickInUIIntro(int idx, bool fromSys, EventType type)
    {
         

        // Key-up events stop here, so the later KeyDown checks in this method always pass.
        if (type != EventType.KeyDown)
        {
            return;
        }

        //模拟按键（鼠标点击）效果
        if (!fromSys)
        {
            // Matching child Buttons replay their press animation from the start.
            Button[] btns = this.GetComponentsInChildren<Button>();
            foreach (Button btn in btns)
            {
                if (btn.name.Equals(KEY_NAMES[idx]))
                {

                    //模拟按键（鼠标点击）按钮动画
                    btn.GetComponent<Animation>()["SimulatorButtonClicked"].time = 0;
                    btn.GetComponent<Animation>().Play();
                    Debug.Log(btn.name + " play animation ");
                }
            }
        }
        
        // The order matters: hintDialog, scriptLevels, scriptChoujiang, panelHelp, the three
        // malls, paotaiBuyHint, paotai, then gamemodChoose, and the first active one consumes the
        // key.
        if (hintDialog != null && hintDialog.gameObject.activeSelf)
        {
            if (type != EventType.KeyDown)
            {
                return;
            }
            hintDialog.HandleKeyboard(this, idx);
            return;
        }

        if (scriptLevels != null && scriptLevels.gameObject.activeSelf)
        {
            scriptLevels.Operate(this, idx,type);
            return;
        }

        if (scriptChoujiang != null && scriptChoujiang.gameObject.activeSelf)
        {
            if (type != EventType.KeyDown)
            {
                return;
            }
            scriptChoujiang.Operate(this, idx);
            return;
        }

        // The help panel swallows every key, and only Back closes it.
        if (panelHelp != null && panelHelp.activeSelf)
        {
            if (type != EventType.KeyDown)
            {
                return;
            }
            if (idx == KEY_BACK)
            {
                panelHelp.SetActive(false);

            }
            else
            {
                return;
            }
            return;
        }

        if (mallGoldScript != null && mallGoldScript.gameObject.activeSelf)
        {
            mallGoldScript.Operate(this, idx, type);
            return;
        }

        if (mallMoneyScript != null && mallMoneyScript.gameObject.activeSelf)
        {
            mallMoneyScript.Operate(this, idx, type);
            return;
        }

        if (mallJiangquanScript != null && mallJiangquanScript.gameObject.activeSelf)
        {
            mallJiangquanScript.Operate(this, idx, type);
            return;
        }

        if (paotaiBuyHint != null && paotaiBuyHint.gameObject.activeSelf)
        {
            if (type != EventType.KeyDown)
            {
                return;
            }
            paotaiBuyHint.Operate(this, idx);
            return;
        }

        if (paotai != null && paotai.gameObject.activeSelf)
        {
            if (type != EventType.KeyDown)
            {
                return;
            }
            paotai.Operate(this, idx);
            return;
        }

        if (gamemodChoose != null && gamemodChoose.gameObject.activeSelf)
        {
            gamemodChoose.Operate(this, idx, type);
            return;
        }

        // Up/Left and Right/Down step the selection; with 3 buttons at index 2, Right gives 3,
        // which the clamp below sets back to 2.
        switch (idx)
        {
            case KEY_UP:
            case KEY_LEFT:
                choosedButton--;
                break;
            case KEY_RIGHT:
            case KEY_DOWN:
                choosedButton++;
                break;
            case KEY_ENTER:
                // On Enter only the first menu button acts, opening the mode chooser; Enter
                // returns before the highlight is redrawn.
                if (choosedButton == 0)
                {
                    if (gamemodChoose != null && !gamemodChoose.gameObject.activeSelf)
                    {
                        gamemodChoose.gameObject.SetActive(true);
                    }
                }
                return;
            case KEY_BACK:
                // Back on the main menu quits the application.
                Application.Quit();
                return;
            default:
                break;
        }

        if (choosedButton < 0)
        {
            choosedButton = 0;
        }
        // buttons must hold at least one entry, otherwise this clamp yields -1.
        if (choosedButton >= buttons.Length)
        {
            choosedButton = buttons.Length - 1;
        }

        // Every button is set to play once so the previous selection stops looping, then the
        // selected one loops "ButtonChoosed".
        foreach (Button tmpButton in buttons)
        {
            Animation anim = tmpButton.GetComponent<Animation>();

            anim.wrapMode = WrapMode.Once;
        }
        buttons[choosedButton].GetComponent<Animation>().wrapMode = WrapMode.Loop;
        buttons[choosedButton].GetComponent<Animation>().Play("ButtonChoosed");
    }


    /// <summary>
    /// Unlike JianquanExchange, this keeps the hint at its current position.
    /// </summary>
    public void ShowHint(string text)
    {
        this.hint.text = text;
        this.hint.GetComponent<Animation>().Play();
    }

    /// <summary>
    /// Pauses fishPool when one is set, fills the labels (confirm and cancel by default), installs
    /// the handlers and shows the dialog. cancel defaults to null, which replaces any earlier
    /// cancel handler.
    /// </summary>
    public void DoDialogHint(string title, string content, PanelHintScript.HandleSure sure, PanelHintScript.HandleCancel cancel = null, string sureStr = "确认", string cancelStr = "取消")
    {
       
         if (fishPool != null)
        {
            fishPool.Pause();
        }

        this.hintDialog.title.text = title;
        this.hintDialog.hint.text = content;
        this.hintDialog.sureText.text = sureStr;
        this.hintDialog.cancelText.text = cancelStr;

        this.hintDialog.sureHandler = sure;

        this.hintDialog.gameObject.SetActive(true);

        hintDialog.cancelHandler = cancel;

    }
}
