using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Confirm or cancel dialog for unlocking a cannon slot of the seat in use. cannonDatum, cannonId
/// and cannonIcon's sprite are set by ControlPanelScript before the object is enabled.
/// </summary>
public class PaotaiItemBuyHint : PaotaiSeatBuyHint {

    //要解锁的炮（1-based）
    public int cannonId;

    /// <summary>
    /// Prices the slot at cannonDatum.cost[cannonId - 1]: sure unlocks it when the player can pay,
    /// otherwise opens the coin or diamond mall.
    /// </summary>
    void OnEnable()
    {
        isSureButton = true;
        sure.GetComponent<Animation>().wrapMode = WrapMode.Loop;
        cancel.GetComponent<Animation>().wrapMode = WrapMode.Once;

        int slot = cannonId;
        int[] price = cannonDatum.cost[slot - 1];
        bool byMoney = price[0] == 1;
        cannonName.text = cannonDatum.name + " " + slot + "级";
        cannonDesc.text = "每炮消耗 " + cannonDatum.damage * slot + " 金币";
        spend.text = "需求：\u3000\u3000\u3000" + price[1];
        spentIcon1.gameObject.SetActive(byMoney);
        spentIcon2.gameObject.SetActive(!byMoney);

        cancelText.text = "下次吧";
        if ((byMoney ? LevelLoader.money : LevelLoader.diamond) >= price[1])
        {
            sureText.text = "解锁";
            sureHandler = () =>
            {
                if (byMoney)
                    LevelLoader.money -= price[1];
                else
                    LevelLoader.diamond -= price[1];
                //统计损失
                Umeng.GA.Buy("cannon" + (cannonDatum.id - 1) + "_" + slot, 1, price[1]);
                LevelLoader.unlockedCannonIndex = slot;
                LevelLoader.usedCannonIndex = slot;
                //去掉锁定标志
                LevelLoader.controlPanel.cannons[slot - 1].transform.FindChild("Lock").gameObject.SetActive(false);
            };
        }
        else
        {
            // Short of coins or diamonds: sure opens the matching mall.
            sureText.text = "去商城";
            sureHandler = () =>
            {
                if (byMoney)
                    LevelLoader.controlPanel.mallMoneyScript.gameObject.SetActive(true);
                else
                    LevelLoader.controlPanel.mallGoldScript.gameObject.SetActive(true);
            };
        }
    }

    //关闭后继续游戏
    void OnDisable()
    {
        if (LevelLoader.controlPanel != null && LevelLoader.controlPanel.uiMode == ControlPanelScript.UI_MODE_GAME
            && LevelLoader.controlPanel.fishPool != null)
        {
            LevelLoader.controlPanel.fishPool.Resume();
        }
    }
}
