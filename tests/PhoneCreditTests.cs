// Phone credit: the ticket mall asks the game server (its stand-in, on a port of the
// test's own) for a card through LevelLoader.POST.
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class PhoneCreditTests : Play
{
    readonly int port;

    public PhoneCreditTests()
    {
        var free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        LevelLoader.serverUrl = "http://127.0.0.1:" + port + "/";
        PlayerPrefs.SetInt("first_game", 0);
        PlayerPrefs.SetInt("first_gamemod", 1);
        PlayerPrefs.SetInt("Jiangquan", 900);
        host.Start();
        // The mode screen, then the ticket mall's item 2 and its phone number input.
        Run("enter", "up", "right", "right", "enter", "right", "enter");
    }

    [Fact]
    public void AnElevenDigitNumberGetsTheServersCardOnceForItsTickets()
    {
        var server = new Server(port);
        string shown = Run("type 13800138000", "enter");
        Assert.Contains("RequestHint: 正在请求数据，请稍后...", shown);
        // The answer comes over the network, in real time.
        for (int i = 0; i < 100 && !shown.Contains("CardKey"); i++)
        {
            Thread.Sleep(50);
            shown += Run("wait 0.1");
        }
        server.Stop();
        MallJiangquanScript mall = LevelLoader.controlPanel.mallJiangquanScript;
        Assert.Contains("CardId: " + mall.showId.text, shown);
        Assert.Matches("^[0-9]+$", mall.showKey.text);
        Assert.Equal(100, LevelLoader.jiangquan);
        Assert.Equal("13800138000", server.users[LevelLoader.user_id]["phone"]);

        // Later, item 2 shows the same card again and spends nothing.
        string id = mall.showId.text;
        Run("back", "back", "enter", "right", "enter");
        Assert.True(mall.showIdKey.activeSelf);
        Assert.Equal(id, mall.showId.text);
        Assert.Equal(100, LevelLoader.jiangquan);
    }

    [Fact]
    public void ANumberOfAnotherLengthIsRefused()
    {
        string shown = Run("type 1380013800", "enter");
        Assert.Contains("RequestHint: 请输入11位正确手机号码", shown);
        Assert.True(LevelLoader.controlPanel.mallJiangquanScript.input.activeSelf);
        Assert.False(LevelLoader.controlPanel.mallJiangquanScript.waitingForResp);
        Assert.Equal(900, LevelLoader.jiangquan);

        // Back drops the number: the mall opened again buys item 1.
        Run("back", "enter", "enter");
        Assert.False(LevelLoader.controlPanel.mallJiangquanScript.input.activeSelf);
        Assert.Equal(880, LevelLoader.jiangquan);
    }
}
