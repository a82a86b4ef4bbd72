// Playing a level, through the Game scene as the host builds
// it: keys in, state and printed texts out. Levels are entered as Levels.Operate does (choosedLevel
// and flagToTarget 1, then the Loading scene).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : Play
{
    /// <summary>
    /// These properties read LevelLoader.controlPanel on each use, so they follow the panel that
    /// exists after a restart or a scene change.
    /// </summary>
    ControlPanelScript panel => LevelLoader.controlPanel;
    FishGenerator pool => panel.fishPool;
    CannonFire cannon => panel.cannon.GetComponent<CannonFire>();

    /// <summary>Starts the program into the level, past its first frames.</summary>
    void Enter(int level)
    {
        // Without this flag the first-start help would open over the game.
        PlayerPrefs.SetInt("first_game", 0);
        LevelLoader.choosedLevel = level;
        LoadingHandler.flagToTarget = 1;
        host.Start();
        Run("wait 0.1");
    }

    List<Fish> LiveFish()
    {
        // Fish already caught are left out, because they can still sit under the pool while they
        // play out.
        return pool.GetComponentsInChildren<Fish>().Where(f => !f.catched).ToList();
    }

    [Fact]
    public void LoadingWaitsForTheFishPrefabsThenOpensGame()
    {
        // Clearing the levels and the fish-loading state makes Loading read the data and load the
        // fish prefabs again. flagToTarget 1 makes it open Game afterwards.
        LevelLoader.levels = null;
        LevelLoader.isFishLoadingSucc = 0;
        LoadingHandler.flagToTarget = 1;
        Engine.Start("Loading");
        var tips = new List<string>();
        for (int i = 0; i < 300 && Engine.sceneName == "Loading"; i++)
        {
            Engine.Frame();
            // The tips are collected on every frame, so the first tip, with 0 fish gathered, is
            // caught before it changes.
            tips.AddRange(Engine.Find<LoadingHandler>().Select(h => h.loadingTips.text));
        }
        Assert.Equal("Game", Engine.sceneName);
        Assert.Contains("正在聚拢鱼群 0/75", tips);
        // 3 is the value LevelLoaderTests also expects once CheckFishLoading has run.
        Assert.Equal(3, LevelLoader.isFishLoadingSucc);
        Assert.Equal("a1", LevelLoader.GetFishObj("a1").GetComponent<Fish>().datum.fishId);
        Assert.Equal(5, LevelLoader.GetYuzhen("z1").transform.childCount);
    }

    [Fact]
    public void WavesSwimTheCannonAimsFiresAndKilledFishPay()
    {
        Enter(1);
        string shown = Run("wait 3");
        // Enter has already waited 0.1 seconds, so 3.1 seconds have passed. Level 1 has 90
        // seconds, and 90 - 3.1 = 86.9 is shown as 01:26.
        Assert.Contains("LeftTime: 01:26", shown);
        Fish fish = LiveFish()[0];
        Vector3 at = fish.transform.position;
        Run("wait 1");
        Assert.NotEqual(at, fish.transform.position);
        float full = pool.hpBar.transform.localScale.x;
        Assert.True(full < 1 && full > 0.9f);

        // Half a second of left turns the barrel to between 10 and 90 degrees. A second of right
        // goes past 0 and reads above 270.
        Run("hold left 0.5");
        float aim = cannon.rotatedOne.transform.eulerAngles.z;
        Assert.True(aim > 10 && aim < 90);
        Run("hold right 1");
        Assert.True(cannon.rotatedOne.transform.eulerAngles.z > 270);

        // Enter turns auto fire on. Each shot from cannon 1 costs one coin, so 10000 drops to
        // 9999.
        shown = Run("enter", "wait 0.2");
        Assert.True(cannon.autoFire);
        Assert.Equal(9999, LevelLoader.money);
        Assert.Contains("CoinUse(Clone): -1", shown);
        Assert.Contains("Money: 9999", shown);

        // Six seconds of firing at the held angle catch some of the 5 fish the goal counts and pay
        // coins. The money text follows the coins.
        shown = Run(Enumerable.Repeat("wait 0.5", 12).ToArray());
        Assert.Matches("Count: [1-9]/5", shown);
        Assert.Matches(@"MoneyAdd: \+[1-9]", shown);
        Assert.Equal(LevelLoader.money + "", panel.inGameMoney.text);
        // A second enter turns auto fire off again.
        Run("enter", "wait 1");
        Assert.False(cannon.autoFire);
        Assert.True(pool.hpBar.transform.localScale.x < full);
    }

    [Fact]
    public void BulletsBounceBackOffTheRightEdgeAndComeBackFromThePool()
    {
        Enter(1);
        Run("enter", "wait 0.2");
        Bullet bullet = Engine.Find<Bullet>().First(b => b.gameObject.activeInHierarchy);
        // Heading down-right (300 degrees) past the right edge, it turns down-left (240).
        bullet.transform.position = new Vector3(6.5f, 0, 0);
        // The local z angle is the heading less 90, so a heading of 300 is set as 210. Bouncing
        // off the vertical edge mirrors it to 180 - 300 = -120, that is 240, which is read back as
        // 150.
        bullet.transform.localEulerAngles = new Vector3(0, 0, 300 - 90);
        Engine.Frame();
        Assert.Equal(240 - 90, bullet.transform.localEulerAngles.z, 2);
        // A shot takes a bullet back from the pool, so few lie idle there.
        Run("wait 30");
        // After 30 seconds of firing, at most 2 idle bullets lie in the pool, since each shot
        // reuses one.
        Assert.InRange(Engine.Find<Bullet>().Count(b => !b.gameObject.activeSelf && b.transform.parent == pool.transform), 0, 2);
    }

    [Fact]
    public void TooFewCoinsStopsFiringAndOpensTheCoinMall()
    {
        LevelLoader.money = 2;
        Enter(1);
        // The coins run out after the first shots. Firing stops, the coin mall opens and the level
        // pauses.
        string shown = Run("enter", "wait 2");
        Assert.Contains("Value: x20", shown);
        Assert.False(cannon.autoFire);
        Assert.True(panel.mallMoneyScript.gameObject.activeSelf);
        Assert.True(panel.isGamePause);
        Assert.Equal(0, LevelLoader.money);

        // Too few diamonds to buy: cancelling that dialog leaves the level paused under the mall.
        shown = Run("enter");
        Assert.Contains("钻石不足，是否前往商城？", shown);
        Run("back");
        // The time text is unchanged after two seconds, which shows that the level stays paused.
        string time = panel.fishPool.leftTimeText.text;
        Run("wait 2");
        Assert.True(panel.mallMoneyScript.gameObject.activeSelf);
        Assert.True(panel.isGamePause);
        Assert.Equal(time, panel.fishPool.leftTimeText.text);

        // The diamond mall opened from it, and closed, leaves it paused too.
        Run("enter", "enter", "back", "wait 2");
        Assert.False(panel.mallGoldScript.gameObject.activeSelf);
        Assert.True(panel.isGamePause);
        Assert.Equal(time, panel.fishPool.leftTimeText.text);
    }

    [Fact]
    public void ReachingTheGoalUnlocksTheNextLevel()
    {
        Enter(1);
        // Level 1's goal is a count of fish, so the fish panel shows and the single target value
        // is hidden.
        Assert.True(pool.quests.fishs.activeSelf);
        Assert.False(pool.quests.targetValue.gameObject.activeSelf);
        // The two matches are the goal's two fish kinds, one needing 5 catches and one 3. Reaching
        // both raises the level to 2 and pauses the game on the dialog.
        string shown = Run("enter", "hold left 0.5", "wait 20");
        Assert.Matches("Count: [5-9]/5", shown);
        Assert.Matches("Count: [3-9]/3", shown);
        Assert.Contains("DialogHint: 任务完成，已解锁<color=#0017FF>第 2 关</color>\\n是否立即前往？", shown);
        Assert.Equal(2, LevelLoader.level);
        Assert.True(panel.isGamePause);

        // Confirming enters level 2 through Loading. Its goal is 60 coins, and the count starts at
        // 0.
        shown = Run("enter", "wait 3");
        Assert.Equal("Game", Engine.sceneName);
        Assert.Equal(2, LevelLoader.choosedLevel);
        Assert.Contains("QuestTarget: 目标：达到60金钱", shown);
        Assert.Contains("QuestNow: 0/60", shown);
    }

    [Fact]
    public void MoneyAndScoreGoalsCountApart()
    {
        Enter(2);
        // The score goal is raised to 100, so the kill's 30 points stay short of it. The 50 coins
        // stay short of 60, and the shown value counts only the coins.
        pool.quests.quest.score = 100;
        pool.quests.KillFish(LevelLoader.allFishsDatumById["a8"]);   // 50 coins, 30 points
        Assert.False(pool.quests.passLevel);
        Assert.Equal("50/60", pool.quests.nowValue.text);
    }

    [Fact]
    public void TimeUpWithoutTheGoalFailsAndRetries()
    {
        Enter(1);
        // After 90 seconds the time is out and the goal is not reached, so the failure dialog
        // shows. Retrying enters level 1 again without raising the level.
        string shown = Run("wait 90");
        Assert.Contains("LeftTime: 00:00", shown);
        Assert.Contains("DialogTitle: 失败", shown);
        Assert.Contains("DialogHint: 是否重新开始游戏？", shown);
        Run("enter", "wait 3");
        Assert.Equal("Game", Engine.sceneName);
        Assert.Equal(1, LevelLoader.choosedLevel);
        Assert.Equal(1, LevelLoader.level);
    }

    [Fact]
    public void TimeUpOnAPassedLevelSucceedsAndGoesOn()
    {
        // Level 2 means level 1 was passed before, so the time-out counts as a success and
        // continue enters level 2.
        LevelLoader.level = 2;
        Enter(1);
        string shown = Run("wait 90");
        Assert.Contains("DialogTitle: 成功", shown);
        Assert.Contains("DialogHint: 是否进入下一关？", shown);
        Run("enter", "wait 3");
        Assert.Equal("Game", Engine.sceneName);
        Assert.Equal(2, LevelLoader.choosedLevel);
    }

    [Fact]
    public void TimeUpOnTheLastLevelPassedCongratulatesAndReturnsToTheLevels()
    {
        Enter(12);
        // Level 12 runs for up to 240 seconds. Ending it as passed returns to the Intro level
        // screen and keeps choosedLevel at 12.
        pool.quests.passLevel = true; // the goal reached earlier in the play
        string shown = Run("wait 240");
        Assert.Contains("DialogTitle: 恭喜您", shown);
        Run("enter", "wait 3");
        Assert.Equal("Intro", Engine.sceneName);
        Assert.True(panel.scriptLevels.gameObject.activeSelf);
        Assert.Equal(12, LevelLoader.choosedLevel);
    }

    [Fact]
    public void FishKeepComingUntilTheTimeIsUpOnTheBestSeat()
    {
        LevelLoader.usingCannonSeatIndex = 3;
        Enter(1);
        // After 170.1 seconds, 9 are left, well past the 90 seconds that level 1 runs in the other
        // tests, and fish still come. Substring keeps the mm:ss part of the text.
        Run("wait 170");
        Assert.NotEmpty(LiveFish());
        Assert.Equal("00:09", panel.fishPool.leftTimeText.text.Substring(0, 5));
    }

    [Fact]
    public void FullEnergyFiresEnergyBulletsThatDrainIt()
    {
        LevelLoader.usingCannonSeatIndex = 3;
        Enter(3);
        Run("wait 30");
        // The energy bar fills by about 0.6 in 30 seconds, about 0.02 a second, so it is full and
        // the energy attack is on about 21 seconds later.
        Assert.InRange(pool.spBar.transform.localScale.x, 0.55f, 0.65f);
        Assert.False(pool.isEnergeAttack);
        Run("wait 21");
        Assert.True(pool.isEnergeAttack);
        Assert.Equal(1f, pool.spBar.transform.localScale.x);

        Run("enter", "wait 0.3");
        // During the attack a single energy bullet flies, with the extr child shown and Bullet2
        // hidden. The money text still follows the coins.
        Bullet bullet = Engine.Find<Bullet>().Single(b => b.gameObject.activeInHierarchy);
        Assert.True(bullet.isEnerge);
        Assert.NotNull(bullet.transform.FindChild("extr"));
        Assert.False(bullet.transform.FindChild("Bullet2").gameObject.activeSelf);
        Assert.Equal(LevelLoader.money + "", panel.inGameMoney.text);
        // Twelve seconds later the attack is over and the bar is nearly empty.
        Run("wait 12");
        Assert.False(pool.isEnergeAttack);
        Assert.True(pool.spBar.transform.localScale.x < 0.2f);
    }

    [Fact]
    public void KillsInTheWindowDropTicketsUpToTheLevelsCount()
    {
        // Level 2 marks level 1 as passed, and in 60 seconds of firing two tickets drop. The drop
        // object is hidden afterwards, and play is not paused.
        LevelLoader.level = 2;
        Enter(1);
        string shown = Run("enter", "hold left 0.5", "wait 60");
        Assert.Equal(2, LevelLoader.jiangquan);
        Assert.Contains("Jiangquan: 2", shown);
        Assert.False(pool.dropJiangquan.gameObject.activeSelf);
        Assert.False(panel.isGamePause);
        // After those drops this call returns false. NoTicketDropsPastTheLevelsLimit makes a call
        // with 5 before entering, and then no ticket drops.
        Assert.False(LevelLoader.CheckAndSetJiangquanDrop(LevelLoader.GetLevel(1), 4));
    }

    [Fact]
    public void NoTicketDropsPastTheLevelsLimit()
    {
        LevelLoader.level = 2;
        LevelLoader.CheckAndSetJiangquanDrop(LevelLoader.GetLevel(1), 5);
        Enter(1);
        Run("enter", "hold left 0.5", "wait 60");
        Assert.Equal(0, LevelLoader.jiangquan);
    }

    [Fact]
    public void UpCyclesTheSlotsAndEnterUnlocksALockedOne()
    {
        Enter(1);
        // Up shows the next slot, Cannon2, locked, and hides the first cannon.
        Run("up");
        Assert.Equal("Cannon2", panel.cannon.name);
        GameObject lockMark = panel.cannon.transform.FindChild("Lock").gameObject;
        Assert.True(lockMark.activeSelf);
        Assert.False(panel.cannons[0].activeSelf);

        // Enter on the locked slot pauses the game and asks for 500 coins. Confirming leaves 10000
        // - 500 = 9500, unlocks and uses index 2, hides the lock and resumes play.
        string shown = Run("enter");
        Assert.Contains("ItemHintSpend: 需求：　　　500", shown);
        Assert.Contains("ItemHintSureText: 解锁", shown);
        Assert.True(panel.isGamePause);
        Run("enter");
        Assert.Equal(9500, LevelLoader.money);
        Assert.Equal(2, LevelLoader.unlockedCannonIndex);
        Assert.Equal(2, LevelLoader.usedCannonIndex);
        Assert.False(lockMark.activeSelf);
        Assert.False(panel.isGamePause);

        // A shot from cannon 2 costs 2 coins.
        shown = Run("enter", "wait 0.2");
        Assert.Contains("CoinUse(Clone): -2", shown);
        // Up moves on to Cannon3 and then back round to Cannon1, so the three slots cycle.
        Run("enter", "wait 0.5", "up");
        Assert.Equal("Cannon3", panel.cannon.name);
        Run("up");
        Assert.Equal("Cannon1", panel.cannon.name);

        // A switch made while the cannon fires is kept too.
        Run("enter", "wait 0.5", "up", "wait 0.5");
        Assert.Equal("Cannon2", panel.cannon.name);
        Assert.Equal(2, LevelLoader.usedCannonIndex);
    }

    [Fact]
    public void UnlockingShortOfCoinsOpensTheCoinMall()
    {
        LevelLoader.money = 100;
        Enter(1);
        // With 100 of the 500 coins needed, the dialog offers the coin mall instead. Nothing is
        // unlocked.
        string shown = Run("up", "enter");
        Assert.Contains("ItemHintSureText: 去商城", shown);
        Run("enter");
        Assert.True(panel.mallMoneyScript.gameObject.activeSelf);
        Assert.Equal(1, LevelLoader.unlockedCannonIndex);
    }

    [Fact]
    public void DownPullsInAndKillsTheFishOnScreen()
    {
        Enter(1);
        // Eight seconds bring fish onto the screen. Only those on screen are kept to check.
        Run("wait 8");
        List<Fish> onScreen = LiveFish().Where(f => LevelLoader.InScreen(f.transform.position)).ToList();
        Assert.NotEmpty(onScreen);
        // Down uses a skill charge and shows the pull-in effect, which is gone two seconds later.
        string shown = Run("down");
        Assert.Contains("SkillCount: 2", shown);
        Assert.True(panel.scriptEffect1.gameObject.activeSelf);
        shown = Run("wait 2");
        Assert.False(panel.scriptEffect1.gameObject.activeSelf);
        // The pulled-in fish compare equal to null after the skill, and their pay is added to the
        // coins.
        Assert.All(onScreen, f => Assert.True(f == null));
        Assert.Matches(@"MoneyAdd: \+[1-9]", shown);
        Assert.True(LevelLoader.money > 10000);
        Assert.Equal(LevelLoader.money + "", panel.inGameMoney.text);
    }

    [Fact]
    public void NoChargesOffersThreeForTenDiamonds()
    {
        LevelLoader.skill1Count = 0;
        LevelLoader.diamond = 20;
        Enter(1);
        string shown = Run("down");
        // With no charges, down offers 3 charges for 10 diamonds. Confirming leaves 20 - 10 = 10
        // diamonds, 3 charges, and play running.
        Assert.Contains("DialogHint: 是否花费<color=#FF0000> 10钻石 </color>，\\n购买 <color=#FF0000> 3次 </color>技能？", shown);
        shown = Run("enter");
        Assert.Equal(10, LevelLoader.diamond);
        Assert.Equal(3, LevelLoader.skill1Count);
        Assert.Contains("SkillCount: 3", shown);
        Assert.Contains("Diamond: 10", shown);
        Assert.False(panel.isGamePause);
    }

    [Fact]
    public void NoChargesAndFewDiamondsLeadsToTheDiamondMall()
    {
        LevelLoader.skill1Count = 0;
        Enter(1);
        // A fresh start has no diamonds, so the offer becomes the way to the diamond mall, and no
        // effect plays.
        string shown = Run("down");
        Assert.Contains("钻石不足，是否前往商城？", shown);
        Run("enter");
        Assert.True(panel.mallGoldScript.gameObject.activeSelf);
        Assert.False(panel.scriptEffect1.gameObject.activeSelf);
    }

    [Fact]
    public void BackAndConfirmLeavesForTheModesAndLevels()
    {
        Enter(1);
        // Back pauses the game on the leave dialog. Confirming goes to Intro with the mode screen
        // and level select open, showing level 1's card.
        string shown = Run("back");
        Assert.Contains("DialogHint: 是否离开关卡？", shown);
        Assert.True(panel.isGamePause);
        shown = Run("enter", "wait 2");
        Assert.Equal("Intro", Engine.sceneName);
        Assert.True(panel.gamemodChoose.gameObject.activeSelf);
        Assert.True(panel.scriptLevels.gameObject.activeSelf);
        Assert.Contains("Name: 初入海湾", shown);
    }

    [Fact]
    public void BackAndCancelPlaysOn()
    {
        Enter(1);
        // The second back cancels the dialog and play resumes. Having waited 0.1 + 2 = 2.1
        // seconds, 87.9 are left, shown as 01:27.
        Run("back", "back");
        Assert.False(panel.hintDialog.gameObject.activeSelf);
        Assert.False(panel.isGamePause);
        string shown = Run("wait 2");
        Assert.Equal("Game", Engine.sceneName);
        Assert.Contains("LeftTime: 01:27", shown);
        Assert.Contains("DialogHint: 是否离开关卡？", Run("back"));
    }

    [Fact]
    public void RoomsPayTwentyfoldHaveNoGoalAndEndAtTheMenu()
    {
        LevelLoader.usingCannonSeatIndex = 1;
        Enter(1001);
        Assert.False(pool.quests.gameObject.activeSelf);
        // Room 1001 has no goal panel. The skill's kills are paid at twenty times the fish's
        // coins, so the gain is a positive multiple of 20.
        string shown = Run("wait 10", "down", "wait 2");
        int paid = LevelLoader.money - 10000;
        Assert.True(paid > 0 && paid % 20 == 0);
        Assert.Contains("Money: " + LevelLoader.money, shown);

        // When the room's time runs out, the dialog's enter returns to the mode screen rather than
        // to level select.
        shown = Run("wait 205");
        Assert.Contains("DialogTitle: 时间到了", shown);
        Run("enter", "wait 2");
        Assert.Equal("Intro", Engine.sceneName);
        Assert.True(panel.gamemodChoose.gameObject.activeSelf);
        Assert.False(panel.scriptLevels.gameObject.activeSelf);
    }
}
