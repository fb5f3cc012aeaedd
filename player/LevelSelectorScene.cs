/*
 * Builds the conquest map scene in code. A canvas holds an empty Dots container and a Map object
 * carrying the BezierSpline. One curve detail is made for the zombie base and two for each of
 * seven levels loaded from Resources: the level, then its map reward. The spline gets as many
 * anchors as there are details. A MapBuilder receives that single spline with its details, the
 * prefabs it places, the dots container and a hidden reward box; the exit button is tied to the
 * MapBuilder, and the developer panel is added last.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static NotSoDead.Player.Build;

namespace NotSoDead.Player
{
    public static partial class Scenes
    {
        /// <summary>The conquest map: the zombie base, each level and its map reward along one spline; exit; the developer panel.</summary>
        static void LevelSelector()
        {
            Camera();
            EventSystem();
            Canvas canvas = Canvas("Canvas");
            Transform dots = Ui("Dots", canvas.transform).transform;
            BezierSpline spline = Ui("Map", canvas.transform).AddComponent<BezierSpline>();

            string[] levels = { "Level01", "Level02", "Level03", "Level04", "Level05", "Level06", "Level07" };
            // The zombie base detail comes first; details and anchors end up equal in number, 15
            // of each for seven levels.
            var curves = new List<BezierCurveDetail> { Curve(true, null, null) };
            foreach (string name in levels)
            {
                // Resources.Load returns null for a missing asset, so a missing level file leaves
                // both of its details without a level.
                LevelData level = Resources.Load<LevelData>("Levels/" + name);
                curves.Add(Curve(false, level, null));
                curves.Add(Curve(false, null, level));
            }
            // The anchors (every third point) zigzag 3 apart; the two control points between leave and reach them level.
            var points = new Vector3[3 * (curves.Count - 1) + 1];
            for (int i = 0; i < points.Length; i++)
            {
                // Trace: i = 1 gives anchor 0 and (1, 0, 0); i = 2 gives anchor 1 and (2, 2, 0); i
                // = 3 gives anchor 1 and (3, 2, 0). The (i + 1) / 3 rounds the second control
                // point up to the anchor it reaches, so it takes that anchor's height. The last
                // point, i = 42, is (42, 0, 0).
                int anchor = (i + 1) / 3;
                points[i] = new Vector3(3 * anchor + (i % 3 == 1 ? 1 : i % 3 == 2 ? -1 : 0), anchor % 2 * 2, 0);
            }
            // The name matches BezierSpline's private serialized points array, which has no public
            // setter.
            Set(spline, "points", points);

            MapBuilder map = Obj("MapBuilder").AddComponent<MapBuilder>();
            // One spline carries every detail, so the whole map is a single path.
            map.splines = new List<BezierSplineDetail> { new BezierSplineDetail { spline = spline, curvesRelated = curves } };
            map.zombieBasePrefab = Resources.Load<GameObject>("Prefabs/Conquest/ZombieBase");
            map.levelPassedPrefab = Resources.Load<LevelStarter>("Prefabs/Conquest/LevelPassed");
            map.levelUnfinishedPrefab = Resources.Load<LevelStarter>("Prefabs/Conquest/LevelUnfinished");
            map.bossPassedPrefab = Resources.Load<LevelStarter>("Prefabs/Conquest/BossPassed");
            map.bossUnfinishedPrefab = Resources.Load<LevelStarter>("Prefabs/Conquest/BossUnfinished");
            map.rewardPrefab = Resources.Load<LooseRewardController>("Prefabs/Conquest/Reward");
            map.pathAvailableDotPrefab = Resources.Load<GameObject>("Prefabs/Conquest/PathDotAvailable");
            map.pathUnavailableDotPrefab = Resources.Load<GameObject>("Prefabs/Conquest/PathDotUnavailable");
            map.pathDotDistance = 1f;
            map.dotsContainer = dots;
            // Built under the same canvas and hidden; its close button hides it again.
            map.rewardBoxConquest = RewardBoxConquest(canvas.transform);
            // The button is tied to the MapBuilder and the method name Exit.
            Btn("ExitBtn", canvas.transform, map, "Exit");
            DeveloperPanel(canvas.transform);
        }

        /// <summary>A point of the map: the zombie base, a level, or the map reward of a level.</summary>
        static BezierCurveDetail Curve(bool startingPoint, LevelData level, LevelData rewardOf)
        {
            var curve = new BezierCurveDetail();
            // Every point gets a LooseReward, even the base and the level points; only reward
            // points set its levelRelated, and the others leave it null.
            Set(curve, "startingPoint", startingPoint);
            Set(curve, "levelRelated", level);
            Set(curve, "reward", new LooseReward { levelRelated = rewardOf });
            return curve;
        }

        /// <summary>The box that shows a claimed map reward, hidden until then.</summary>
        static RewardBoxConquest RewardBoxConquest(Transform canvas)
        {
            GameObject box = Img("RewardBox", canvas, "reward_box", false).gameObject;
            RewardBoxConquest rewardBox = box.AddComponent<RewardBoxConquest>();
            Set(rewardBox, "prizesContainer", Ui("Prizes", box.transform).transform);
            Set(rewardBox, "resourcePrizePrefab", Resources.Load<ResourcePrizeController>("Prefabs/Conquest/ResourcePrize"));
            Set(rewardBox, "entityPrizePrefab", Resources.Load<EntityPrizeController>("Prefabs/Conquest/EntityPrize"));
            Btn("CloseBtn", box.transform, rewardBox, "Hide");
            return rewardBox;
        }

        /// <summary>The developer panel: a level to start, a unit level to unlock or lock.</summary>
        static void DeveloperPanel(Transform canvas)
        {
            GameObject panel = Img("DeveloperPanel", canvas, "developer_panel").gameObject;
            DeveloperPanelController developer = panel.AddComponent<DeveloperPanelController>();
            Set(developer, "lvlDropdown", Dropdown("LvlDropdown", panel.transform));
            Set(developer, "improvementsDropdown", Dropdown("ImprovementsDropdown", panel.transform));
            // Each button names the controller method it calls on a click.
            Btn("GoToLvlBtn", panel.transform, developer, "GoToLvlClick");
            Btn("UnlockBtn", panel.transform, developer, "UnlockClick");
            Btn("LockBtn", panel.transform, developer, "LockClick");
        }

        /// <summary>
        /// Puts a dropdown on a background image that is also its target graphic, so Selectable's
        /// colour transitions tint it. A Label child is the caption, which shows the chosen
        /// option's text.
        /// </summary>
        static Dropdown Dropdown(string name, Transform parent)
        {
            Image image = Img(name, parent, "dropdown");
            Dropdown dropdown = image.gameObject.AddComponent<Dropdown>();
            dropdown.targetGraphic = image;
            dropdown.captionText = Label("Label", image.transform);
            return dropdown;
        }
    }
}
