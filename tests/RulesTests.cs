using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public partial class RulesTests : Play
{
    readonly ITestOutputHelper output;
    public RulesTests(ITestOutputHelper output) { this.output = output; }

    static ModuleConnector[] Ends(int cell) => BoardManager.Instance.boardCellList[cell].GetComponentsInChildren<ModuleConnector>();
    string S(int cell) => cell + ":" + string.Join(",", Ends(cell).Select(c => c.WaterState + (c.IsStarter ? "S" : "") + (c.IsFinal ? "F" : "") + (c.IsValve ? "V" : "")));
    void Dump(string tag) => output.WriteLine(tag + " t" + Time.time + " " + string.Join(" | ", new[] { 2, 6, 10, 9, 13 }.Select(S)) + " run " + GameManager.Instance.gameRunning + " win " + GameManager.Instance.WinGame);

    [Fact]
    public void Explore()
    {
        World.Start(Data, Cloud); 
        for (int i = 0; i < 8; i++) { Engine.Run(0.5f); if (GameManager.Instance != null && BoardManager.Instance.boardCellList.Count > 13) Dump("start"); }
        Click("Board(Clone)/Cell(Clone)6/Straight(Clone)", 0.05f); Dump("6 mid");
        Engine.Run(1); Dump("6 a");
        Click("Board(Clone)/Cell(Clone)6/Straight(Clone)", 0.05f); Dump("6 mid");
        Engine.Run(1); Dump("6 b");
        Click("Board(Clone)/Cell(Clone)6/Straight(Clone)", 1); Dump("6 c");
        Click("Board(Clone)/Cell(Clone)10/Corner(Clone)", 0.05f); Dump("10 mid");
        for (int i = 0; i < 8; i++) { Engine.Run(0.25f); Dump("10"); }
        output.WriteLine(string.Join(",", SaveManager.Instance.ChaptersData[0].LevelsState));
    }
}
