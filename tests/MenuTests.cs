// The start and the main menu, through the Intro scene as the host
// builds it: keys in, state and printed texts out.
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Play
{
    /// <summary>Starts past the first-start help and the mode screen's intro, with the given prefs.</summary>
    ControlPanelScript Menu(params (string key, int value)[] prefs)
    {
        // Level select and quests are not involved here, so only the two help flags are set.
        // Setting first_game to 0 and first_gamemod to 1 before the start skips the first-start
        // help on the main menu and the mode screen's countdown intro.
        PlayerPrefs.SetInt("first_game", 0);
        PlayerPrefs.SetInt("first_gamemod", 1);
        // The prefs are written before host.Start so that the starting program reads them. For
        // example, Menu(("Money", 30000)) starts with 30000 coins, and the seat test then pays
        // 20000 of them and is left with 10000.
        foreach (var (key, value) in prefs)
            PlayerPrefs.SetInt(key, value);
        host.Start();
        // Play resets this field to null, so the panel returned here is the one the Intro scene
        // registered during this start.
        return LevelLoader.controlPanel;
    }

    /// <summary>
    /// The chosen item is the one whose ButtonChoosed animation loops; the other items play it
    /// once, as on the main menu. FindIndex returns -1 when no item loops.
    /// </summary>
    static int Selected(GameModChoose mod)
    {
        return Array.FindIndex(mod.menuItems, i => i.GetComponent<Animation>()["ButtonChoosed"].wrapMode == WrapMode.Loop);
    }

    [Fact]
    public void LoadingFillsItsBarAndOpensIntro()
    {
        // The Loading scene is started without the host, so nothing sets flagToTarget and Loading
        // leads back to Intro.
        Engine.Start("Loading");
        GameObject bar = Engine.Find<LoadingHandler>()[0].loadingBar;
        float filled = 0;
        // The loop stops at the first frame after the scene changes, or after 300 frames. The
        // bar's largest x scale is kept because the bar object no longer matters once Intro is
        // open.
        for (int i = 0; i < 300 && Engine.sceneName == "Loading"; i++)
        {
            filled = Math.Max(filled, bar.transform.localScale.x);
            Engine.Frame();
        }
        Assert.Equal("Intro", Engine.sceneName);
        Assert.True(filled >= 0.8f);
        // One more frame lets the Intro scene run before the loaded levels, the cannons and the
        // registered panel are checked.
        Engine.Frame();
        Assert.True(LevelLoader.levels.Count > 10);
        Assert.Equal(4, LevelLoader.cannons.Count);
        Assert.NotNull(LevelLoader.controlPanel);
    }

    [Fact]
    public void MenuMovesClampedOpensModesQuitsAndShowsHelpOnce()
    {
        // Only first_gamemod is set, so first_game stays unset and the main menu opens with its
        // help panel shown.
        PlayerPrefs.SetInt("first_gamemod", 1);
        host.Start();
        ControlPanelScript panel = LevelLoader.controlPanel;
        Assert.True(panel.panelHelp.activeSelf);
        // Enter followed by back closes the help without leaving the mode screen open.
        Run("enter", "back");
        Assert.False(panel.panelHelp.activeSelf);
        Assert.False(panel.gamemodChoose.gameObject.activeSelf);

        // The position of the first intro fish is kept, to show that it swims during the
        // one-second wait.
        Vector3 fish = Engine.Find<IntroController>()[0].fishs[0].transform.position;
        // Three downs from button 0 stop at button 2, so moving down is clamped at the last
        // button.
        string shown = Run("down", "down", "down", "wait 1");
        Assert.Equal(2, panel.choosedButton);
        Assert.Equal(WrapMode.Loop, panel.buttons[2].GetComponent<Animation>()["ButtonChoosed"].wrapMode);
        Assert.Equal(WrapMode.Once, panel.buttons[1].GetComponent<Animation>()["ButtonChoosed"].wrapMode);
        Assert.NotEqual(fish, Engine.Find<IntroController>()[0].fishs[0].transform.position);
        Assert.Contains("Fps: ", shown);

        // From button 2, these two clicks leave the choice at button 1.
        Run("click Canvas 0,0", "click Canvas 0,1");   // the Android layer's up, down then up
        Assert.Equal(1, panel.choosedButton);
        // Two ups from button 1 stop at 0, so moving up is clamped at the first button too.
        Run("up", "up");
        Assert.Equal(0, panel.choosedButton);
        // This click opens the mode screen, as enter on button 0 does.
        Run("click Canvas 4,0");
        Assert.True(panel.gamemodChoose.gameObject.activeSelf);
        Run("back");
        Assert.False(panel.gamemodChoose.gameObject.activeSelf);
        // Back on the main menu itself, with nothing open, quits the program.
        Run("back");
        Assert.True(Engine.quit);

        // The restart reuses the same prefs file, and the help stays closed, so dismissing it once
        // was stored.
        Restart();
        Assert.False(LevelLoader.controlPanel.panelHelp.activeSelf);
    }

    [Fact]
    public void ModeScreenMovesOpensEachPanelAndCountsDownItsIntro()
    {
        ControlPanelScript panel = Menu();
        // The flag is cleared after the start, so the next opening of the mode screen shows its
        // countdown intro.
        PlayerPrefs.SetInt("first_gamemod", 0);
        GameModChoose mod = panel.gamemodChoose;
        Assert.Contains("IntroLeftText: （3秒后）", Run("enter"));
        Run("enter");
        Assert.True(mod.intro.activeSelf);
        // Each one-second wait lowers the count by one, from 3 to 2, then 1, then an empty text,
        // after which enter closes the intro.
        Assert.Contains("IntroLeftText: （2秒后）", Run("wait 1"));
        Assert.Contains("IntroLeftText: （1秒后）", Run("wait 1"));
        Assert.Contains("IntroLeftText: \n", Run("wait 1"));
        Run("enter");
        Assert.False(mod.intro.activeSelf);

        (string key, int item, GameObject panel)[] steps =
        {
            ("", 0, panel.scriptLevels.gameObject), ("down", 4, panel.scriptChoujiang.gameObject),
            ("right", 5, panel.paotai.gameObject), ("right", 6, panel.panelHelp),
            ("up", 2, null), ("up", 1, null), ("up", 9, panel.mallJiangquanScript.gameObject),
            ("left", 8, panel.mallMoneyScript.gameObject), ("left", 7, panel.mallGoldScript.gameObject),
            ("down", 0, null), ("right", 3, null)
        };
        // Each step presses its key (the first step presses none, to check that the screen starts
        // on item 0) and checks the chosen item. Where the item has a panel, enter opens it and
        // back closes it again. The moves trace the screen's layout: from 0 down to 4, right to 5
        // and 6, up to 2, 1 and then 9, left to 8 and 7.
        foreach (var (key, item, opened) in steps)
        {
            Run(key);
            Assert.Equal(item, Selected(mod));
            if (opened == null)
                continue;
            Run("enter");
            Assert.True(opened.activeSelf, opened.name);
            Run("back");
            Assert.False(opened.activeSelf, opened.name);
        }
        // Back from each panel returned to the mode screen rather than closing it.
        Assert.True(mod.gameObject.activeSelf);
    }

    [Fact]
    public void LockedRoomLeadsToTheSeatThatOpensIt()
    {
        ControlPanelScript panel = Menu();
        // Enter opens the mode screen, right moves to item 1, a locked room, and enter on it shows
        // a dialog naming the seat that opens it.
        string shown = Run("enter", "right", "enter");
        Assert.Contains("DialogTitle: 开启100倍场", shown);
        Assert.Contains("【青龙】", shown);
        Assert.Contains("SureText: 前往", shown);
        // Confirming opens the seat screen with seat 4 already chosen, and the scene stays Intro.
        Run("enter");
        Assert.True(panel.paotai.gameObject.activeSelf);
        Assert.Equal(4, panel.paotai.choosed);
        Assert.Equal("Intro", Engine.sceneName);
        Assert.Contains("SeatHintName: 青龙炮台", Run("enter"));
    }

    [Fact]
    public void LevelSelectBrowsesClosesAndPlaysAnUnlockedLevel()
    {
        ControlPanelScript panel = Menu();
        Transform levels = panel.scriptLevels.transform;
        // Card "2" shows the current level, and card "1" is hidden when level 1 is the first one
        // shown.
        Transform card = levels.Find("2").Find("Level");
        Run("enter", "enter");
        Assert.Equal(LevelLoader.GetLevel(1).name, card.Find("Name").GetComponent<Text>().text);
        Assert.False(levels.Find("1").gameObject.activeSelf);
        // Right shows level 2 with its lock mark. Two lefts come back only to level 1, so browsing
        // left stops at the first level.
        Run("right");
        Assert.Equal(LevelLoader.GetLevel(2).name, card.Find("Name").GetComponent<Text>().text);
        Assert.True(card.Find("Lock").gameObject.activeSelf);
        Run("left", "left");
        Assert.Equal(LevelLoader.GetLevel(1).name, card.Find("Name").GetComponent<Text>().text);
        Assert.False(card.Find("Lock").gameObject.activeSelf);
        Run("back");
        Assert.False(levels.gameObject.activeSelf);

        // Enter on the mode screen reopens level select, and enter plays the shown level. It does
        // so through flagToTarget 1 and the Loading scene, as PlayTests.Enter does by hand.
        string shown = Run("enter", "enter");
        Assert.Equal(1, LoadingHandler.flagToTarget);
        Assert.Equal(1, LevelLoader.choosedLevel);
        Assert.Contains("[scene Loading]", shown);
    }

    [Fact]
    public void LockedLevelAnswersItsPredecessorIsNotPassed()
    {
        ControlPanelScript panel = Menu();
        // Level 2 is locked because level 1 has not been passed. Its enter shows the hint dialog,
        // and flagToTarget keeps the 0 that Play set.
        Assert.Contains("DialogHint: 前置关卡还没有过关", Run("enter", "enter", "right", "enter"));
        Assert.True(panel.hintDialog.gameObject.activeSelf);
        Assert.Equal(0, LoadingHandler.flagToTarget);
        Assert.Equal("Intro", Engine.sceneName);
    }

    [Fact]
    public void LotterySpendsATicketCreditsThePrizeAndSpinsTheWheel()
    {
        ControlPanelScript panel = Menu(("Jiangquan", 2));
        int coins = LevelLoader.money, diamonds = LevelLoader.diamond;
        // Down moves to item 4, the lottery. The first enter opens it, and the second draws,
        // spending one of the two tickets. The prize is credited at once, before the wheel stops.
        Run("enter", "down", "enter", "enter");
        Assert.Equal(1, LevelLoader.jiangquan);
        Assert.True(LevelLoader.money > coins || LevelLoader.diamond > diamonds);
        // The wheel has stopped after 10.5 seconds. The ticket count was printed before this wait,
        // so the whole output is searched for it.
        string shown = Run("wait 10.5");
        Assert.Contains("ChoujiangJiangquan: 1", output.ToString());
        Assert.Contains("SureText: 继续抽奖", shown);
        // The drawn prize is found by matching the dialog's text to each item's desc. A gain[0] of
        // 1 means gain[1] coins; any other gain leaves the coins as they were.
        int prize = LevelLoader.choujiangItems.FindIndex(i => panel.hintDialog.hint.text == "获得奖励" + i.desc);
        ChoujiangItem item = LevelLoader.choujiangItems[prize];
        Assert.Equal(item.gain[0] == 1 ? coins + item.gain[1] : coins, LevelLoader.money);
        // The wheel has 10 slots of 36 degrees, and it stops at the slot's angle less 18, brought
        // into 0 to 360. For prize 0 that is -18, shown as 342; for prize 3 it is 90. The
        // comparison is made to one decimal place.
        Assert.Equal(((prize * 36 - 18) % 360 + 360) % 360, panel.scriptChoujiang.rotatedOne.transform.eulerAngles.z, 1);

        // Enter, here labelled as drawing again, spends the last ticket, and the dialog closes.
        Run("enter");
        Assert.Equal(0, LevelLoader.jiangquan);
        Assert.False(panel.hintDialog.gameObject.activeSelf);
    }

    [Fact]
    public void LotteryWithoutTicketsSaysSo()
    {
        Menu();
        int coins = LevelLoader.money;
        // With no tickets the draw only shows the dialog, and neither the coins nor the tickets
        // change.
        Assert.Contains("DialogHint: 您的奖券不足，通过关卡有概率获得奖券！", Run("enter", "down", "enter", "enter"));
        Assert.Equal(coins, LevelLoader.money);
        Assert.Equal(0, LevelLoader.jiangquan);
    }

    [Fact]
    public void SeatsPickBuyAndEquipAndTheBoughtSeatOpensItsRoom()
    {
        ControlPanelScript panel = Menu(("Money", 30000));
        PaotaiSeatBuy seats = panel.paotai;
        // Item 5 opens the seat screen, and right selects seat 2, which still needs unlocking.
        Run("enter", "down", "right", "enter", "right");
        Assert.Equal(2, seats.choosed);
        Assert.Equal(seats.needUnlock, seats.state.sprite);
        string shown = Run("enter");
        // The ideographic spaces are part of the printed label. The cost is 20000 of the 30000
        // coins.
        Assert.Contains("SeatHintSpend: 需求：\u3000\u3000\u300020000", shown);
        Assert.Contains("SeatHintSureText: 解锁", shown);
        // The unlock leaves 30000 - 20000 = 10000 coins and 5 tickets from none. On this screen
        // choice 2 is equipped as seat index 1, and choice 1 as index 0 just below.
        Run("enter");
        Assert.Equal(10000, LevelLoader.money);
        Assert.Equal(5, LevelLoader.jiangquan);
        Assert.Equal(1, LevelLoader.usingCannonSeatIndex);
        Assert.Equal(seats.equipped, seats.state.sprite);
        // The lock mark on mode item 1, the room, is gone once the seat is bought.
        Assert.False(panel.gamemodChoose.menuItems[1].transform.GetChild(0).gameObject.activeSelf);

        Run("left", "enter");
        Assert.Equal(0, LevelLoader.usingCannonSeatIndex);
        Assert.True(LevelLoader.IsCannonSeatUnlock(2));
        // Back to the mode screen, left to the room item, and enter plays room 1001 through
        // Loading.
        Run("back", "left", "enter");
        Assert.Equal(1001, LevelLoader.choosedLevel);
        Assert.Equal(1, LoadingHandler.flagToTarget);
    }

    [Fact]
    public void CoinMallTradesDiamondsForCoins()
    {
        ControlPanelScript panel = Menu(("Diamond", 30));
        // Twenty of the 30 diamonds buy 20000 coins on top of the 10000 a fresh start has, and the
        // mall closes after the trade.
        Assert.Contains("Rmb: 20000", Run("enter", "up", "right", "enter", "enter"));
        Assert.Equal(10, LevelLoader.diamond);
        Assert.Equal(10000 + 20000, LevelLoader.money);
        Assert.False(panel.mallMoneyScript.gameObject.activeSelf);
    }

    [Fact]
    public void CoinMallShortOfDiamondsLeadsToTheDiamondMall()
    {
        ControlPanelScript panel = Menu();
        // A fresh start has no diamonds, so the same purchase asks to go to the diamond mall, and
        // enter goes there.
        Assert.Contains("钻石不足，是否前往商城？", Run("enter", "up", "right", "enter", "enter"));
        Assert.Equal(10000, LevelLoader.money);
        Run("enter");
        Assert.True(panel.mallGoldScript.gameObject.activeSelf);
    }

    [Fact]
    public void DiamondMallCreditsOnlyAPaidAnswer()
    {
        Menu();
        string shown = Run("enter", "up", "enter");
        Assert.Contains("Value: 6元", shown);
        // The Android pay answer code is 1, as Play set it, so the first buy credits nothing. With
        // code 0 the next buy credits itemConfigs[0][1] diamonds.
        Run("enter");
        Assert.Equal(0, LevelLoader.diamond);
        AndroidJavaClass.payAnswerCode = 0;
        Run("enter");
        Assert.Equal(MallGoldScript.itemConfigs[0][1], LevelLoader.diamond);
    }

    [Fact]
    public void TicketMallTradesTwentyTicketsForCoins()
    {
        ControlPanelScript panel = Menu(("Jiangquan", 25));
        // This opens the ticket mall. Its item 1 trades 20 of the 25 tickets for 200000 coins,
        // leaving 5 tickets, and the mall closes.
        Assert.Contains("MallJiangquanCount: 25", Run("enter", "up", "right", "right", "enter"));
        Run("enter");
        Assert.Equal(5, LevelLoader.jiangquan);
        Assert.Equal(10000 + 200000, LevelLoader.money);
        Assert.False(panel.mallJiangquanScript.gameObject.activeSelf);
    }

    [Fact]
    public void TickerShowsARedemptionMessage()
    {
        ControlPanelScript panel = Menu();
        Assert.Contains("Ticker: 恭喜手机尾号", Run("wait 31"));
        string first = panel.hint.text;
        // After the first message, another comes within the next 51 seconds, and its text differs
        // from the first.
        Assert.Contains("Ticker: 恭喜手机尾号", Run("wait 51"));
        Assert.NotEqual(first, panel.hint.text);
    }

    [Fact]
    public void ProgressSurvivesARestart()
    {
        Menu(("Money", 30000));
        // This makes the same seat purchase as SeatsPickBuyAndEquipAndTheBoughtSeatOpensItsRoom,
        // leaving 10000 coins, 5 tickets and seat index 1 equipped.
        Run("enter", "down", "right", "enter", "right", "enter", "enter");
        // No save step comes between these assignments and the restart, so the values set directly
        // on LevelLoader must reach the prefs file on their own.
        LevelLoader.diamond = 12;
        LevelLoader.skill1Count = 7;
        LevelLoader.level = 3;
        LevelLoader.usedCannonIndex = 4;
        Restart();
        // The mode screen prints the kept coins, diamonds and tickets when it opens.
        string shown = Run("enter");
        Assert.Contains("ModMoney: 10000", shown);
        Assert.Contains("ModDiamond: 12", shown);
        Assert.Contains("ModJiangquan: 5", shown);
        Assert.Equal(7, LevelLoader.skill1Count);
        Assert.Equal(3, LevelLoader.level);
        Assert.Equal(1, LevelLoader.usingCannonSeatIndex);
        Assert.Equal(4, LevelLoader.usedCannonIndex);
        Assert.Equal(8, LevelLoader.unlockedCannonIndex);
        Assert.False(LevelLoader.controlPanel.gamemodChoose.menuItems[1].transform.GetChild(0).gameObject.activeSelf);
    }

    [Fact]
    public void MusicButtonPausesAndResumesTheMenuMusic()
    {
        Menu();
        IntroButtonMusic button = Engine.Find<IntroButtonMusic>()[0];
        AudioSource music = button.camera1.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        // Each click toggles the menu music and swaps the button's override sprite between offSp
        // and onSp.
        Run("click Music");
        Assert.False(music.isPlaying);
        Assert.Equal(button.offSp, button.GetComponent<Image>().overrideSprite);
        Run("click Music");
        Assert.True(music.isPlaying);
        Assert.Equal(button.onSp, button.GetComponent<Image>().overrideSprite);
    }
}
