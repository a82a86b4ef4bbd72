using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The confirm or cancel dialog that ControlPanelScript.DoDialogHint and the others fill.
/// </summary>
public class PanelHintScript : MonoBehaviour {

    public Text title;
    public Text hint;
    public Text sureText;
    public Text cancelText;
    public Button sure;
    public Button cancel;

    public HandleSure sureHandler { get; set; }
    public HandleCancel cancelHandler { get; set; }

    private bool isSureButton = true;

    public delegate void HandleSure();
    public delegate void HandleCancel();

    /// <summary>
    /// Keys 0 to 3 toggle focus between sure and cancel. Key 4 hides the dialog, then runs the
    /// focused button's handler; key 6 hides it and runs cancel. A missing handler does nothing.
    /// </summary>
    public void HandleKeyboard(ControlPanelScript controlPanel, int key)
    {
        switch (key)
        {
            case 0:
            case 1:
            case 2:
            case 3:
                isSureButton = !isSureButton;
                ShowFocus();
                break;
            case 4:
                if (isSureButton)
                {
                    // The handler is taken before hiding, as it may open the dialog again.
                    HandleSure sureH = sureHandler;
                    this.gameObject.SetActive(false);
                    if (sureH != null)
                        sureH();
                }
                else
                {
                    Cancel();
                }
                break;
            case 6:
                Cancel();
                break;
        }
    }

    private void Cancel()
    {
        HandleCancel cancelH = cancelHandler;
        this.gameObject.SetActive(false);
        if (cancelH != null)
            cancelH();
    }

    //焦点按钮循环播放高亮动画
    private void ShowFocus()
    {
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
    }

    void OnEnable()
    {
        isSureButton = true;
        ShowFocus();
    }

    // Closing goes on with the level, as PaotaiSeatBuy.OnDisable does; over a mall the level stays
    // paused until the mall closes (MallScript.HideMall).
    void OnDisable()
    {
        ControlPanelScript panel = LevelLoader.controlPanel;
        if (panel != null && panel.uiMode == ControlPanelScript.UI_MODE_GAME && panel.fishPool != null
            && !panel.mallMoneyScript.gameObject.activeSelf && !panel.mallGoldScript.gameObject.activeSelf)
        {
            panel.fishPool.Resume();
        }
    }
}
