/*
 * Checks the ranking store through the running game. A fresh root gets an encrypted save file
 * holding ten 5940-second placeholder times with "-" dates, and a relaunch in the same root reads
 * back what was set. Two paths keep the ten fastest times: SetTime sorts times with their dates,
 * and SaveTime writes PlayerPrefs keys Time01 to Time10. The CSV splitting and the parent-path
 * helper are also checked. Each test runs one frame after launch, so the manager has started
 * before its save manager is read.
 */
using System.IO;
using System.Linq;
using System.Text;
using CsvFileReader;
using UnityEngine;
using Xunit;

// The ranking store: save file, ranking order, CSV reading, the save folder's parent path.
public class RuleTests
{
    /// <summary>
    /// Eleven times in scrambled order for ten slots: 100 must drop out, and 5, which arrives last,
    /// must still reach the top.
    /// </summary>
    static readonly float[] Times = { 50, 30, 40, 10, 20, 60, 70, 90, 80, 100, 5 };
    /// <summary>
    /// Times sorted ascending with 100 removed.
    /// </summary>
    static readonly float[] Ranked = { 5, 10, 20, 30, 40, 50, 60, 70, 80, 90 };

    static SaveManager Save()
    {
        Game.Launch("/args");
        Game.Run(1 / 60f);
        return Game.Manager.GetSaveManager();
    }

    [Fact]
    public void MissingRankingFileIsWrittenEncryptedEmptyAndReadNextLaunch()
    {
        string root = Game.Launch("/args");
        Game.Run(1 / 60f);
        SaveManager save = Game.Manager.GetSaveManager();
        // 5940 s is 99 minutes, the placeholder that fills every empty slot.
        Assert.Equal(Enumerable.Repeat(5940f, 10), save.GetRankingList());
        Assert.Equal(Enumerable.Repeat("-", 10), save.GetDayList());
        string file = Path.Combine(root, "Game", "save", "TimeData.sav");
        // The field name's absence shows the file is not stored as readable text.
        Assert.DoesNotContain("fRankTime", Encoding.ASCII.GetString(File.ReadAllBytes(file)));
        save.SetTime(42f);
        Game.LaunchIn(root, "/args");
        Game.Run(1 / 60f);
        // The relaunch reads the file back, so 42 ranks ahead of the placeholders.
        Assert.Equal(new[] { 42f, 5940f }, Game.Manager.GetSaveManager().GetRankingList().Take(2));
    }

    [Fact]
    public void SetTimeKeepsTheTenFastestInOrderEachWithItsDate()
    {
        SaveManager save = Save();
        // A time equal to the placeholder gets no date, so all ten dates stay "-".
        save.SetTime(5940f);
        Assert.Equal(Enumerable.Repeat("-", 10), save.GetDayList());
        foreach (float t in Times.Take(3)) save.SetTime(t);
        Assert.Equal(new[] { 30f, 40f, 50f, 5940f }, save.GetRankingList().Take(4));
        // The three real times got dates, and the placeholder behind them still shows "-".
        Assert.Equal(new[] { false, false, false, true }, save.GetDayList().Take(4).Select(d => d == "-"));
        foreach (float t in Times.Skip(3)) save.SetTime(t);
        Assert.Equal(Ranked, save.GetRankingList());
        Assert.DoesNotContain("-", save.GetDayList());
    }

    [Fact]
    public void SaveTimeKeepsTheTenFastestInPlayerPrefs()
    {
        SaveManager save = Save();
        foreach (float t in Times) save.SaveTime(t);
        // The "00" format gives "Time01" for i = 1 and "Time10" for i = 10.
        Assert.Equal(Ranked, Enumerable.Range(1, 10).Select(i => save.LoadKeyData("Time" + i.ToString("00"))));
    }

    [Fact]
    public void CsvSkipsBlankLinesAndSplitsEveryComma()
    {
        var rows = CsvReader.ReadFile("Csv/test");
        // Every comma splits a line, and quote marks stay in the fields without grouping them.
        Assert.Equal(new[] { new[] { "a", "b" }, new[] { "\"x", "y\"", "z" } }, rows);
    }

    [Fact]
    public void ParentPathOfTheDataPathIsTheGamesFolder()
    {
        Assert.Equal("C:/Game/", new GameManager().GetParentPath("C:/Game/Game_Data"));
    }
}
