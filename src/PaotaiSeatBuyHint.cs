/*
 * A confirm/cancel dialog for unlocking a cannon seat. The opener sets cannonDatum first, and
 * OnEnable then reads its first cost entry to pick the currency and texts. If the player has
 * enough currency, OnEnable builds a sureHandler that pays and equips. If not, the handler opens
 * the matching mall. Operate receives the keys that PaotaiSeatBuy forwards, moves focus between
 * the two buttons, and on confirm or close hides the dialog before running the chosen handler.
 */
using UnityEngine;
using UnityEngine.UI;

public class PaotaiSeatBuyHint : MonoBehaviour {

    public Button sure;
    public Button cancel;
    public Text title;
    public Text spend;
    public Image spentIcon1;
    public Image spentIcon2;
    public Text sureText;
    public Text cancelText;
    public Text cannonName;
    public Text cannonDesc;
    public Image cannonIcon;
    public Image nameIcon;

    
    public CannonDatum cannonDatum { get; set; }
    public HandleSure sureHandler { get; set; }
    public HandleCancel cancelHandler { get; set; }

    /// <summary>
    /// Which button has focus; OnEnable resets it to the confirm button each time the dialog opens.
    /// </summary>
    protected bool isSureButton = true;

    public delegate void HandleSure();
    public delegate void HandleCancel();

    public void Operate(ControlPanelScript controlPanel, int key)
    {
        switch(key)
        {
            case 0:
            case 1:
            case 2:
            case 3:
                // Keys 0 to 3 all flip focus, since there are only two buttons. The focused
                // button's animation loops, and the other is set to Once so it finishes its
                // current cycle and stops.
                isSureButton = !isSureButton;
                sure.GetComponent<Animation>().wrapMode = isSureButton ? WrapMode.Loop : WrapMode.Once;
                cancel.GetComponent<Animation>().wrapMode = !isSureButton ? WrapMode.Loop : WrapMode.Once;
                if (isSureButton)
                {
                    sure.GetComponent<Animation>().Play();
                }
                else
                {
                    cancel.GetComponent<Animation>().Play();
                }
                break;
            case 6:
                // Key 6 always counts as cancel, whichever button has focus.
                this.gameObject.SetActive(false);
                if (cancelHandler != null)
                    cancelHandler();
                break;
            case 4:
                // Hiding first makes PaotaiSeatBuy.Operate route keys back to the seat list. That
                // way, when the handler calls ShowChoosed or opens a mall, the dialog is already
                // gone.
                this.gameObject.SetActive(false);
                // sureHandler is assigned in OnEnable when the cost type is 1 or 2. For other
                // types it keeps whatever value it had before.
                if (isSureButton)
                    sureHandler();
                else if (cancelHandler != null)
                    cancelHandler();
                break;
        }
    }

    void OnEnable()
    {
        // OnEnable fills the dialog from cannonDatum, so opening it with cannonDatum unset throws.
        isSureButton = true;
        sure.GetComponent<Animation>().wrapMode = isSureButton ? WrapMode.Loop : WrapMode.Once;
        cancel.GetComponent<Animation>().wrapMode = !isSureButton ? WrapMode.Loop : WrapMode.Once;
        cannonName.text = cannonDatum.name;
        cannonIcon.sprite = LevelLoader.GetCannonIcon(cannonDatum.icon);
        cannonIcon.SetNativeSize();
        cannonDesc.text = cannonDatum.info;
        // cost[0] holds a currency type at index 0 and an amount at index 1; only this first entry
        // is read.
        spend.text = "需求：\u3000\u3000\u3000" + cannonDatum.cost[0][1];

        // Type 1 pays with LevelLoader.money and shows spentIcon1.
        if (cannonDatum.cost[0][0] == 1)
        {
            spentIcon1.gameObject.SetActive(true);
            spentIcon2.gameObject.SetActive(false);
            // Affordability is decided once, when the dialog opens; the handler deducts later
            // without checking again.
            if (LevelLoader.money >= cannonDatum.cost[0][1])
            {
                sureText.text = "解锁";
                cancelText.text = "下次吧";
                sureHandler = () =>
                {
                    LevelLoader.money -= cannonDatum.cost[0][1];
                    // The lambda reads the cannonDatum property when it runs, not when it was
                    // built. A datum with id 3 makes seat index 2 the one in use, which is the
                    // 0-based index ShowChoosed compares against.
                    LevelLoader.usingCannonSeatIndex = cannonDatum.id - 1;
                    LevelLoader.unlockedCannonIndex = 8;
                    LevelLoader.usedCannonIndex = 1;  //1级
                    LevelLoader.jiangquan += cannonDatum.jiangquan;
                    //统计损失
                    Umeng.GA.Buy("cannon"+(cannonDatum.id-1), 1, cannonDatum.cost[0][1]);
                    //刷新炮台信息
                    LevelLoader.controlPanel.paotai.ShowChoosed();
                    //刷新模式
                    if (LevelLoader.controlPanel.gamemodChoose != null && LevelLoader.controlPanel.gamemodChoose.gameObject.activeSelf)
                    {
                        LevelLoader.controlPanel.gamemodChoose.RefreshUI();
                    }
                };
            }
            else
            {
                // When the player can't pay money, confirming opens the money mall instead of
                // buying.
                sureText.text = "去商城";
                cancelText.text = "下次吧";
                sureHandler = () =>
                {
                    LevelLoader.controlPanel.mallMoneyScript.gameObject.SetActive(true);
                };
            }
        }
        else if (cannonDatum.cost[0][0] == 2)
        {
            // Type 2 pays with LevelLoader.diamond and shows spentIcon2. On success it also logs a
            // purchase under the cannon's name, as well as the same cannon-index purchase the
            // money branch logs.
            spentIcon1.gameObject.SetActive(false);
            spentIcon2.gameObject.SetActive(true);
            if (LevelLoader.diamond >= cannonDatum.cost[0][1])
            {
                sureText.text = "解锁";
                cancelText.text = "下次吧";
                sureHandler = () =>
                {
                    LevelLoader.diamond -= cannonDatum.cost[0][1];
                    //统计收入
                    Umeng.GA.Buy(cannonDatum.name, 1, cannonDatum.cost[0][1]);
                    LevelLoader.usingCannonSeatIndex = cannonDatum.id - 1;
                    LevelLoader.unlockedCannonIndex = 8;
                    LevelLoader.usedCannonIndex = 1;  //1级
                                                      //统计损失
                    Umeng.GA.Buy("cannon" + (cannonDatum.id - 1), 1, cannonDatum.cost[0][1]);
                    LevelLoader.jiangquan += cannonDatum.jiangquan;
                    //刷新炮台信息
                    LevelLoader.controlPanel.paotai.ShowChoosed();
                    //刷新模式
                    if (LevelLoader.controlPanel.gamemodChoose != null && LevelLoader.controlPanel.gamemodChoose.gameObject.activeSelf)
                    {
                        LevelLoader.controlPanel.gamemodChoose.RefreshUI();
                    }
                };
            }
            else
            {
                sureText.text = "去商城";
                cancelText.text = "下次吧";
                sureHandler = () =>
                {
                    // When the player lacks diamonds, confirming opens mallGoldScript rather than
                    // the money mall.
                    LevelLoader.controlPanel.mallGoldScript.gameObject.SetActive(true);
                };
            }
        }
    }

    

    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
