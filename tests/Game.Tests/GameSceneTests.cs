/*
 * Checks the Game scene before and at the start of play: picking the squad within its weight cap,
 * the level layout, spawned humans and objectives, the first level's tutorial, and the procedural
 * generator behind Level04. Humans indexes targetable humans by line and tile so expected
 * positions can be looked up, and Shown matches on-screen messages against localized strings. The
 * last two tests build LevelGenerator and EntityRule directly from cloned level data, without
 * playing.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static NotSoDead.Tests.World;

namespace NotSoDead.Tests
{
    public class GameSceneTests
    {
        static bool Shown(string message)
        {
            string text = LanguageManager.Instance.GetLang().getString(message);
            // Only the part before the first '@' is compared, so a localized message whose tail
            // changes still matches the start of a shown text.
            return GameObject.Find("Canvas Messages").GetComponentsInChildren<Text>().Any(t => t.text.StartsWith(text.Split('@')[0]));
        }

        static Dictionary<(int, int), Entity> Humans()
        {
            // Keys each targetable human by (line number, tile number); ToDictionary throws if two
            // humans share a cell.
            return Entity.findAllHumans().Where(e => e.IsTargetable).ToDictionary(e => (e.CurrentLineNro, e.CurrentFloorTile.TileNumber));
        }

        [Fact]
        public void UnitsAreSentWithinTheWeightCapOnceTheSquadIsFullOrEveryOwnedUnitIsChosen()
        {
            StartLevel("Level01");
            Do("click Go");
            Assert.True(Shown("Send_SpaceLeft"));
            // Clicking Slot1 sends the Zombie back, so all 6 are owned again. Only the dragged
            // Runner remains, weighing 1 of 10.
            Do("click UnitZombie", "drag UnitRunner Slot2", "click Slot1");
            Assert.Equal("1/10", Text("UnitsToSend/Weight/WeightText"));
            Assert.Equal("6", Text("UnitZombie/Amount"));
            Do("click UnitBrute");
            Assert.True(Shown("SetUnits_UnitNotAvailable"));
            Do("click UnitRunner", "click UnitRunner");
            Assert.Equal("0", Text("UnitRunner/Amount"));
            Assert.Equal("2", Text("Slot2/SlotContainer/AmountHolder/Amount"));
            // The weights work out as Zombie 2 and Runner 1: four Zombies and two Runners make 4×2
            // + 2×1 = 10. The fifth Zombie click is therefore refused with the max-units message.
            Do("click UnitZombie", "click UnitZombie", "click UnitZombie", "click UnitZombie", "click UnitZombie");
            Assert.True(Shown("SetUnits_MaxUnitsSet"));
            Assert.Equal("10/10", Text("UnitsToSend/Weight/WeightText"));

            Do("click Go");
            var sent = GameManager.Instance.UnitsOriginallySet;
            Assert.Equal(new[] { ("Zombie", 4), ("Runner", 2) }, sent.Select(u => (u.EntityDataRelated.name, u.Quantity)));
            Assert.Null(EngineDriver.FindActive("UnitsToSend"));
            Assert.Equal("4", Text("SlotDeploy1/SlotContainer/AmountHolder/Amount"));
            Assert.True(GameManager.Instance.GameStarted);
            Assert.Empty(EngineDriver.Errors);

            Restart(null);
            // With only 2 Zombies left, one Zombie and two Runners weigh 4. Go is refused while an
            // owned unit is still unchosen, and adding the second Zombie reaches 6/10, after which
            // Go starts the game.
            UnitsInventory.getUnitsInventory().removeUnit(Unit("Zombie"), 4);
            EngineDriver.LoadScene("Game");
            Do("wait 1", "click UnitZombie", "click UnitRunner", "click UnitRunner", "click Go");
            Assert.True(Shown("Send_SpaceLeft") && !GameManager.Instance.GameStarted);
            Do("click UnitZombie");
            Assert.Equal("6/10", Text("UnitsToSend/Weight/WeightText"));
            Do("click Go");
            Assert.True(GameManager.Instance.GameStarted);
        }

        [Fact]
        public void TheLayoutTypesTheTilesSpawnsTheHumansAndFillsTheObjectives()
        {
            StartLevel("Level02");
            Line line5 = Line.getLineByNumber(5), line3 = Line.getLineByNumber(3);
            Assert.Equal(TileType.GO_UP, line5.getTileByNumber(10).FloorType);
            Assert.True(line5.getTileByNumber(6).Hidden);
            Assert.Equal(TileType.GO_UP, line3.getTileByNumber(4).FloorType);

            var humans = Humans();
            Assert.Equal(new[] { "Soldier", "Shooter", "Pyro", "Soldier", "Shooter" },
                new[] { (1, 9), (2, 8), (3, 9), (4, 8), (5, 9) }.Select(c => humans[c].PrefabName));
            // The Shooter at (4,8) carries a Runner, the zombie it drops when killed.
            Assert.Equal("Runner", humans[(4, 8)].ZombieDropped.EntityDataRelated.name);
            List<Objective> objectives = Find<GameObjectivesController>().objectives;
            // The kill-targets objective lists exactly the humans at (1,9) and (3,9), in that
            // order.
            Assert.Equal(new[] { humans[(1, 9)], humans[(3, 9)] }, objectives.First(o => o.Type == ObjectiveType.KILL_TARGETS).Targets);
            Assert.Equal(2, objectives.First(o => o.Type == ObjectiveType.DESTROY_BEFORE_TIME).Targets.Count);
            Assert.Equal("GUERRILLA - 02", Text("ObjectivesPanel/LevelDataText"));
            // Four objectives appear both in the panel and on the objectives tab.
            Assert.Equal(4, EngineDriver.FindActive("ObjectivesPanel/Objectives").transform.childCount);

            Do("click ObjectivesTab", "click HumansTab");
            Assert.Equal(4, EngineDriver.FindActive("UnitsToSend/ObjectivesList").transform.childCount);
            Assert.Equal("50", Text("RewardPreview/Prizes/ResourcePrize(Clone)/AmountContainer/Amount"));
            Transform grid = EngineDriver.FindActive("UnitsToSend/HumansGrid").transform;
            // The humans grid has 50 cells, and only the five cells holding the level's humans
            // have a child.
            Assert.Equal(50, grid.childCount);
            Assert.Equal(5, grid.Cast<Transform>().Count(cell => cell.childCount > 0));
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void TheFirstLevelsTutorialAsksForASlotThenForALine()
        {
            StartLevel("Level01");
            Assert.Equal(3, Humans().Count);
            Assert.Equal("Soldier", Humans()[(3, 8)].PrefabName);
            Lang lang = LanguageManager.Instance.GetLang();
            Assert.Equal(lang.getString("Tutorial_ChooseZombie"), Text("Tutorial/Step1Mask/StepIndicator"));
            Do("click UnitZombie", "click UnitZombie", "click UnitZombie", "click UnitZombie", "click UnitZombie", "click Go",
               "click HideObjectives", "click SlotDeploy1");
            Assert.Equal(lang.getString("Tutorial_ChooseLine"), Text("Tutorial/Step1Mask/StepIndicator"));
            Do("click LineButton3", "wait 1");
            Assert.False(TutorialController.Instance.Active);
            Assert.Single(Entity.findAllZombies(), z => z.CurrentLineNro == 3);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void TheProceduralLevelSpawnsALayoutWithinItsRulesAndCapsTheZombiesWeight()
        {
            StartLevel("Level04");
            LevelData level = LevelLoading.Instance.LevelSelected;
            var humans = Humans();
            // Sums the Weight of every human whose (line, cell) key passes the filter.
            int Weight(System.Func<(int line, int cell), bool> which) { return humans.Where(h => which(h.Key)).Sum(h => h.Value.Weight); }
            // Each line rule and column rule bounds the weight on its line or column. The first
            // entity rule bounds how many of each possible human appear, and the total weight.
            Assert.All(level.LineRules, r => Assert.InRange(Weight(c => c.line == r.lineNo), r.minWeight, r.maxWeight));
            Assert.All(level.ColRules, r => Assert.InRange(Weight(c => c.cell == r.colNo), r.minWeight, r.maxWeight));
            EntityRule rule = level.EntityRules[0];
            Assert.All(rule.possibleEntities, p => Assert.InRange(humans.Values.Count(h => h.PrefabName == p.entity.name), p.minAmount, p.maxAmount));
            Assert.InRange(Weight(c => true), rule.minWeight, rule.maxWeight);
            // The squad cap is 80% of the spawned humans' total weight, rounded: a total of 13
            // gives RoundToInt(10.4) = 10.
            Assert.Equal(Mathf.RoundToInt(Weight(c => true) * 0.8f), UnitsToSendController.Instance.MaxWeight);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void RulesThatCannotBeMetGiveNoLayout()
        {
            Fresh(null);
            LevelData level = Resources.Load<LevelData>("Levels/Level04");
            var lines = ArrayUtils.Clone(level.LineRules);
            var cols = ArrayUtils.Clone(level.ColRules);
            var entities = ArrayUtils.Clone(level.EntityRules);
            // Leaving the first entity rule only one cell makes its constraints unmeetable, so
            // GenerateLevel returns null instead of a layout.
            entities[0].cellsUsed = entities[0].cellsUsed.Take(1).ToList();
            Assert.Null(new LevelGenerator(level.LevelLayout, cols, lines, entities).GenerateLevel());

            LevelData first = Resources.Load<LevelData>("Levels/Level01");
            // On Level01's layout, with the third line rule capped at weight 1, no layout fits and
            // null comes back.
            lines[2].maxWeight = 1;
            Assert.Null(new LevelGenerator(first.LevelLayout, cols, lines, ArrayUtils.Clone(level.EntityRules)).GenerateLevel());
        }

        [Fact]
        public void AnEntityRuleCountsOnlyItsOwnHumansKeepsOneItNeedsAndFollowsTheCellsItIsGiven()
        {
            Fresh(null);
            LevelData level = Resources.Load<LevelData>("Levels/Level04");
            EntityRule rule = (EntityRule)level.EntityRules[0].Clone();
            var lines = ArrayUtils.Clone(level.LevelLayout.Lines);
            Entity soldier = rule.possibleEntities[0].entity, shooter = rule.possibleEntities[1].entity;
            lines[0].Cells[5].Enemy = soldier;
            lines[0].Cells[6].Enemy = shooter;
            lines[1].Cells[5].Enemy = Resources.Load<Entity>("Humans/Karateka"); // a human another rule on these cells may place
            // Counts run per possible entity: one soldier, one shooter and none of the third. The
            // Karateka is not counted.
            Assert.Equal(new[] { 1, 1, 0 }, rule.GetEntitiesAmount(lines).Values);
            Assert.Equal(new[] { lines[0].Cells[5] }, rule.GetCellsThatBreakConstraint(lines)); // one soldier, under its minimum
            // For a cell holding a human the rule does not list, the best pick is one of the
            // rule's own entities.
            Assert.Contains(rule.GetBestPossibleEntityForCell(lines, lines[1].Cells[5]), rule.possibleEntities.Select(p => p.entity));
            Assert.Equal(shooter, rule.GetBestPossibleEntityForCell(lines, lines[0].Cells[6])); // the only shooter stays

            // Turning cell (0,0) on lets the soldier placed there count, and the rule's total
            // weight becomes 7.
            rule.SetCellOn(0, 0, true);
            lines[0].Cells[0].Enemy = soldier;
            Assert.Equal(7, rule.GetWeight(lines));
        }
    }
}
