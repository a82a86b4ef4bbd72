// The Game scene, a level: ControlPanelScript (game mode) with the cannons Cannon1..Cannon8 on their
// seat, the fish pool (FishGenerator) with its labels, bars, goal panel and ticket drop, the skill
// effect, the dialogs (leave, skill, cannon slot unlock), the coin and diamond malls, the coin labels
// and the popups (shot cost, coin drop, money added).
using UnityEngine;
using UnityEngine.UI;
using B = global::Build;

static class GameScene
{
    /// <summary>
    /// Creates every object of the level and hands each to the one ControlPanelScript on the
    /// canvas. The fish pool is built before the cannons and the skill effect, since both are given
    /// the pool and its score label.
    /// </summary>
    public static void Build()
    {
        Transform canvas = B.Obj("Canvas", null, true, true).transform;
        var panel = canvas.gameObject.AddComponent<ControlPanelScript>();
        panel.uiMode = ControlPanelScript.UI_MODE_GAME;
        panel.hint = B.Text("Ticker", canvas);
        B.Anim(panel.hint.gameObject, B.Clip("TickerScroll", 15f));
        panel.text = B.Text("KeyLabel", canvas);
        panel.inGameMoney = B.Text("Money", canvas);
        panel.inGameDiamond = B.Text("Diamond", canvas);
        panel.inGameSkill1 = B.Text("SkillCount", canvas);
        panel.inGameJiangquan = B.Text("Jiangquan", canvas);
        // The shot cost and coin drop popups are created hidden.
        panel.coinUse = B.Add<Text>("CoinUse", canvas, false);
        panel.coinDrop = B.Add<Text>("CoinDrop", canvas, false);
        // MoneyAddShow holds the money-added popup; the label inside carries GoldAddEvent and a
        // one-second clip whose only event, at its end, calls DestoryMe.
        panel.moneyAddShow = B.Obj("MoneyAddShow", canvas, false, true);
        Text moneyAdd = B.Text("MoneyAdd", panel.moneyAddShow.transform);
        moneyAdd.gameObject.AddComponent<GoldAddEvent>();
        B.Anim(moneyAdd.gameObject, B.Clip("MoneyAdd", 1f, (1f, "DestoryMe", null)));

        panel.fishPool = FishPool(canvas);
        // The seat sits 3.2 units below the origin; the cannons are its children, so moving the
        // seat moves all eight.
        panel.cannonSeat = B.Obj("CannonSeat");
        panel.cannonSeat.transform.position = new Vector3(0, -3.2f);
        panel.cannons = new GameObject[8];
        // Slot i goes to index i-1, so cannons[0] is Cannon1; the slot number also picks the
        // bullet sprite and is the argument of the Fire event.
        for (int i = 1; i <= 8; i++)
            panel.cannons[i - 1] = Cannon(i, panel.cannonSeat.transform, panel.fishPool);

        // The skill effect starts inactive. Its 1.2-second clip calls DragAllFish with 0.5 at the
        // start, KillAllFish at 0.7 and EffectEnd at the end; each tuple gives an event's time,
        // method name and argument.
        var skill = B.Obj("SkillEffect1", null, false).AddComponent<SkillEffect1>();
        skill.gameObject.AddComponent<Animator>().BindClip("canEffect",
            B.Clip("SkillEffect", 1.2f, (0f, "DragAllFish", 0.5f), (0.7f, "KillAllFish", null), (1.2f, "EffectEnd", null)));
        skill.fishPool = panel.fishPool.gameObject;
        skill.score = panel.fishPool.score;
        skill.skill1Count = panel.inGameSkill1;
        panel.scriptEffect1 = skill;

        panel.paotaiItemBuyHint = B.BuyHint<PaotaiItemBuyHint>("Item", canvas);
        panel.mallGoldScript = B.Mall<MallGoldScript>("MallGold", canvas);
        panel.mallMoneyScript = B.Mall<MallMoneyScript>("MallMoney", canvas);
        panel.hintDialog = B.Dialog(canvas);
    }

