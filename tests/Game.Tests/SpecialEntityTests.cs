/*
 * Plays shipped levels and checks each special entity's behaviour by polling the live scene. Units
 * are sent by clicking a deploy slot and then line buttons. Spawned units are found by a name made
 * of the unit type, the line and _1. Damage is also dealt directly to reach a given health or
 * state quickly. Each Until wait fails the test when its time runs out, so it doubles as an
 * assertion.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static NotSoDead.Tests.World;

namespace NotSoDead.Tests
{
    /// <summary>Each special entity class's own rule, in the level that ships it.</summary>
    public class SpecialEntityTests
    {
        /// <summary>
        /// Single throws unless exactly one such component is in the scene, so each call also
        /// checks that the level holds only one.
        /// </summary>
        static T One<T>() where T : Component { return Object.FindObjectsOfType<T>().Single(); }

        /// <summary>
        /// The same value is passed for both damage arguments, always with the neutral element; a
        /// state such as Frost or Burning can be attached.
        /// </summary>
        static void Hit(Entity entity, int damage, StateData state = null) { entity.receiveDamage(damage, damage, Element.NEUTRAL, state, null); }

        [Fact]
        public void TheSpitterSpitsFromAfarTheTamerReleasesItsPetAndTheSpitterBitesIt()
        {
            Play("Level05");
            // Marks the spitter's level-2 study complete before deploying, which the checks below
            // rely on: the spawned spitter has attacks of 3 and 4 damage and 17 HP.
            School.Instance.getUnitImprovementByEntityAndLevel(Resources.Load<EntityData>("Units/Spitter"), 2).Progress = 1;
            Tamer tamer = One<Tamer>();
            Entity dog = tamer.ReleaseAttackData.ReleasedEntity;
            Assert.True(dog.IsWaiting);
            Assert.Equal(9, dog.CurrentFloorTile.TileNumber);
            Do("click SlotDeploy3", "click LineButton3");
            MultiAttackEntity spitter = Named("Spitter3_1") as MultiAttackEntity;
            Assert.Equal(new[] { 3, 4 }, spitter.AttacksDetails.Select(d => d.attack.Damage));
            Assert.Equal(17, spitter.HP);
            Animator animator = spitter.GetComponent<Animator>();
            // The spitter must first switch to attack 1. Only after the dog stops waiting and the
            // tamer is down to one attack does it switch to attack 0, while the dog's HP falls
            // below 8.
            Until(() => animator.GetInteger("AttackNumber") == 1, 10);
            Until(() => !dog.IsWaiting, 5);
            Assert.Single(tamer.AttacksDetails);
            Until(() => animator.GetInteger("AttackNumber") == 0 && dog.HP < 8, 5);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void TheKaratekaThrowsTwiceThenKicksTheSkipperHitsOnceAndWalksOnAndTheJumperClearsAHole()
        {
            Play("Level05");
            MultiAttackEntity karateka = One<KaratekaController>().GetComponent<MultiAttackEntity>();
            Assert.Equal(2, karateka.AttacksDetails.Count);
            Do("click SlotDeploy1", "click LineButton1", "click SlotDeploy2", "click LineButton2");
            Entity skipper = Named("Skipper2_1"), jumper = Named("Jumper1_1");
            // A thrown object must appear, then the jumper must reach tile 6 still alive, and the
            // karateka must then drop to a single attack with attack 0 set.
            Until(() => Object.FindObjectsOfType<Throwable>().Length > 0, 5);
            Until(() => jumper.CurrentFloorTile.TileNumber == 6 && jumper.isAlive(), 3);
            Until(() => karateka.AttacksDetails.Count == 1, 5);
            Assert.Equal(0, karateka.GetComponent<Animator>().GetInteger("AttackNumber"));
            Until(() => karateka.HP < 20, 5);
            Until(() => skipper.CurrentFloorTile.TileNumber == 10, 5);
            // When the skipper reaches tile 10, the karateka's HP must be exactly 16, the value
            // expected after the skipper's one hit.
            Assert.Equal(16, karateka.HP);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void TheBossJumpsLinesAndAFifthOfItsHealthLostDestroysItsLine()
        {
            Play("Level03");
            GuerrillaBoss boss = One<GuerrillaBoss>();
            Line first = boss.CurrentLine;
            Until(() => boss.IsChangingLine, 19);
            Until(() => !boss.IsChangingLine && boss.CurrentLine != first, 2);
            Line before = boss.CurrentLine;
            // Damage adds up toward the fall: 3 alone does not start it, but 3 + 6 = 9 does.
            Hit(boss, 3);
            Assert.False(boss.IsMakingDeadlyFall);
            Hit(boss, 6);
            Assert.True(boss.IsMakingDeadlyFall);
            // The fall disables the line the boss stood on, and no other human may be left on it.
            Assert.False(before.Active);
            Assert.All(Entity.findAllHumans().Where(h => h != boss), h => Assert.NotEqual(before, h.CurrentLine));
            Until(() => !boss.IsMakingDeadlyFall, 4);
            Assert.True(boss.CurrentLine.Active);
            Line last = boss.CurrentLine;
            // A killing blow must not start a fall, so the line the boss stands on stays active.
            Hit(boss, boss.HP);
            Assert.False(boss.IsMakingDeadlyFall);
            Assert.True(last.Active);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void TheBunkersPartsAreTargetsOnTheirLinesAndShareItsHealth()
        {
            Play("Level07");
            EntityComposite bunker = One<EntityComposite>();
            EntityPart top = (EntityPart)bunker.entityParts[0], bottom = (EntityPart)bunker.entityParts[1];
            Assert.Contains(top, EntitiesPositionController.Instance.entitiesPosition[Line.getLineByNumber(2).getCellByNumber(8)]);
            Assert.Contains(bottom, EntitiesPositionController.Instance.entitiesPosition[Line.getLineByNumber(3).getCellByNumber(8)]);
            Do("click SlotDeploy1", "click LineButton3");
            Until(() => bunker.HP < 40, 8);
            // Damage taken by the bunker must show on both parts at the same value.
            Assert.Equal(new[] { bunker.HP, bunker.HP }, new[] { top.HP, bottom.HP });
            Hit(top, 1, Resources.Load<StateData>("States/Burning"));
            Hit(top, 50, Resources.Load<StateData>("States/Frost"));
            Assert.True(bunker.isDead() && bottom.isDead());
            // Unity's == returns true for a destroyed object, so this waits until both are
            // destroyed.
            Until(() => bunker == null && top == null, 4);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void TheWallTakesTheHitsUntilItBreaksAndTheWalkersStepInTwoPhases()
        {
            Play("Level06");
            Entity walker = One<WallWalkerController>().GetComponent<Entity>();
            Entity wall = walker.Shield;
            Hit(walker, 10, Resources.Load<StateData>("States/Paralized"));
            // The first hit lowers both the walker and its wall and sets the animator's Wall flag.
            // The second hit, though 10 exceeds the wall's 5, leaves the walker at 14 and clears
            // the flag.
            Assert.Equal((14, 5), (walker.HP, wall.HP));
            Assert.True(walker.GetComponent<Animator>().GetBool("Wall"));
            Hit(walker, 10, Resources.Load<StateData>("States/Frost"));
            Assert.Equal(14, walker.HP);
            Assert.False(walker.GetComponent<Animator>().GetBool("Wall"));

            Transform stepper = One<TwoStepsWalkerController>().transform;
            Assert.Equal("camo_helmet", stepper.Find("Body/Head").GetComponent<SpriteRenderer>().sprite.name);
            var xs = new System.Collections.Generic.List<float>();
            for (int i = 0; i < 20; i++) { Do("wait 0.1"); xs.Add(stepper.position.x); }
            // Pairs each sample with the next one; true marks a step in which x fell, meaning the
            // stepper moved.
            var moves = xs.Zip(xs.Skip(1), (a, b) => b < a).ToList();
            Assert.Contains(true, moves);
            // After the first movement, at least three steps must show no movement, which is the
            // pause between its steps.
            Assert.True(moves.Skip(moves.IndexOf(true)).Count(m => !m) >= 3);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void TheMineBlastsOnceTheBombersExplosionHitsAndFrankysBoltShowsWhileItFights()
        {
            Play("Level06");
            Do("click SlotDeploy1", "click LineButton4", "click LineButton3", "click SlotDeploy2", "click LineButton5");
            Entity runner = Named("Runner5_1"), zombie = Named("Zombie4_1");
            Until(() => runner.HP <= 2, 6);
            Assert.Null(Object.FindObjectOfType<Mine>());
            Until(() => zombie.HP < 15, 6);
            Assert.Null(Object.FindObjectOfType<ExploderController>());
            DigitalRuby.LightningBolt.LightningBoltScript bolt = One<FrankyController>().lightnings[0].lightningBolt;
            Assert.True(bolt.ManualMode);
            // The bolt stays in manual mode until Franky fights; then its end must sit at the x of
            // the enemy in range.
            Until(() => !bolt.ManualMode, 10);
            Assert.Equal(One<FrankyController>().GetComponent<Entity>().EnemyInRange.transform.position.x, bolt.EndObject.transform.position.x);
            Assert.Empty(EngineDriver.Errors);
        }
    

        [Fact]
        public void TheSentryFollowsItsPatternTheGrenadierHitsBackAndTheGrenadeLeavesABlast()
        {
            Play("Level05");
            SynchronizedAttackEntity sentry = One<SynchronizedAttackEntity>();
            Entity grenadier = One<RadioAttackEntity>();
            Do("click SlotDeploy1", "click LineButton1", "click LineButton5", "click SlotDeploy2", "click LineButton4");
            Until(() => GameObject.Find("Blast(Clone)") != null, 8);
            Entity skipper = Named("Skipper4_1");
            int hp = skipper.HP;
            // Samples the skipper's HP every tenth of a second until the grenadier first leaves 18
            // HP or 8 seconds pass; the skipper must have lost exactly 3 in that last step.
            for (float t = 0; t < 8 && grenadier.HP == 18; t += 0.1f) { hp = skipper.HP; Do("wait 0.1"); }
            Assert.Equal(hp - 3, skipper.HP);
            Until(() => sentry.CurrentAttackIndex == 1, 5);
            Until(() => sentry.CurrentAttackIndex == 0, 3);
            Assert.True(Named("Jumper5_1").HP < 12);
            Assert.Empty(EngineDriver.Errors);
        }

        [Fact]
        public void DurableAttacksLastWhileAnEnemyIsInRangeAndTheVulcanoBlowsFire()
        {
            Play("Level07");
            Do("click SlotDeploy1", "click LineButton1", "click LineButton4", "click LineButton5");
            Transform vulcano = One<VulcanoController>().transform;
            Until(() => vulcano.Find("FireBig").gameObject.activeSelf, 8);
            Assert.False(vulcano.Find("FireNormal").gameObject.activeSelf);
            Until(() => Object.FindObjectsOfType<PoolingParticle>().Length > 0, 1);
            Until(() => vulcano.Find("FireNormal").gameObject.activeSelf, 1.5f);
            ParticleSystem spray = One<ParticleDurableAttackController>().transform.Find("Spray").GetComponent<ParticleSystem>();
            Until(() => spray.isPlaying && spray.loop, 6);
            // Only the controller whose type is exactly EntityDurableAttackController is taken, so
            // instances of derived types are left out.
            Animator flamer = Object.FindObjectsOfType<EntityDurableAttackController>().Single(c => c.GetType() == typeof(EntityDurableAttackController)).GetComponent<Animator>();
            Until(() => flamer.GetBool("Attack"), 8);
            // Both the spray and the flamer's Attack flag must then stop again within 15 seconds.
            Until(() => !spray.isPlaying && !flamer.GetBool("Attack"), 15);
            Assert.Empty(EngineDriver.Errors);
        }
    }
}
