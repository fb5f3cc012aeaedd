using System.Linq;
using Spriter2UnityDX;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static NotSoDead.Tests.World;

namespace NotSoDead.Tests
{
    public class CombatTests
    {
        /// <summary>A second start in the level, the squad sent (five zombies, or the level's fixed units) and the objectives hidden.</summary>
        static void StartLevel(string level)
        {
            Fresh();
            Do("wait 4", "tap", "wait 1");
            PlayerPrefs.SetString("LevelSelected", level);
            Restart("Game");
            Do("wait 1");
            if (level != "Level03") Do("click UnitZombie", "click UnitZombie", "click UnitZombie", "click UnitZombie", "click UnitRunner", "click UnitRunner", "click Go");
            Do("click HideObjectives");
        }

        static Entity On(int line, int cell)
        {
            return Entity.findAllHumans().First(e => e.CurrentLineNro == line && e.CurrentFloorTile.TileNumber == cell);
        }

        static Entity Zombie(string name) { return GameObject.Find(name).GetComponent<Entity>(); }

        /// <summary>Waits in steps of a tenth of a second until the condition holds (at most the given seconds).</summary>
        static void Until(System.Func<bool> condition, float seconds)
        {
            for (float t = 0; t < seconds && !condition(); t += 0.1f) Do("wait 0.1");
            Assert.True(condition());
        }

        [Fact]
        public void Job10_AZombieBeatsAHumanOnALine()
        {
            StartLevel("Level01");
            Entity soldier = On(3, 8);
            Do("click SlotDeploy1", "click LineButton3", "wait 2", "click SlotDeploy1", "click LineButton3", "wait 6");
            Entity first = Zombie("Zombie3_1");
            Assert.Equal(7, first.CurrentFloorTile.TileNumber);
            Assert.True(soldier.HP < 20 && first.HP < 15);
            Assert.Contains(GameManager.Instance.HealthBarsContainer.GetComponentsInChildren<Slider>(), bar => bar.value == soldier.HP / 20f);
            Do("wait 12");
            Assert.True(soldier.isDead() && first.isDead());
            Assert.Equal(1f / 3, Find<GameObjectivesController>().Progress, 3);
            Do("wait 10");
            Assert.Null(GameObject.Find("Zombie3_2"));
            Assert.Equal("1", EngineDriver.FindActive("SlotDeploy1/SlotContainer/AmountHolder/Replenish").GetComponent<Text>().text);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void ElementsSetTheDamageTheShieldTakesItFirstAndTheBruteHitsBack()
        {
            StartLevel("Level03");
            Entity soldier = On(2, 8), shooter = On(1, 9), pyro = On(3, 9);
            Do("click SlotDeploy3", "click LineButton1", "click SlotDeploy2", "click LineButton5");
            Entity brute = Zombie("Brute1_1"), runner = Zombie("Runner5_1");
            Until(() => soldier.HP < 20, 20);
            Assert.Equal(7, brute.CurrentFloorTile.TileNumber);
            Assert.Equal(14, soldier.HP);
            Assert.Equal("Frost", soldier.StateEffect.State.name);
            Assert.Equal(0.5f, soldier.EntitySpeed);

            int before = soldier.HP;
            brute.receiveDamage(4, 4, Element.NEUTRAL, null, soldier.gameObject);
            Assert.Equal(before - 6, soldier.HP);
            brute.receiveDamage(3, 3, Element.NEUTRAL, null, shooter.gameObject);
            Assert.Equal(14, shooter.HP);

            Attack zap = runner.AttackConfig, blow = brute.AttackConfig;
            Assert.Equal(new[] { 2, 6 }, new[] { AttacksParameters.CalcDamage(zap, pyro), AttacksParameters.CalcDamage(blow, pyro) });
            pyro.receiveDamage(6, 6, Element.ICE, StateData.GetFrostState(), runner.gameObject);
            Assert.True(pyro.Shield.isDead());
            Assert.Equal(18, pyro.HP);
            Assert.Null(pyro.StateEffect);
            Assert.Equal(new[] { 3, 3 }, new[] { AttacksParameters.CalcDamage(zap, pyro), AttacksParameters.CalcDamage(blow, pyro) });
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void StatesBurnSlowOrStopAUnitAndGiveWayByElement()
        {
            StartLevel("Level02");
            Do("click SlotDeploy1", "click LineButton2", "click SlotDeploy1", "click LineButton3", "wait 1");
            Entity fighter = Zombie("Zombie2_1"), walker = Zombie("Zombie3_1"), soldier = On(1, 9);
            System.Func<float> step = () => { float x = walker.transform.position.x; Do("wait 0.5"); return walker.transform.position.x - x; };
            float normal = step();
            walker.receiveDamage(0, 0, Element.ICE, StateData.GetFrostState(), null);
            Assert.Equal(normal / 2, step(), 2);
            walker.receiveDamage(0, 0, Element.ELECTRIC, StateData.GetParalizedState(), null);
            Assert.Equal("Frost", walker.StateEffect.State.name);
            walker.receiveDamage(0, 0, Element.FIRE, StateData.GetBurningState(), null);
            Assert.Equal("Burning", walker.StateEffect.State.name);
            Assert.Equal(normal, step(), 2);
            Do("wait 0.6");
            Assert.Equal(13, walker.HP);
            walker.receiveDamage(0, 0, Element.ELECTRIC, StateData.GetParalizedState(), null);
            Assert.Equal(0f, step());
            Do("wait 2");
            Assert.Null(walker.StateEffect);
            Assert.True(step() > 0);

            soldier.receiveDamage(0, 0, Element.ELECTRIC, StateData.GetParalizedState(), null);
            Assert.Null(soldier.StateEffect);
            Until(() => fighter.StateEffect != null, 10);
            Assert.Equal("Burning", fighter.StateEffect.State.name);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void UnitsChangeLineOnRampsAndFallInHoles()
        {
            StartLevel("Level02");
            Do("click SlotDeploy1", "click LineButton3", "click SlotDeploy1", "click LineButton4", "click SlotDeploy2", "click LineButton1");
            Entity up = Zombie("Zombie3_1"), down = Zombie("Zombie4_1"), runner = Zombie("Runner1_1");
            Until(() => runner.isDead(), 5);
            Assert.Equal((1, 5), (runner.CurrentLineNro, runner.CurrentFloorTile.TileNumber));
            Until(() => down.isDead(), 10);
            Assert.Equal((5, 6), (down.CurrentLineNro, down.CurrentFloorTile.TileNumber));
            Assert.False(down.transform.Find("Shadow").gameObject.activeSelf);
            Assert.Equal("Background", down.GetComponentInChildren<EntityRenderer>().SortingLayerName);
            Assert.DoesNotContain(down, EntitiesPositionController.Instance.entitiesPosition.Values.SelectMany(l => l));
            Assert.Equal(2, up.CurrentLineNro);
            Assert.Same(Line.getLineByNumber(2).transform, up.transform.parent);
            Assert.True(up.isAlive());

            StartLevel("Level03");
            Do("click SlotDeploy1", "click LineButton2", "wait 1.5", "click SlotDeploy1", "click LineButton2", "wait 5");
            Assert.Equal(new[] { 1, 3 }, new[] { "Zombie2_1", "Zombie2_2" }.Select(z => Zombie(z).CurrentLineNro).OrderBy(n => n));
            Assert.Empty(EngineDriver.Errors);
        }
    }
}
