// LevelLoader through the real data files: what the data classes read. The rules the game
// rests on (seats, ticket drops, pay results, kept state) are tested through play.
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelLoaderTests : Play
{
    [Fact]
    public void LoadsEveryDataFileIntoTheGamesClasses()
    {
        host.Start();
        Assert.Equal("Intro", Engine.sceneName);
        Assert.True(LevelLoader.levels.Count > 10);
        Assert.Equal(Enumerable.Range(1, LevelLoader.GetLevelLength()), LevelLoader.levels.Select(l => l.level));
        Assert.Null(LevelLoader.GetLevel(0));
        Assert.Null(LevelLoader.GetLevel(LevelLoader.GetLevelLength() + 1));
        Assert.All(new[] { 1001, 1002, 1003 }, id => Assert.NotNull(LevelLoader.GetLevel(id)));
        Assert.All(LevelLoader.levels, l => Assert.NotEmpty(l.timeData));
        // Each kind of goal and each kind of wave is in the data.
        Assert.Contains(LevelLoader.levels, l => l.quest.fishs.Count > 0);
        Assert.Contains(LevelLoader.levels, l => l.quest.money > 0);
        Assert.Contains(LevelLoader.levels, l => l.quest.score > 0);
        var waves = LevelLoader.levels.SelectMany(l => l.timeData).ToList();
        Assert.Contains(waves, w => w.pathId > 0 && LevelLoader.GetPathPoints(w.pathId).Count > 1);
        Assert.Contains(waves, w => w.fishNames.Length > 1);
        Assert.All(waves.SelectMany(w => w.fishNames).Where(n => n[0] == 'z'), n => Assert.NotNull(LevelLoader.GetYuzhen(n)));
        Assert.True(LevelLoader.allFishsDatumById.ContainsKey("a1"));
        Assert.Equal(4, LevelLoader.cannons.Count);
        Assert.All(LevelLoader.cannons, c => Assert.Equal(8, c.cost.Length));
        Assert.Equal(32, LevelLoader.cannonIcons.Count);
        Assert.Equal(10, LevelLoader.choujiangItems.Count);
        Assert.True(LevelLoader.choujiangItems.Sum(i => i.chance) >= 99);
        // The fish prefabs come with their data.
        LevelLoader.CheckFishLoading();
        Assert.Equal(3, LevelLoader.isFishLoadingSucc);
        Assert.Same(LevelLoader.allFishsDatumById["a3"], LevelLoader.GetFishObj("a3").GetComponent<Fish>().datum);
    }
}
