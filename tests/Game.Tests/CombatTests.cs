/*
 * Runs fights in Level01 to Level03 and checks combat rules: zombies walking into humans, damage
 * set by element and shields, Brute counterattacks, how the Frost, Paralysed and Burning states
 * replace each other, and movement over ramps and holes. Units are deployed by scripted clicks and
 * then looked up with Named and Human. receiveDamage is called directly to apply a chosen hit, and
 * Until waits on a condition.
 */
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
        [Fact]
        public void AZombieBeatsAHumanOnALine()
        {
            Play("Level01", "Zombie", "Zombie", "Zombie", "Zombie", "Runner", "Runner");
            Entity soldier = Human(3, 8);
            Do("click SlotDeploy1", "click LineButton3", "wait 2", "click SlotDeploy1", "click LineButton3", "wait 6");
            Entity first = Named("Zombie3_1");
            Assert.Equal(7, first.CurrentFloorTile.TileNumber);
            Assert.True(soldier.HP < 20 && first.HP < 15);
            // A bar's value is the soldier's HP over its 20 maximum, so some slider in the
            // container must show exactly that ratio.
            Assert.Contains(GameManager.Instance.HealthBarsContainer.GetComponentsInChildren<Slider>(), bar => bar.value == soldier.HP / 20f);
            Do("wait 12");
            Assert.True(soldier.isDead() && first.isDead());
            // With one of Level01's three humans dead, objective progress is 1/3, compared to
            // three decimal places.
            Assert.Equal(1f / 3, Find<GameObjectivesController>().Progress, 3);
            Do("wait 10");
            Assert.Null(GameObject.Find("Zombie3_2"));
            Assert.Equal("1", EngineDriver.FindActive("SlotDeploy1/SlotContainer/AmountHolder/Replenish").GetComponent<Text>().text);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void ElementsSetTheDamageTheShieldTakesItFirstAndTheBruteHitsBack()
        {
            Play("Level03");
            Entity soldier = Human(2, 8), shooter = Human(1, 9), pyro = Human(3, 9);
            Do("click SlotDeploy3", "click LineButton1", "click SlotDeploy2", "click LineButton5");
            Entity brute = Named("Brute1_1"), runner = Named("Runner5_1");
            // The first hit takes the soldier from 20 to 14 and leaves it in Frost at speed 0.5,
            // while the Brute has reached tile 7.
            Until(() => soldier.HP < 20, 20);
            Assert.Equal(7, brute.CurrentFloorTile.TileNumber);
            Assert.Equal(14, soldier.HP);
            Assert.Equal("Frost", soldier.StateEffect.State.name);
            Assert.Equal(0.5f, soldier.EntitySpeed);

            int before = soldier.HP;
            // Passing the attacker's object as the source makes the Brute hit back: a 4-point hit
            // from the soldier costs the soldier 6 HP, and the shooter ends at 14.
            brute.receiveDamage(4, 4, Element.NEUTRAL, null, soldier.gameObject);
            Assert.Equal(before - 6, soldier.HP);
            brute.receiveDamage(3, 3, Element.NEUTRAL, null, shooter.gameObject);
            Assert.Equal(14, shooter.HP);

            Attack zap = runner.AttackConfig, blow = brute.AttackConfig;
            // While the pyro's shield is up, the Runner's attack deals 2 and the Brute's deals 6.
            Assert.Equal(new[] { 2, 6 }, new[] { AttacksParameters.CalcDamage(zap, pyro), AttacksParameters.CalcDamage(blow, pyro) });
            // A 6-point Ice hit breaks the shield without applying Frost and leaves the pyro at 18
            // HP. After that, both attacks deal 3.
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
            Play("Level02", "Zombie", "Zombie", "Zombie", "Zombie", "Runner", "Runner");
            Do("click SlotDeploy1", "click LineButton2", "click SlotDeploy1", "click LineButton3", "wait 1");
            Entity fighter = Named("Zombie2_1"), walker = Named("Zombie3_1"), soldier = Human(1, 9);
            // step measures how far the walker moves along x over half a second, as the yardstick
            // for the speed checks below.
            System.Func<float> step = () => { float x = walker.transform.position.x; Do("wait 0.5"); return walker.transform.position.x - x; };
            float normal = step();
            walker.receiveDamage(0, 0, Element.ICE, StateData.GetFrostState(), null);
            // Frost halves the step, compared to two decimal places.
            Assert.Equal(normal / 2, step(), 2);
            // Paralysis does not replace Frost but Burning does, and under Burning the walker
            // moves at its normal step again.
            walker.receiveDamage(0, 0, Element.ELECTRIC, StateData.GetParalizedState(), null);
            Assert.Equal("Frost", walker.StateEffect.State.name);
            walker.receiveDamage(0, 0, Element.FIRE, StateData.GetBurningState(), null);
            Assert.Equal("Burning", walker.StateEffect.State.name);
            Assert.Equal(normal, step(), 2);
            Do("wait 0.6");
            // Burning costs HP over time: after the extra 0.6 s the walker is at 13.
            Assert.Equal(13, walker.HP);
            // With no other state active, Paralysis stops the walker completely. Two seconds later
            // the state has worn off and it walks again.
            walker.receiveDamage(0, 0, Element.ELECTRIC, StateData.GetParalizedState(), null);
            Assert.Equal(0f, step());
            Do("wait 2");
            Assert.Null(walker.StateEffect);
            Assert.True(step() > 0);

            // An electric hit leaves the soldier with no state.
            soldier.receiveDamage(0, 0, Element.ELECTRIC, StateData.GetParalizedState(), null);
            Assert.Null(soldier.StateEffect);
            // Waits for combat to give the line-2 Zombie a state, which must be Burning.
            Until(() => fighter.StateEffect != null, 10);
            Assert.Equal("Burning", fighter.StateEffect.State.name);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void UnitsChangeLineOnRampsAndFallInHoles()
        {
            Play("Level02", "Zombie", "Zombie", "Zombie", "Zombie", "Runner", "Runner");
            Do("click SlotDeploy1", "click LineButton3", "click SlotDeploy1", "click LineButton4", "click SlotDeploy2", "click LineButton1");
            Entity up = Named("Zombie3_1"), down = Named("Zombie4_1"), runner = Named("Runner1_1");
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

            Play("Level03");
            Do("click SlotDeploy1", "click LineButton2", "wait 1.5", "click SlotDeploy1", "click LineButton2", "wait 5");
            Assert.Equal(new[] { 1, 3 }, new[] { "Zombie2_1", "Zombie2_2" }.Select(z => Named(z).CurrentLineNro).OrderBy(n => n));
            Assert.Empty(EngineDriver.Errors);
        }
    }
}
