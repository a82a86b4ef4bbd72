// The Intro scene, the main menu: ControlPanelScript (intro mode) with its menu buttons, ticker and
// key label; the mode screen, level select, lottery, cannon seats, the three malls, the dialog and
// the help panel (all hidden until opened); the menu's fish, the music button and the FPS label.
using UnityEngine;
using UnityEngine.UI;
using B = global::Build;

static class IntroScene
{
    public static void Build()
    {
        // The camera carries the background music, started at once with clip bgm; the same camera
        // is later handed to the music button.
        GameObject camera = B.Obj("Main Camera");
        camera.AddComponent<Camera>();
        AudioSource music = camera.AddComponent<AudioSource>();
        music.clip = new AudioClip { name = "bgm" };
        music.Play();

        Transform canvas = B.Obj("Canvas", null, true, true).transform;
        var panel = canvas.gameObject.AddComponent<ControlPanelScript>();
        panel.uiMode = ControlPanelScript.UI_MODE_INTRO;
        // buttons[0] is StartGame, [1] MoreGames and [2] About; each gets a child label named
        // after it.
        panel.buttons = new[] { MenuButton("StartGame", canvas, "开始游戏"), MenuButton("MoreGames", canvas, "更多游戏"), MenuButton("About", canvas, "关于") };
        panel.hint = B.Text("Ticker", canvas);
        B.Anim(panel.hint.gameObject, B.Clip("TickerScroll", 15f));
        panel.text = B.Text("KeyLabel", canvas);

        var fps = B.Text("Fps", canvas);
        fps.gameObject.AddComponent<ShowFps>();
        // The music button is an Image given both the on and off sprites and the camera whose
        // AudioSource plays the music.
        var musicButton = B.Add<Image>("Music", canvas).gameObject.AddComponent<IntroButtonMusic>();
        musicButton.onSp = Resources.Load<Sprite>("ui/music_on");
        musicButton.offSp = Resources.Load<Sprite>("ui/music_off");
        musicButton.camera1 = camera.GetComponent<Camera>();

        // The help panel starts hidden and holds a single fixed help text.
        GameObject help = B.Obj("PanelHelp", canvas, false, true);
        B.Text("HelpText", help.transform, "帮助：方向键选择，确认键进入，返回键关闭");
        panel.panelHelp = help;

        // The level select is built first because the mode screen keeps a reference to it.
        panel.scriptLevels = LevelSelect(canvas);
        panel.gamemodChoose = ModeScreen(canvas, panel.scriptLevels);
        panel.scriptChoujiang = Lottery(canvas);
        // The seat screen builds its own buy hint, and the panel is given that same object.
        panel.paotai = Seats(canvas);
        panel.paotaiBuyHint = panel.paotai.paotaiSeatBuyHint;
        panel.mallGoldScript = B.Mall<MallGoldScript>("MallGold", canvas);
        panel.mallMoneyScript = B.Mall<MallMoneyScript>("MallMoney", canvas);
        panel.mallJiangquanScript = TicketMall(canvas);
        panel.hintDialog = B.Dialog(canvas);

        // IntroController gets the Bg object and the fish made below as its children.
        var intro = B.Obj("IntroController").AddComponent<IntroController>();
        intro.bg = B.Obj("Bg", intro.transform);
        intro.fishs = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            intro.fishs[i] = B.Obj("IntroFish" + (i + 1), intro.transform);
            intro.fishs[i].AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("fish/a" + (i + 1));
            // Four fish at x = -6 + 4i, with y alternating 2 and -2: i=0 gives (-6,2), i=1
            // (-2,-2), i=2 (2,2), i=3 (6,-2); each shows the sprite fish/a<i+1>.
            intro.fishs[i].transform.position = new Vector3(-6 + 4 * i, i % 2 == 0 ? 2 : -2, 0);
        }
    }

    static Button MenuButton(string name, Transform parent, string label)
    {
        // Returns the button with a child label named after it plus Label, e.g. StartGameLabel.
        Button b = B.Button(name, parent);
        B.Text(name + "Label", b.transform, label);
        return b;
    }

    static GameModChoose ModeScreen(Transform canvas, Levels levels)
    {
        var mod = B.Obj("GameModChoose", canvas, false, true).AddComponent<GameModChoose>();
        // names and labels are matched by index, so both arrays need the same length and order;
        // menuItems keeps that order too.
        string[] names = { "Levels", "Room20", "Room60", "Room100", "Choujiang", "Paotai", "Help", "MallGold", "MallMoney", "MallJiangquan" };
        string[] labels = { "闯关模式", "20倍场", "60倍场", "100倍场", "抽奖", "炮台", "帮助", "钻石商城", "金币商城", "奖券商城" };
        mod.menuItems = new GameObject[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            Button item = B.Button("Mod" + names[i], mod.transform);
            // Items 1 to 3, the three Room entries, get a visible Lock child.
            if (i >= 1 && i <= 3)
                B.Obj("Lock", item.transform, true, true);
            B.Text("Mod" + names[i] + "Label", item.transform, labels[i]);
            mod.menuItems[i] = item.gameObject;
        }
        mod.scriptLevels = levels;
        mod.zuanshi = B.Text("ModDiamond", mod.transform);
        mod.money = B.Text("ModMoney", mod.transform);
        mod.jiangquan = B.Text("ModJiangquan", mod.transform);
        // The intro panel starts hidden and holds its fixed text and the IntroLeftText label.
        mod.intro = B.Obj("ModIntro", mod.transform, false, true);
        B.Text("ModIntroText", mod.intro.transform, "玩法介绍：闯关解锁新关卡，解锁炮台开启倍场，奖券可抽奖和兑换");
        mod.introLeftText = B.Text("IntroLeftText", mod.intro.transform);
        return mod;
    }

    static Levels LevelSelect(Transform canvas)
    {
        // The level select starts hidden with a LevelsShow clip and three cards named 1, 2 and 3;
        // each card has a LevelChoosed clip and a Level child holding Name, FishIcon and a Lock.
        GameObject go = B.Obj("Levels", canvas, false, true);
        B.Anim(go, B.Clip("LevelsShow", 0.5f));
        for (int i = 1; i <= 3; i++)
        {
            GameObject card = B.Obj("" + i, go.transform, true, true);
            B.Anim(card, B.Clip("LevelChoosed", 0.5f));
            Transform level = B.Obj("Level", card.transform, true, true).transform;
            B.Text("Name", level);
            B.Add<Image>("FishIcon", level);
            B.Obj("Lock", level, true, true);
        }
        return go.AddComponent<Levels>();
    }

    static Choujiang Lottery(Transform canvas)
    {
        // Ten prize slots, Slot1 to Slot10, each with numbered Icon and Prize children; items[i]
        // is Slot(i+1). The Wheel is the part given as rotatedOne.
        var lottery = B.Obj("Choujiang", canvas, false, true).AddComponent<Choujiang>();
        lottery.items = new GameObject[10];
        for (int i = 0; i < 10; i++)
        {
            lottery.items[i] = B.Obj("Slot" + (i + 1), lottery.transform, true, true);
            B.Add<Image>("Icon" + (i + 1), lottery.items[i].transform);
            B.Text("Prize" + (i + 1), lottery.items[i].transform);
        }
        lottery.rotatedOne = B.Obj("Wheel", lottery.transform, true, true);
        lottery.jiangquan = B.Text("ChoujiangJiangquan", lottery.transform);
        return lottery;
    }

    static PaotaiSeatBuy Seats(Transform canvas)
    {
        // Four seats, Seat1 to Seat4; items[i-1] is seat i and paotaiSeatNameIcons[i-1] is its
        // name sprite from paotai/name<i>.
        var seats = B.Obj("PaotaiSeatBuy", canvas, false, true).AddComponent<PaotaiSeatBuy>();
        seats.items = new PaotaiSeat[4];
        seats.paotaiSeatNameIcons = new Sprite[4];
        for (int i = 1; i <= 4; i++)
        {
            var seat = B.Obj("Seat" + i, seats.transform, true, true).AddComponent<PaotaiSeat>();
            B.Anim(seat.gameObject, B.Clip("SeatChoosed", 0.5f));
            seat.icon = B.Add<Image>("SeatIcon" + i, seat.transform);
            seat.nameIcon = B.Add<Image>("SeatName" + i, seat.transform);
            seat.desc = B.Text("SeatDesc" + i, seat.transform);
            seats.items[i - 1] = seat;
            seats.paotaiSeatNameIcons[i - 1] = Resources.Load<Sprite>("paotai/name" + i);
        }
        // One shared SeatState image and the three state sprites serve all four seats.
        seats.state = B.Add<Image>("SeatState", seats.transform);
        seats.equipped = Resources.Load<Sprite>("paotai/equipped");
        seats.equip = Resources.Load<Sprite>("paotai/equip");
        seats.needUnlock = Resources.Load<Sprite>("paotai/needUnlock");

        seats.paotaiSeatBuyHint = B.BuyHint<PaotaiSeatBuyHint>("Seat", seats.transform);
        return seats;
    }

    static MallJiangquanScript TicketMall(Transform canvas)
    {
        // The ticket mall's phone entry and card display both start hidden under the mall.
        var mall = B.Mall<MallJiangquanScript>("MallJiangquan", canvas);
        mall.jiangquan = B.Text("MallJiangquanCount", mall.transform);
        mall.buttonCanOrCant = B.Add<Image>("ExchangeButton", mall.transform);
        mall.canSp = Resources.Load<Sprite>("mall/can");
        mall.cantSp = Resources.Load<Sprite>("mall/cant");
        mall.input = B.Obj("PhoneInput", mall.transform, false, true);
        B.Text("PhoneInputTitle", mall.input.transform, "请输入11位手机号码");
        mall.inputField = B.Add<InputField>("PhoneField", mall.input.transform);
        // The same Text is both the field's textComponent and the mall's inputText, so both refer
        // to what the field shows.
        mall.inputField.textComponent = mall.inputText = B.Text("PhoneNumber", mall.inputField.transform);
        mall.requestHint = B.Text("RequestHint", mall.input.transform);
        mall.showIdKey = B.Obj("ShowIdKey", mall.transform, false, true);
        // CardId and CardKey are the labels for the card's id and key, under this title.
        mall.showContent = B.Text("ShowIdKeyTitle", mall.showIdKey.transform, "话费卡");
        mall.showId = B.Text("CardId", mall.showIdKey.transform);
        mall.showKey = B.Text("CardKey", mall.showIdKey.transform);
        return mall;
    }
}
