/*
 * Shows a row of cannon seats and lets key input move a highlight, equip an unlocked seat, or open
 * the purchase hint for a locked one. Operate handles each key: it hands input to
 * PaotaiSeatBuyHint while that panel is visible, otherwise it changes the 1-based selection in
 * choosed and redraws through ShowChoosed. Equipping and unlocking write directly into
 * LevelLoader's static state. Closing this panel resumes the fish pool.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PaotaiSeatBuy : MonoBehaviour {

    public PaotaiSeat[] items;
    public Text content;
    public Image state;
    public Sprite equipped;
    public Sprite equip;
    public Sprite needUnlock;
    public Sprite[] paotaiSeatNameIcons;
    public PaotaiSeatBuyHint paotaiSeatBuyHint;   //购买炮台的确定取消

    /// <summary>
    /// The selected seat, counted from 1, so item index choosed-1 is the highlighted one; Operate
    /// clamps it to 1..LevelLoader.cannons.Count.
    /// </summary>
    public int choosed = 1;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    void OnEnable()
    {
        // The hint is hidden on every open so that key input goes to the seat list until a locked
        // seat is confirmed.
        ShowChoosed();
        paotaiSeatBuyHint.gameObject.SetActive(false);
    }

    void OnDisable()
    {
        if (LevelLoader.controlPanel.fishPool != null)
            LevelLoader.controlPanel.fishPool.Resume();
    }

    internal void Operate(ControlPanelScript control, int idx)
    {
        // While the purchase hint is showing, it takes every key, so its confirm and cancel keys
        // don't also move the selection behind it.
        if(paotaiSeatBuyHint != null && paotaiSeatBuyHint.gameObject.activeSelf)
        {
            paotaiSeatBuyHint.Operate(control, idx);
            return;
        }
        switch(idx)
        {
            case 0:
            case 2:
                return;
            case 6:
                this.gameObject.SetActive(false);
                return;
            case 4:
                // IsCannonSeatUnlock takes the 1-based seat number, while usingCannonSeatIndex is
                // 0-based, hence choosed-1. Choosing a different seat resets usedCannonIndex to 1.
                if (LevelLoader.IsCannonSeatUnlock(choosed))
                {
                    if(LevelLoader.usingCannonSeatIndex != choosed-1)
                    {
                        LevelLoader.usingCannonSeatIndex = choosed-1;
                        LevelLoader.usedCannonIndex = 1;
                    }
                }
                else
                {

                    // cannonDatum must be assigned before the hint is activated, because the
                    // hint's OnEnable reads it straight away to fill in name, icon, cost and
                    // buttons.
                    CannonDatum cd = LevelLoader.GetCannonDatum(choosed);
                    paotaiSeatBuyHint.cannonDatum = cd;
                    paotaiSeatBuyHint.cannonIcon.SetNativeSize();
                    paotaiSeatBuyHint.nameIcon.sprite = paotaiSeatNameIcons[choosed - 1];
                    paotaiSeatBuyHint.gameObject.SetActive(true);
                    // Returning here skips ShowChoosed, so the list stays as it was under the
                    // hint.
                    return;
                }
                break;
            case 3:
                choosed--;
                break;
            case 1:
                choosed++;
                break;
        }

        // The clamp also turns key 3 at seat 1, or key 1 at the last seat, into no movement.
        if(choosed < 1)
        {
            choosed = 1;
        }
        else if(choosed > LevelLoader.cannons.Count)
        {
            choosed = LevelLoader.cannons.Count;
        }

        ShowChoosed();
    }

    public void ShowChoosed()
    {
        //show item
        for (int i = 1; i <= 4; i++)
        {
            PaotaiSeat ps = items[i - 1];
            ps.Show(LevelLoader.GetCannonDatum(i), paotaiSeatNameIcons[i-1]);
        }

        for (int i = 0; i < items.Length; i++)
        {
            Animation anim = items[i].GetComponent<Animation>();
            if (i == choosed - 1)
            {
                Vector3 v3 = items[i].transform.localScale;
                v3.x = 1f;
                v3.y = 1f;
                items[i].transform.localScale = v3;
                anim.wrapMode = WrapMode.Loop;
                anim.Play();
                // The state badge shows equipped when this 0-based index is the seat in use, equip
                // when the seat is unlocked but not in use, and needUnlock otherwise.
                if(LevelLoader.usingCannonSeatIndex == i)
                {
                    state.sprite = equipped;
                }
                else if(LevelLoader.IsCannonSeatUnlock(choosed))
                {
                    state.sprite = equip;
                }
                else
                {
                    state.sprite = needUnlock;
                }
            }
            else
            {
                anim.wrapMode = WrapMode.Once;
                anim.Stop();

                // Items shrink by 5% for each step away from the selection. With choosed 2, item 0
                // and item 2 are one step away and get scale 0.95, while item 3 is two steps away
                // and gets 0.9.
                int scaleDelta = Math.Abs(i - choosed + 1);

                Vector3 v3 = items[i].transform.localScale;
                v3.x = 1 - scaleDelta * 0.05f;
                v3.y = 1 - scaleDelta * 0.05f;
                items[i].transform.localScale = v3;
            }
        }
    }
}
