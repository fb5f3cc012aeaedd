/*
 * Assembles the level scene in code: the managers, a board of five tiled lines, several canvases
 * and the panels a level uses. Objects are linked by assigning controller members named as
 * strings. Game is the entry point, and it calls each builder so that a result is ready before it
 * is handed on. The board's lines go to the tutorial, the gameplay GUI and LevelLoading. The
 * tutorial is finished by GameplayGui. The level-data and finished-game controllers end up in both
 * LevelLoading and GameManager. Board positions follow from the constants below and are in world
 * units.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static NotSoDead.Player.Build;

namespace NotSoDead.Player
{
    public static partial class Scenes
    {
        /// <summary>
        /// Each line has ten playable tiles plus a tile 0, so it holds eleven FloorTiles.
        /// </summary>
        const int Lines = 5, TilesPerLine = 10;
        /// <summary>
        /// CellSize is a tile's side and the spacing between lines. Tan30 sets how far left each
        /// higher line shifts, which makes the board slant.
        /// </summary>
        const float CellSize = 1.4f, Tan30 = 0.54f;

        /// <summary>
        /// The level: the board (five lines of tiles), the level's loading and managers, the units-to-send panel,
        /// the objectives panel, the tutorial, the gameplay GUI (deploy slots and line buttons) and the end panels.
        /// Objects that are found with FindObjectOfType are active at load; GameManager comes before UnitsToSendController.
        /// </summary>
        static void Game()
        {
            Camera();
            EventSystem();
            Canvas("Canvas Messages");

            // GameManager and TimeEventsManager share one object.
            GameObject managers = Obj("GameManager");
            GameManager gameManager = managers.AddComponent<GameManager>();
            managers.AddComponent<TimeEventsManager>();
            GameObjectivesController objectives = Obj("GameObjectivesController").AddComponent<GameObjectivesController>();
            LevelLoading loading = Obj("LevelLoading").AddComponent<LevelLoading>();
            Obj("EntitiesPositionController").AddComponent<EntitiesPositionController>();
            // The board comes first because the tutorial, the gameplay GUI and LevelLoading all
            // take its lines.
            List<Line> lines = Board();
            // This canvas must exist before GameplayGui, which puts the cell buttons' parent under
            // it.
            Canvas background = Canvas("Canvas Background");

            Canvas canvas = Canvas("Canvas");
            Transform healthBars = Ui("HealthBars", canvas.transform).transform;
            GameObject screenMask = Img("ScreenMask", canvas.transform, "mask", false).gameObject;
            LevelDataController levelData = LevelDataPanel(canvas, objectives);
            FinishedGameController finished = FinishedGamePanel(canvas, objectives, gameManager);
            // The tutorial is built before GameplayGui, because GameplayGui writes the slot masks,
            // line masks and line buttons into it.
            TutorialController tutorial = TutorialPanel(canvas, lines);
            // The deploy controller comes back through the out parameter so GameManager can
            // receive it as slotsController below.
            GameObject gameplay = GameplayGui(lines, tutorial, background, out SlotsDeployController deploy);
            // The gameplay root is handed over here, so UnitsToSendController holds the object
            // that shows the gameplay GUI.
            UnitsToSendPanel(canvas, gameplay);
            SendUnitsPopupPanel(canvas);

            Set(loading, "levelDataController", levelData);
            Set(loading, "finishedGameController", finished);
            Set(loading, "gameLines", lines);
            Set(loading, "multiLineTransform", Obj("MultiLineEnemies").transform);
            // Music event paths are plain strings, so the compiler cannot check them.
            Set(loading, "levelsEvent", "event:/Music/Levels");
            Set(loading, "bossEvent", "event:/Music/Boss");

            // The objectives GUI is added after the other panels, so its objects are later
            // siblings on the canvas and draw over them.
            ObjectivesGui(canvas, objectives);
            // Boss powers go under the gameplay GUI root, so they stay hidden while that canvas is
            // inactive.
            BossPowers(gameplay.transform);
            Set(gameManager, "settingsScreen", SettingsPanel(canvas, gameManager));
            Set(gameManager, "screenMask", screenMask);
            Set(gameManager, "gameMask", Obj("GameMask", null, false));
            // Transform.Find with a plain name looks only at direct children. MissionToggle must
            // therefore stay a direct child of the LevelData object, where LevelDataPanel creates
            // it.
            Set(gameManager, "missionTgl", levelData.transform.Find("MissionToggle").GetComponent<Toggle>());
            Set(gameManager, "healthBarPrefabZombies", Resources.Load<GameObject>("HealthBars/Zombie"));
            Set(gameManager, "healthBarPrefabHumans", Resources.Load<GameObject>("HealthBars/Human"));
            Set(gameManager, "mainCanvas", canvas);
            Set(gameManager, "healthBarsContainer", healthBars);
            Set(gameManager, "finishedGameController", finished);
            Set(gameManager, "objectivesController", objectives);
            Set(gameManager, "slotsController", deploy);
            Set(gameManager, "flashImg", Img("Flash", canvas.transform, "flash", false));
            Set(gameManager, "zombieDroppedInGamePrefab", Resources.Load<ZombieDroppedInGame>("ZombieDropped"));
            Set(gameManager, "firstTimeRewardPrefab", Resources.Load<RewardBox>("Prefabs/Game/RewardBox"));
            // Both reward fields load the same RewardBox asset path.
            Set(gameManager, "rewardPrefab", Resources.Load<RewardBox>("Prefabs/Game/RewardBox"));
            Set(gameManager, "guiEvent", "event:/SFX/GUI");
            // The speed toggle also sits under the gameplay root. Its value changes call
            // speedChange on the GameManager, which also keeps the toggle itself.
            Toggle speed = Ui("SpeedToggle", gameplay.transform).AddComponent<Toggle>();
            Listen(speed.onValueChanged, gameManager, "speedChange");
            Set(gameManager, "speedToggle", speed);
        }

        /// <summary>Five lines (line 1 on top), each with tiles 0..10: tile 0 under the spawn point, tiles 1..10 the layout's cells.</summary>
        static List<Line> Board()
        {
            // All lines are parented under one Board object at the origin.
            Transform board = Obj("Board").transform;
            ZombieDropFlag flag = Resources.Load<ZombieDropFlag>("ZombieDropFlag");
            var lines = new List<Line>();
            for (int number = 1; number <= Lines; number++)
            {
                GameObject go = Obj("Line" + number, board);
                go.transform.position = new Vector3(0, CellSize * (3 - number));
                Line line = go.AddComponent<Line>();
                float firstCell = -5.5f - (Lines - number) * Tan30 * CellSize;
                Set(line, "lineNumber", number);
                // The spawn point is one cell left of tile 1, at the same x as tile 0.
                Set(line, "spawnPoint", Point("SpawnPoint", go.transform, firstCell - CellSize));
                Set(line, "endPointRight", Point("EndPointRight", go.transform, firstCell + TilesPerLine * CellSize - CellSize / 2));
                Set(line, "endPointLeft", Point("EndPointLeft", go.transform, firstCell - 2 * CellSize));
                // The inclusive bound makes tiles 0 to 10.
                for (int tileNumber = 0; tileNumber <= TilesPerLine; tileNumber++)
                {
                    GameObject tile = Obj("Tile" + tileNumber, go.transform);
                    tile.transform.localPosition = new Vector3(firstCell + (tileNumber - 1) * CellSize, 0);
                    tile.AddComponent<SpriteRenderer>();
                    // The collider covers exactly one cell, so neighbouring tiles touch but do not
                    // overlap.
                    tile.AddComponent<BoxCollider2D>().size = new Vector2(CellSize, CellSize);
                    GameObject marker = Obj("EffectMarker", tile.transform);
                    SpriteRenderer markerSprite = marker.AddComponent<SpriteRenderer>();
                    // The marker's renderer starts disabled, and the TileEffectMarker keeps a
                    // reference to it.
                    markerSprite.enabled = false;
                    TileEffectMarker effect = marker.AddComponent<TileEffectMarker>();
                    Set(effect, "sprite", markerSprite);
                    FloorTile floorTile = tile.AddComponent<FloorTile>();
                    Set(floorTile, "line", line);
                    Set(floorTile, "tileNumber", tileNumber);
                    Set(floorTile, "effectMarker", effect);
                    Set(floorTile, "flagPrefab", flag);
                    // The flag spawn point is half a cell above the tile's centre.
                    Set(floorTile, "flagSpawnPosition", Point("FlagSpawn", tile.transform, 0, CellSize / 2));
                    // Tiles are added in tileNumber order, so a tile's index in Tiles equals its
                    // tile number.
                    line.Tiles.Add(floorTile);
                }
                lines.Add(line);
            }
            return lines;
        }

        /// <summary>
        /// Creates an empty child at a local position, used as a position marker on lines and
        /// tiles. The y value defaults to the parent's own height.
        /// </summary>
        static Transform Point(string name, Transform parent, float x, float y = 0)
        {
            Transform point = Obj(name, parent).transform;
            point.localPosition = new Vector3(x, y);
            return point;
        }

        /// <summary>
        /// Sets the local position and returns the same component, so placement can wrap a builder
        /// call inline.
        /// </summary>
        static T At<T>(T component, float x, float y) where T : Component
        {
            component.transform.localPosition = new Vector3(x, y);
            return component;
        }

        /// <summary>The level's objectives panel (LevelLoading turns its object on), with the mission toggle that shows or hides it.</summary>
        static LevelDataController LevelDataPanel(Canvas canvas, GameObjectivesController objectives)
        {
            GameObject go = Ui("LevelData", canvas.transform, false);
            LevelDataController controller = go.AddComponent<LevelDataController>();
            // The panel holds the level text, the objectives container and the hide button.
            GameObject panel = Img("ObjectivesPanel", go.transform, "panel", false).gameObject;
            Text levelText = Label("LevelDataText", panel.transform);
            Transform container = Ui("Objectives", panel.transform).transform;
            Button hide = Btn("HideObjectives", panel.transform, controller, "OnClick");
            // The toggle is a sibling of the panel, not its child, so turning the panel off leaves
            // the toggle active.
            Toggle mission = Img("MissionToggle", go.transform, "mission").gameObject.AddComponent<Toggle>();
            // The hide button and the mission toggle both call the controller's OnClick.
            Listen(mission.onValueChanged, controller, "OnClick");
            controller.objectivePrefab = Resources.Load<ObjectiveIndicator>("UI/ObjectiveIndicator");
            controller.objectivesController = objectives;
            Set(controller, "panel", panel);
            Set(controller, "levelDataTxt", levelText);
            Set(controller, "hideShowTgl", mission);
            Set(controller, "hideBtn", hide);
            Set(controller, "objectivesDescriptionContainer", container);
            // Four sprites: show and hide, each in a normal and a highlighted form.
            var config = new LevelDataController.ObjectivesButtonConfiguration
            {
                showNormal = EngineDriver.Placeholder("show"), showHighlighted = EngineDriver.Placeholder("show_hl"),
                hideNormal = EngineDriver.Placeholder("hide"), hideHighlighted = EngineDriver.Placeholder("hide_hl")
            };
            Set(controller, "objectivesButtonConfiguration", config);
            return controller;
        }

        /// <summary>Victory and defeat (their use comes with the end of a level).</summary>
        static FinishedGameController FinishedGamePanel(Canvas canvas, GameObjectivesController objectives, GameManager gameManager)
        {
            GameObject go = Ui("FinishedGame", canvas.transform);
            FinishedGameController controller = go.AddComponent<FinishedGameController>();
            // Every result widget below lives under FinishedPanel, and that object itself is
            // stored as ownerCanvas.
            GameObject owner = Ui("FinishedPanel", go.transform, false);
            controller.objectivesController = objectives;
            Set(controller, "levelDataTxt", Label("LevelDataText", owner.transform));
            Set(controller, "resourcesGainedTxt", Label("ResourcesGained", owner.transform));
            Set(controller, "objectivesTitleTxt", Label("ObjectivesTitle", owner.transform));
            Set(controller, "resourcesNotUsedTxt", Label("ResourcesNotUsed", owner.transform));
            Set(controller, "ownerCanvas", owner);
            Set(controller, "victoryBackgroundImg", Img("VictoryBackground", owner.transform, "victory_bg"));
            Set(controller, "defeatBackgroundImg", Img("DefeatBackground", owner.transform, "defeat_bg"));
            Set(controller, "victoryContainerImg", Img("Victory", owner.transform, "victory").gameObject);
            Set(controller, "defeatContainerImg", Img("Defeat", owner.transform, "defeat").gameObject);
            // Exit, retry and next level call GameManager methods, not the finished-game
            // controller's own.
            Set(controller, "exitBtn", Btn("Exit", owner.transform, gameManager, "ExitGame"));
            Set(controller, "retryBtn", Btn("Retry", owner.transform, gameManager, "RetryGame"));
            Set(controller, "nextLevelBtn", Btn("NextLevel", owner.transform, gameManager, "GoToNextLevel"));
            // The controller gets only this empty object's RectTransform, as a position for the
            // retry button on defeat.
            Set(controller, "defeatRetryBtnPosition", Ui("DefeatRetryPosition", owner.transform).GetComponent<RectTransform>());
            Transform stars = Ui("Stars", owner.transform).transform;
            var indicators = new List<ObjectiveIndicator>();
            // Three stars, Star1 to Star3, are instances of the same ObjectiveIndicator prefab
            // used for objective rows.
            for (int i = 1; i <= 3; i++)
            {
                ObjectiveIndicator star = Object.Instantiate(Resources.Load<ObjectiveIndicator>("UI/ObjectiveIndicator"), stars);
                star.name = "Star" + i;
                indicators.Add(star);
            }
            Set(controller, "indicators", indicators);
            Transform resources = Ui("Resources", owner.transform).transform;
            var displays = new List<ResourceDisplay>();
            // These are the same three resource names the breeding popup uses. Each name gets one
            // display with an icon, an empty image and an amount label.
            foreach (string name in new[] { "Glug", "Bones", "Brains" })
            {
                ResourceDisplay display = Ui(name, resources).AddComponent<ResourceDisplay>();
                Set(display, "resourceIconImg", Img("Icon", display.transform));
                Set(display, "resourceEmptyImg", Img("Empty", display.transform));
                Set(display, "amountTxt", Label("Amount", display.transform));
                // Each display is tied to its Resource asset through a ResourceDetail built with
                // 0.
                Set(display, "resourceAssociated", new ResourceDetail(Resources.Load<Resource>("GameResources/" + name), 0));
                displays.Add(display);
            }
            Set(controller, "resourcesDisplay", displays);
            Set(controller, "objectivePrefab", Resources.Load<ObjectiveIndicator>("UI/ObjectiveIndicator"));
            Set(controller, "objectivesDescriptionContainer", Ui("Objectives", owner.transform).transform);
            return controller;
        }

        /// <summary>The first level's tutorial: choose a slot, then a line; the line buttons get their masks in the gameplay GUI.</summary>
        static TutorialController TutorialPanel(Canvas canvas, List<Line> lines)
        {
            GameObject go = Ui("Tutorial", canvas.transform);
            TutorialController tutorial = go.AddComponent<TutorialController>();
            GameObject step1 = Img("Step1Mask", go.transform, "tutorial_mask", false).gameObject;
            Set(tutorial, "step1BackgroundMask", step1);
            Set(tutorial, "stepIndicator", Label("StepIndicator", step1.transform));
            // Step 1 has a single raycast blocker over the lines.
            Set(tutorial, "step1RaycastBlockers", new[] { Img("LinesBlocker", go.transform, "blocker", false).gameObject });
            Set(tutorial, "step2BackgroundMask", Img("Step2Mask", go.transform, "tutorial_mask", false).gameObject);
            // The tutorial takes arrays, so the list is copied here, in the same line order as the
            // board.
            Set(tutorial, "lines", lines.ToArray());
            return tutorial;
        }

        /// <summary>
        /// The gameplay GUI, off until the units are sent: six deploy slots (SlotsDeployController, slots scaled to the board) and the
        /// line buttons; the cell buttons' parent is under "Canvas Background", whose raycaster EntityHover uses.
        /// </summary>
        static GameObject GameplayGui(List<Line> lines, TutorialController tutorial, Canvas background, out SlotsDeployController deploy)
        {
            Canvas canvas = Canvas("GameplayGUI");
            // The whole canvas starts inactive. That includes the boss powers and the speed toggle
            // that Game adds under it later.
            canvas.gameObject.SetActive(false);
            GameObject slotsGo = Ui("SlotsDeploy", canvas.transform);
            deploy = slotsGo.AddComponent<SlotsDeployController>();
            SlotDeploy prefab = Resources.Load<SlotDeploy>("UI/SlotDeploy");
            ToggleGroup group = slotsGo.AddComponent<ToggleGroup>();
            // With switch-off allowed, all six slots may be off at once. Without it, the group
            // keeps one slot on once any slot has been chosen.
            group.allowSwitchOff = true;
            var slotMasks = new List<TutorialButtonMask>();
            for (int i = 0; i < 6; i++)
            {
                // Worked: the slots sit at x -7.5 and y 3, 1.8, 0.6, -0.6, -1.8 and -3.0.
                SlotDeploy slot = At(Object.Instantiate(prefab, slotsGo.transform), -7.5f, 3 - i * 1.2f);
                slot.name = "SlotDeploy" + (i + 1);
                slot.GetComponent<Toggle>().group = group;
                // The scale is 1 / 80 = 0.0125 on each axis.
                slot.transform.localScale = Vector3.one / 80f;
                Set(slot, "controller", deploy);
                Set(slot, "lineCanvas", canvas);
                // The path must exist in the SlotDeploy prefab. Otherwise Find returns null and
                // GetComponent throws.
                slotMasks.Add(slot.transform.Find("SlotContainer/Background/TutorialMask").GetComponent<TutorialButtonMask>());
            }

            GameObject lineBtnsParent = Ui("LineButtons", canvas.transform);
            var buttons = new List<Button>();
            var lineButtons = new List<LineButton>();
            var lineMasks = new List<TutorialButtonMask>();
            foreach (Line line in lines)
            {
                Button button = At(Btn("LineButton" + line.LineNumber, lineBtnsParent.transform), 0, line.transform.position.y);
                // The button is 10 × 1.4 = 14 wide and 1.4 high, the span of ten tiles.
                button.GetComponent<RectTransform>().sizeDelta = new Vector2(TilesPerLine * CellSize, CellSize);
                // The 2D collider matches the button's rect size.
                button.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(TilesPerLine * CellSize, CellSize);
                LineButton lineButton = button.gameObject.AddComponent<LineButton>();
                Set(lineButton, "slotDeplotController", deploy);
                lineButton.line = line;
                // Each line button gets a masked child; these masks become the tutorial's step-2
                // masks, in line order.
                GameObject mask = Ui("TutorialMask", button.transform, false);
                mask.AddComponent<Mask>();
                mask.AddComponent<Image>();
                lineMasks.Add(mask.AddComponent<TutorialButtonMask>());
                buttons.Add(button);
                lineButtons.Add(lineButton);
            }

            deploy.indicatorPrefab = Resources.Load<ClickThisIndicator>("UI/ClickThisIndicator");
            Set(deploy, "cellBtnPrefab", Resources.Load<CellButton>("UI/CellButton"));
            Set(deploy, "lineBtnsParent", lineBtnsParent);
            // The cell buttons' parent goes under the background canvas, not under GameplayGUI, so
            // it is not hidden along with the gameplay canvas.
            Set(deploy, "cellBtnsParent", Ui("CellButtons", background.transform, false));
            Set(deploy, "lineBtns", buttons);
            Set(deploy, "linesInGameplay", lineButtons);
            // The cell button list starts empty.
            Set(deploy, "cellsBtns", new List<CellButton>());

            // The tutorial receives the six slot masks, then the line masks and line buttons in
            // board order.
            Set(tutorial, "slotBtnMasks", slotMasks.ToArray());
            Set(tutorial, "step2BtnMasks", lineMasks.ToArray());
            Set(tutorial, "lineButtons", buttons.ToArray());
            return canvas.gameObject;
        }

        /// <summary>
        /// The level's progress on screen: the time left of a DESTROY_BEFORE_TIME objective (RemainingTimeController, which
        /// hides its container until the enemies are loaded) and the progress indicators (counter and bar).
        /// </summary>
        static void ObjectivesGui(Canvas canvas, GameObjectivesController objectives)
        {
            // The remaining-time object sits 280 canvas units above the centre.
            RemainingTimeController time = At(Ui("RemainingTime", canvas.transform).transform, 0, 280).gameObject.AddComponent<RemainingTimeController>();
            GameObject container = Img("RemainingTimeContainer", time.transform, "clock").gameObject;
            Set(time, "remainingTimeContainer", container);
            Set(time, "remainingTimeTxt", Label("RemainingTimeText", container.transform));
            Set(time, "objectivesController", objectives);

            ProgressIndicatorCounter counter = Img("ProgressCounter", canvas.transform, "counter_bg").gameObject.AddComponent<ProgressIndicatorCounter>();
            Set(counter, "background", counter.GetComponent<Image>());
            Set(counter, "amountTxt", Label("Amount", counter.transform));
            Set(counter, "totalTxt", Label("Total", counter.transform));
            // Only the counter is assigned to the objectives controller here; the bar below is
            // built with its own progress image.
            objectives.progressIndicator = counter;
            ProgressIndicatorBar bar = Img("ProgressBar", canvas.transform, "bar_bg").gameObject.AddComponent<ProgressIndicatorBar>();
            Set(bar, "progress", Img("Progress", bar.transform, "bar"));
        }

        /// <summary>The boss powers bar: one power button whose click spends the power (usePower).</summary>
        static void BossPowers(Transform parent)
        {
            // The bar sits at (7.5, -4.5) under the gameplay root.
            BossPowersController powers = At(Ui("BossPowers", parent).transform, 7.5f, -4.5f).gameObject.AddComponent<BossPowersController>();
            powers.container = Ui("Container", powers.transform);
            Button button = Btn("BossPower1", powers.container.transform);
            // The button's rect is one unit square.
            button.GetComponent<RectTransform>().sizeDelta = Vector2.one;
            BossPowerButton power = button.gameObject.AddComponent<BossPowerButton>();
            Listen(button.onClick, power, "usePower");
            power.powerImage = button.GetComponent<Image>();
            power.powerSprite = EngineDriver.Placeholder("boss_power");
            power.emptySprite = EngineDriver.Placeholder("boss_power_empty");
            // The button starts out showing the full power sprite, not the empty one.
            power.powerImage.sprite = power.powerSprite;
            // The list holds this single button.
            powers.powerButtons = new List<BossPowerButton> { power };
        }

        /// <summary>
        /// The in-game settings panel that Escape opens (GameManager.OpenSettingPanel): the options texts (SettingsController),
        /// a resume button (Escape's own call) and the exit to the level selector.
        /// </summary>
        static GameObject SettingsPanel(Canvas canvas, GameManager gameManager)
        {
            GameObject go = Img("SettingsScreen", canvas.transform, "settings_panel", false).gameObject;
            SettingsController settings = go.AddComponent<SettingsController>();
            Set(settings, "optionsImg", Img("Options", go.transform));
            Set(settings, "musicTxt", Label("MusicText", go.transform));
            Set(settings, "soundTxt", Label("SoundText", go.transform));
            // Resume calls the same GameManager method as pressing Escape.
            Btn("Resume", go.transform, gameManager, "OnEscapePressed");
            Btn("Exit", go.transform, gameManager, "ExitGame");
            // Game stores the returned object as GameManager's settingsScreen.
            return go;
        }

        /// <summary>
        /// The units-to-send panel: the owned units (one SlotUnitCreatedDraggable each), six SlotSets, the weight, the
        /// objectives / humans tabs (wired to UpdateObjectives / UpdateHumans) and the go button.
        /// </summary>
        static void UnitsToSendPanel(Canvas canvas, GameObject gameplay)
        {
            GameObject go = Img("UnitsToSend", canvas.transform, "units_panel").gameObject;
            // The panel is 800 × 600. The offsets below, from -300 to 400 across and -250 to 250
            // down, are measured from its centre.
            go.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 600);
            UnitsToSendController controller = go.AddComponent<UnitsToSendController>();
            Set(controller, "titleTxt", At(Label("Title", go.transform, "UNITS TO SEND"), 0, 250));
            Set(controller, "zombiesTxt", At(Label("ZombiesTitle", go.transform, "Zombies"), -300, 200));
            Set(controller, "humansTxt", At(Label("HumansTitle", go.transform, "Humans"), 100, 200));
            // The member name misionTxt is spelled this way and must stay so to match the
            // controller.
            Set(controller, "misionTxt", At(Label("MissionTitle", go.transform, "Mission"), 200, 200));
            Set(controller, "rewardTxt", At(Label("RewardTitle", go.transform, "Reward"), 300, 200));
            Set(controller, "mainCanvas", canvas);
            GameObject weight = Ui("Weight", go.transform, false);
            Set(controller, "weightContainer", weight);
            Set(controller, "weightTxt", Label("WeightText", weight.transform));
            Set(controller, "levelDataTxt", At(Label("LevelDataText", go.transform), 0, 220));

            GameObject slotsGo = At(Ui("SlotsSet", go.transform).transform, 0, 0).gameObject;
            SlotsSetController slots = slotsGo.AddComponent<SlotsSetController>();
            SlotSet slotPrefab = Resources.Load<SlotSet>("UI/SlotSet");
            for (int i = 0; i < 6; i++)
            {
                // Worked: the six slots run across x -250, -150, -50, 50, 150 and 250.
                SlotSet slot = At(Object.Instantiate(slotPrefab, slotsGo.transform), -250 + i * 100, 0);
                slot.name = "Slot" + (i + 1);
                Set(slot, "controller", slots);
            }
            Set(controller, "slotsSetController", slots);

            Transform units = At(Ui("Units", go.transform).transform, 0, -150);
            SlotUnitCreatedDraggable unitPrefab = Resources.Load<SlotUnitCreatedDraggable>("UI/SlotUnitCreated");
            var unitSlots = new List<SlotUnitCreatedDraggable>();
            var kinds = new List<UnitsToSendController.UnitKindSet>();
            // This lists six unit kinds, three more than the breeding menu offers.
            string[] names = { "Zombie", "Runner", "Brute", "Jumper", "Skipper", "Spitter" };
            for (int i = 0; i < names.Length; i++)
            {
                EntityData entity = Resources.Load<EntityData>("Units/" + names[i]);
                // Worked: the unit slots sit at x -100 to 400, in steps of 100.
                SlotUnitCreatedDraggable unit = At(Object.Instantiate(unitPrefab, units), -100 + i * 100, 0);
                unit.name = "Unit" + names[i];
                unit.entityRelated = entity;
                Set(unit, "slotSetController", slots);
                unitSlots.Add(unit);
                // Each kind set holds one entity, so kinds and unit slots pair one to one in the
                // same order.
                var kind = new UnitsToSendController.UnitKindSet();
                Set(kind, "entities", new List<EntityData> { entity });
                kinds.Add(kind);
            }
            Set(controller, "slotsUnitCreated", unitSlots);
            Set(controller, "unitKindSets", kinds);

            Btn("ObjectivesTab", go.transform, controller, "UpdateObjectives");
            Btn("HumansTab", go.transform, controller, "UpdateHumans");
            Set(controller, "objectivesDescriptionContainer", At(Ui("ObjectivesList", go.transform).transform, 250, 100));
            Set(controller, "objectivePrefab", Resources.Load<ObjectiveIndicator>("UI/ObjectiveIndicator"));
            RewardPreview reward = At(Ui("RewardPreview", go.transform).transform, 300, 150).gameObject.AddComponent<RewardPreview>();
            Set(reward, "prizesContainer", Ui("Prizes", reward.transform).transform);
            Set(reward, "resourcePrizePrefab", Resources.Load<ResourcePrizeController>("UI/ResourcePrize"));
            Set(reward, "entityPrizePrefab", Resources.Load<EntityPrizeController>("UI/EntityPrize"));
            Set(controller, "rewardPreviewContainer", reward);
            Set(controller, "humanGrid", At(Ui("HumansGrid", go.transform).transform, 250, -100).gameObject.AddComponent<GridLayoutGroup>());
            Set(controller, "enemyPreviewPrefab", Resources.Load<EnemyPreviewController>("UI/EnemyPreview"));
            Set(controller, "breedBtn", Btn("Breed", go.transform).gameObject);
            Set(controller, "schoolBtn", Btn("School", go.transform).gameObject);
            Set(controller, "workshopBtn", Btn("Workshop", go.transform).gameObject);
            // Go calls the controller's GoToLevel and sits at the panel's bottom, at y -250.
            At(Btn("Go", go.transform, controller, "GoToLevel"), 0, -250);
            // The controller keeps the inactive gameplay root.
            Set(controller, "gameplayGUIGO", gameplay);
        }

        /// <summary>The popup through which units move between the owned units and the slots (it closes itself on Awake).</summary>
        static void SendUnitsPopupPanel(Canvas canvas)
        {
            GameObject go = Img("SendUnitsPopup", canvas.transform, "popup").gameObject;
            SendUnitsPopup popup = go.AddComponent<SendUnitsPopup>();
            Set(popup, "titleTxt", Label("Title", go.transform));
            Set(popup, "unitsToSendNroTxt", Label("Amount", go.transform));
            // Plus and minus are stored on the popup as well as wired to AddUnit and TakeUnit.
            // Send and close are only wired.
            Set(popup, "plusBtn", Btn("Plus", go.transform, popup, "AddUnit"));
            Set(popup, "minusBtn", Btn("Minus", go.transform, popup, "TakeUnit"));
            Btn("Send", go.transform, popup, "SendUnits");
            Btn("Close", go.transform, popup, "Close");
        }
    }
}