    /// <summary>The fish pool, inactive until ControlPanelScript starts it.</summary>
    static FishGenerator FishPool(Transform canvas)
    {
        // The pool object is inactive and unparented, while the score, time and energy widgets
        // below go on the canvas, so their visibility does not follow the pool's.
        var pool = B.Obj("FishPool", null, false).AddComponent<FishGenerator>();
        pool.gameObject.AddComponent<AudioSource>().clip = new AudioClip { name = "coin" };
        pool.fishDieSounds = new[] { new AudioClip { name = "fishDie1" }, new AudioClip { name = "fishDie2" } };
        pool.soundWin = new AudioClip { name = "win" };
        pool.soundLose = new AudioClip { name = "lose" };
        pool.background = B.Obj("Background").AddComponent<SpriteRenderer>();
        pool.circleMoney = Resources.Load<GameObject>("effect/circleMoney");
        pool.score = B.Text("Score", canvas);
        pool.leftTimeText = B.Text("LeftTime", canvas);
        pool.hpBar = B.Add<Image>("TimeBar", canvas);
        pool.spBar = B.Add<Image>("EnergyBar", canvas);

        // The goal panel starts hidden; its QuestFishs list holds one template row named 1 with an
        // Image and a Count label.
        var quests = B.Obj("Quests", canvas, false, true).AddComponent<QuestsScript>();
        quests.bg = B.Add<Image>("QuestBg", quests.transform);
        quests.targetValue = B.Text("QuestTarget", quests.transform);
        quests.nowValue = B.Text("QuestNow", quests.transform);
        quests.progressBg = B.Obj("QuestProgressBg", quests.transform, true, true);
        quests.progress = B.Obj("QuestProgress", quests.transform, true, true);
        quests.fishs = B.Obj("QuestFishs", quests.transform, true, true);
        Transform row = B.Obj("1", quests.fishs.transform, true, true).transform;
        B.Add<Image>("Image", row);
        B.Text("Count", row);
        pool.quests = quests;

        // The ticket drop popup starts hidden; its 1.5-second clip calls SetDisable at its end.
        GameObject drop = B.Obj("JiangquanDrop", canvas, false, true);
        B.Add<Image>("JiangquanDropIcon", drop.transform);
        B.Anim(drop, B.Clip("JiangquanDrop", 1.5f, (1.5f, "SetDisable", null)));
        pool.dropJiangquan = drop.AddComponent<ScriptJiangquanDrop>();
        return pool;
    }

    /// <summary>
    /// Cannon slot n (inactive until chosen): its fire clip, the muzzle, the aim pivot with the
    /// bullet's target far along it, the bullet template and the lock mark.
    /// </summary>
    static GameObject Cannon(int slot, Transform seat, FishGenerator pool)
    {
        GameObject go = B.Obj("Cannon" + slot, seat, false);
        go.AddComponent<SpriteRenderer>();
        go.AddComponent<AudioSource>().clip = new AudioClip { name = "fire" };
        // The 0.4-second fire clip calls StartFire at 0, Fire with the slot number at 0.1 and
        // FireEnd at 0.4.
        B.Anim(go, B.Clip("CannonFire", 0.4f, (0f, "StartFire", null), (0.1f, "Fire", slot), (0.4f, "FireEnd", null)));
        B.Obj("Muzzle", go.transform).tag = "BulletOutter";
        var fire = go.AddComponent<CannonFire>();
        fire.rotatedOne = B.Obj("Barrel", go.transform);
        // BulletTarget is a child of the barrel, 20 units along its local y axis, so it turns with
        // the barrel and marks a point far ahead of it.
        fire.bulletTarget = B.Obj("BulletTarget", fire.rotatedOne.transform);
        fire.bulletTarget.transform.localPosition = new Vector3(0, 20);

        // The bullet template is inactive; its child Bullet2 shows the sprite bullet/<slot>, so
        // slot 3 loads bullet/3, and a trigger circle of radius 0.2 is its hit area.
        GameObject bullet = B.Obj("Bullet", go.transform, false);
        bullet.tag = "Bullet";
        B.Obj("Bullet2", bullet.transform).AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("bullet/" + slot);
        var colli = bullet.AddComponent<CircleCollider2D>();
        colli.isTrigger = true;
        colli.radius = 0.2f;
        // The 0.3-second hit clip calls HandleCatchedFishs at its end.
        B.Anim(bullet, B.Clip("BulletHit", 0.3f, (0.3f, "HandleCatchedFishs", null)));
        bullet.AddComponent<Bullet>().colli = colli;
        fire.bulletPositionObj = bullet;

        fire.energe = Resources.Load<GameObject>("effect/energe");
        B.Obj("Lock", go.transform, false);
        fire.pool = pool.gameObject;
        fire.generator = pool;
        fire.textScore = pool.score;
        return go;
    }
}
