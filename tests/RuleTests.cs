/*
 * Checks the rules under the game's managers directly. Each test builds a fresh scene with
 * Sections or GameTests.Started, calls BlockManager, FuelManager, InputController, CarMover or
 * SectionManager members itself, and asserts on counts, positions and values. Children counts only
 * active tagged children, so pooled objects that were switched off don't count.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules that the jobs rest on: the obstacle grid, the fuel spot check, the steering axis, the
/// car's speed cap and single death, and which sections the track moves.
/// </summary>
public class RuleTests
{
    /// <summary>
    /// The active children with the tag.
    /// </summary>
    internal static Transform[] Children(Transform parent, string tag)
    {
        // Only direct children are looked at; activeInHierarchy also drops children under an
        // inactive parent.
        return Enumerable.Range(0, parent.childCount).Select(i => parent.GetChild(i))
            .Where(t => t.CompareTag(tag) && t.gameObject.activeInHierarchy).ToArray();
    }

    static Transform[] Sections()
    {
        Example.Build();
        // One step lets the scene's scripts start, so SectionManager.instance and its sections are
        // set.
        Engine.Step();
        return SectionManager.instance.sections;
    }

    [Fact]
    public void BlockGridAlternatesRowsInsideCellsAndErasesOnlyBlocks()
    {
        Transform section = Sections()[1];
        // The section gets blocks and then fuel, so the erase below can be checked to leave the
        // fuel in place.
        BlockManager.instance.FillSection(section);
        FuelManager.instance.FillSection(section);
        Transform[] blocks = Children(section, "Near");
        float cellZ = 100f / 3;
        int[] perRow = new int[3];
        foreach (Transform block in blocks)
        {
            Vector3 p   = block.position - section.position;
            // Rows are each a third of the 100-long section, counted from its back edge at -50.
            // For example, p.z = -30 gives 20 / 33.33, which is row 0.
            int row     = (int)((p.z + 50) / cellZ);
            perRow[row]++;
            // Each block must sit at least 5.5 from its cell's front and back edges.
            Assert.InRange(p.z + 50 - row * cellZ, 5.5f, cellZ - 5.5f);
            // Columns are 30 wide, and the offsets of 45 and 30 shift even rows by 15 against odd
            // rows. A block must sit at least 5.5 inside its column.
            Assert.InRange((p.x + (row % 2 == 0 ? 45 : 30)) % 30, 5.5f, 24.5f);
        }
        // At the starting difficulty the rows hold 3, 2 and 3 blocks, 8 in all.
        Assert.Equal(new[] { 3, 2, 3 }, perRow);

        BlockManager.instance.EraseSection(section);
        Assert.Empty(Children(section, "Near"));
        // Erasing removes only blocks: three other children remain beside any fuel, and each block
        // goes back inactive under BlockManager.
        Assert.Equal(3, section.childCount - Children(section, "Fuel").Length);
        Assert.True(blocks.All(b => b.parent == BlockManager.instance.transform && !b.gameObject.activeSelf));

        BlockManager.instance.hardest = 9;
        BlockManager.instance.FillSection(section);
        // At hardest 9, the same section must get 20 blocks.
        Assert.Equal(20, Children(section, "Near").Length);
    }

    [Fact]
    public void FullBlockPoolWithoutInstantiateLeavesGaps()
    {
        Transform[] sections = Sections();
        BlockManager.instance.canInstantiate = false;
        BlockManager.instance.hardest = 7;
        BlockManager.instance.FillSection(sections[1]);
        BlockManager.instance.FillSection(sections[2]);
        // With no new blocks allowed, the two sections together must still get between 1 and 20
        // blocks, so a short pool leaves gaps instead of failing.
        Assert.InRange(Children(sections[1], "Near").Length + Children(sections[2], "Near").Length, 1, 20);
    }

    [Fact]
    public void FuelGoesOnlyOnAFreeSpot()
    {
        Transform[] sections = Sections();
        Assert.True(FuelManager.instance.FillSection(sections[1]));
        Transform fuel = Children(sections[1], "Fuel").Single();
        // The fuel must sit at a height of 0.75.
        Assert.Equal(0.75f, fuel.position.y, 4);

        // A section laid over another: every spot finds a second ground, so each counts as taken.
        sections[3].position = sections[2].position;
        Assert.False(FuelManager.instance.FillSection(sections[2]));
        Assert.Empty(Children(sections[2], "Fuel"));
    }

    [Fact]
    public void SteeringAxisEasesKeepsDeadZoneAndDropsOnReversal()
    {
        GameTests.Started();
        InputController input = InputController.instance;
        Example.SetInput("right");
        Engine.Run(0.1f);
        // 0.1 s of right must give 0.3, and 0.5 s more must reach the full 1.
        Assert.Equal(0.3f, input.xValue, 4);
        Engine.Run(0.5f);
        Assert.Equal(1f, input.xValue);

        Example.SetInput("left");
        Engine.Step();
        // One step to the left from 1 must give -0.06: the value drops past zero at once instead
        // of easing down from 1.
        Assert.Equal(-0.06f, input.xValue, 4);

        input.xValue = 0;
        // From 0, a step of 0.008 must make GetAxis return 0 while xValue becomes 0.008, so very
        // small values fall in a dead zone.
        Assert.Equal(0f, input.GetAxis(InputController.AxisType.horizontal, 0.008f));
        Assert.Equal(0.008f, input.xValue);
    }

    [Fact]
    public void CarKeepsUnderMaxVelocity()
    {
        GameController game = Example.Build();
        Engine.Step();
        game.carMover.maxVelocity = 10;
        Engine.Run(3f);
        // The range of 9 to 11.5 allows some overshoot above the maxVelocity of 10.
        Assert.InRange(game.carMover.GetComponent<Rigidbody>().velocity.magnitude, 9f, 11.5f);
    }

    [Fact]
    public void CarDiesOnceAndLaterHitsOnlyExplode()
    {
        GameController game = GameTests.Crashed();
        Engine.Run(1f);

        Rigidbody body = game.carMover.GetComponent<Rigidbody>();
        body.velocity = Vector3.zero;
        body.angularVelocity = Vector3.zero;
        // The dead car is stopped and placed at x 49, so the next step makes a fresh hit.
        body.transform.position = new Vector3(49, 3, body.transform.position.z);
        Engine.Step();
        // The first death plays the crash at 0.75; the later hit only adds a 0.5 one-shot, and the
        // car must be left nearly still.
        Assert.Equal(new[] { 0.75f, 0.5f }, game.carMover.audioCar.crashClipS.oneShots.Select(s => s.Value));
        Assert.True(body.velocity.magnitude < 1);
    }

    [Fact]
    public void SectionsNotFarEnoughBehindStay()
    {
        Transform[] sections = Sections();
        // A car at z 100 is not far enough ahead to move any section, so the positions and hardest
        // must stay unchanged.
        SectionManager.instance.CarInTrigger(new Vector3(0, 0, 100));
        Assert.Equal(new[] { 0f, 100f, 200f, 300f }, sections.Select(s => s.position.z));
        Assert.Equal(3f, BlockManager.instance.hardest);
    }
}
