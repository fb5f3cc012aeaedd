using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static NotSoDead.Player.Build;
using Object = UnityEngine.Object;

namespace NotSoDead.Player
{
    /// <summary>MainMenu's school and workshop menus and the unit info panel: their contents, as the scene file holds them.</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Builds the school menu contents. The popup is made before the slots because every slot
        /// holds a reference to it.
        /// </summary>
        static void SchoolMenu(SchoolMenuController menu)
        {
            Transform m = menu.transform;
            Set(menu, "titleTxt", Label("Title", m));
            Set(menu, "boardTxt", Label("Board", m));
            // Only one class tab is made; the list still takes the tab type the controller
            // expects.
            var tab = new SchoolMenuController.ClassTab();
            Transform tabObj = Ui("Class01", m).transform;
            Set(tab, "normalTab", Label("Normal", tabObj));
            Set(tab, "selectedTab", Label("Selected", tabObj));
            Set(menu, "classesTabList", new List<SchoolMenuController.ClassTab> { tab });

            SchoolPopUpController popup = SchoolPopup(m);
            Transform slots = Ui("Slots", m).transform;
            foreach (string unit in new[] { "Zombie", "Runner", "Brute" })
            {
                // Each slot object is named after its unit and tied to the asset "Units/<name>". A
                // missing asset loads as null and leaves entityRelated empty.
                LearningStatusController slot = Prefab<LearningStatusController>("Prefabs/School/LearningStatus", slots, unit);
                Set(slot, "entityRelated", Resources.Load<EntityData>("Units/" + unit));
                Set(slot, "schoolPopup", popup);
            }

            // The older unit improvement panel: a toggle per available unit, its levels and its requirements.
            GameObject panel = Ui("UnitImprovements", m);
            panel.AddComponent<ToggleGroup>();
            UnitSelectedImprovementController selector = panel.AddComponent<UnitSelectedImprovementController>();
            selector.slotsContainer = Ui("Units", panel.transform).transform;
            // Only Zombie and Runner are offered here, while the slots above also hold Brute.
            selector.availableEntities = new List<EntityData> { Resources.Load<EntityData>("Units/Zombie"), Resources.Load<EntityData>("Units/Runner") };
            selector.slotUnitImprovementTogPrefab = Resources.Load<UnitImprovementToggleButton>("Prefabs/School/UnitImprovementToggle");
            UnitImprovementInfo info = panel.AddComponent<UnitImprovementInfo>();
            info.currentLevelPanel = UnitParameters("Current", panel.transform);
            info.nextLevelPanel = UnitParameters("Next", panel.transform);
            UnitImprovementController improvement = panel.AddComponent<UnitImprovementController>();
            improvement.requirementsPanel = Ui("Requirements", panel.transform);
            improvement.progressPanel = Ui("Progress", panel.transform);
            improvement.noMoreImprovementsPanel = Label("NoMore", panel.transform, "MAX").gameObject;
            // Hidden until no further improvement is left.
            improvement.noMoreImprovementsPanel.SetActive(false);
        }

        static UnitImprovementInfo.UnitParametersByLevel UnitParameters(string name, Transform parent)
        {
            var parameters = new UnitImprovementInfo.UnitParametersByLevel();
            Transform t = Ui(name, parent).transform;
            // Each label is named after the field it fills, so the label "speedTxt" goes into
            // speedTxt.
            foreach (string f in new[] { "levelTxt", "speedTxt", "damageTxt", "lifeTxt", "rangeTxt", "aspdTxt" }) Set(parameters, f, Label(f, t));
            return parameters;
        }

        /// <summary>The level-up popup of the school menu (made once; the info panel's improve button opens it too).</summary>
        static SchoolPopUpController SchoolPopup(Transform schoolMenu)
        {
            // Both SchoolMenu and UnitInfo call this. Returning an existing "SchoolPopup" child
            // keeps a single popup shared by both.
            Transform made = schoolMenu.Find("SchoolPopup");
            if (made != null) return made.GetComponent<SchoolPopUpController>();
            // The mask is a hidden sibling of the popup, placed under the same school menu.
            GameObject mask = Img("PopupMask", schoolMenu, "popup_mask", false).gameObject;
            Transform t = Ui("SchoolPopup", schoolMenu, false).transform;
            SchoolPopUpController popup = t.gameObject.AddComponent<SchoolPopUpController>();
            Set(popup, "popupMask", mask);
            foreach (string f in new[] { "titleText", "levelFromTxt", "levelToTxt", "hpFromTxt", "hpToTxt" }) Set(popup, f, Label(f, t));
            Set(popup, "icon", Img("Icon", t));
            Set(popup, "iconRefRectTransform", Img("IconRef", t, "unit_icon").rectTransform);
            foreach (string stat in new[] { "speed", "damage", "aspd" })
            {
                GameObject container = Ui(stat, t);
                Transform dots = Ui("Dots", container.transform).transform;
                // Ten level dots are made from the prefab for each of speed, damage and aspd.
                for (int i = 0; i < 10; i++) Prefab<LevelDotController>("Prefabs/School/LevelDot", dots, "LevelDot");
                Set(popup, stat + "Container", container);
                Set(popup, stat + "DotContainer", dots);
            }
            Button study = Btn("StudyBtn", t, popup, "Study");
            Set(popup, "updateBtn", study);
            Set(popup, "studyBtnText", Label("Text", study.transform));
            Btn("InfoBtn", t, popup, "GetInfo");
            Btn("CloseBtn", t, popup, "Close");
            // Throws if no active object named "Canvas Messages" exists yet, because Find then
            // returns null.
            Set(popup, "messageCanvas", GameObject.Find("Canvas Messages").GetComponent<Canvas>());
            Set(popup, "resourcesContainer", ResourceTiles(t));
            return popup;
        }

        /// <summary>A cost tile per resource, as the popups hold them.</summary>
        static RectTransform ResourceTiles(Transform parent)
        {
            // Relies on Ui giving the object a RectTransform; the cast throws otherwise.
            var container = (RectTransform)Ui("Resources", parent).transform;
            foreach (string resource in new[] { "Glug", "Bones", "Brains" })
                Set(Prefab<ResourceForWorkshopController>("Prefabs/School/ResourceTile", container, resource), "resourceRelated", Resources.Load<Resource>("GameResources/" + resource));
            return container;
        }

        /// <summary>The unit info popup: its texts, attribute containers and element sprites.</summary>
        static void UnitInfo(UnitInfoController info)
        {
            Transform t = info.transform;
            Set(info, "mask", Img("Mask", t, "popup_mask").gameObject);
            foreach (string f in new[] { "nameTxt", "levelTxt", "hpTxt", "speedLblTxt", "damageLblTxt", "hitRateLblTxt", "friendlyFireLblTxt", "friendlyFireNoTxt",
                "counterAttackTxt", "counterAttackNoTxt", "rangeLblTxt", "rangeNoTxt", "areaLblTxt", "areaNoTxt", "specialPowerTxt", "aboutTitleTxt", "aboutTxt" })
                Set(info, f, Label(f, t));
            foreach (string f in new[] { "speedContainer", "damageContainer", "hitRateContainer" }) Set(info, f, Ui(f, t));
            Set(info, "cellPrefab", Resources.Load<AttributeCell>("Prefabs/School/AttributeCell"));
            Set(info, "elementImg", Img("Element", t));
            var elements = new SlotUnitCreated.BackgroundTypes();
            // Field names match the element names, so "fire" gets the sprite "element_fire".
            foreach (string f in new[] { "fire", "ice", "lightning" }) Set(elements, f, EngineDriver.Placeholder("element_" + f));
            Set(info, "elementSprites", elements);
            Set(info, "attackTypeImg", Img("AttackType", t));
            // This fills meleeAttackSprite, rangeAttackSprite and explosiveAttackSprite.
            foreach (string f in new[] { "melee", "range", "explosive" }) Set(info, f + "AttackSprite", EngineDriver.Placeholder("attack_" + f));
            Set(info, "positiveColor", Color.green);
            Set(info, "negativeColor", Color.red);
            Set(info, "zombiePreviewContainer", Ui("ZombiePreview", t).transform);
            Set(info, "improveBtn", Btn("ImproveBtn", t, info, "OnImproveUnitClick"));
            Btn("CloseBtn", t, info, "Close");
            // t.parent is the canvas. Find returns null if the school menu is not there, and
            // SchoolPopup would then throw.
            Set(info, "schoolPopUp", SchoolPopup(t.parent.Find("SchoolMenu")));
        }

        static void WorkshopMenu(MenuController menu)
        {
            Transform m = menu.transform;
            GameObject mask = Img("PopupMask", m, "popup_mask", false).gameObject;
            Transform p = Ui("WorkshopPopup", m, false).transform;
            WorkshopPopupController popup = p.gameObject.AddComponent<WorkshopPopupController>();
            Set(popup, "popupMask", mask);
            Set(popup, "iconImg", Img("Icon", p));
            Set(popup, "titleTxt", Label("Title", p));
            Set(popup, "updateTxt", Label("Text", Btn("BuyBtn", p, popup, "OnBuy").transform));
            Btn("CloseBtn", p, popup, "Close");
            Set(popup, "resourcesContainer", ResourceTiles(p));

            Transform items = Ui("Improvements", m).transform;
            // One workshop item is made per enum value except None, so a new enum value adds an
            // item here too.
            foreach (GeneralImprovementType type in Enum.GetValues(typeof(GeneralImprovementType)))
                if (type != GeneralImprovementType.None)
                {
                    WorkshopImprovementController item = Prefab<WorkshopImprovementController>("Prefabs/School/WorkshopImprovement", items, type.ToString());
                    Set(item, "type", type);
                    Set(item, "workshopPopupController", popup);
                }

            // The older general improvement panel: a toggle per improvement, its level and description, its progress.
            GameObject panel = Ui("GeneralImprovements", m);
            GeneralImprovementController controller = panel.AddComponent<GeneralImprovementController>();
            controller.investPanel = Ui("InvestPanel", panel.transform).transform;
            // Starts hidden.
            controller.progressPanel = Ui("Progress", panel.transform, false);
            controller.secondsLeftTxt = Label("SecondsLeft", controller.progressPanel.transform);
            controller.progressBarFill = Img("Fill", controller.progressPanel.transform, "progress_fill");
            controller.noMoreImprovementsPanel = Label("NoMore", panel.transform, "MAX").gameObject;
            controller.noMoreImprovementsPanel.SetActive(false);
            controller.investUnitPanelPrefab = Resources.Load<InvestUnitPanel>("Prefabs/School/InvestUnitPanel");
            GeneralImprovementInfo info = panel.AddComponent<GeneralImprovementInfo>();
            info.generalImprovementPanel = Ui("Info", panel.transform);
            info.levelTxt = Label("Level", info.generalImprovementPanel.transform);
            info.descriptionTxt = Label("Description", info.generalImprovementPanel.transform);
            ToggleGroup group = panel.AddComponent<ToggleGroup>();
            Transform toggles = Ui("Toggles", panel.transform).transform;
            // Only these four improvements get toggles, unlike the item list above, which covers
            // every value but None.
            foreach (GeneralImprovementType type in new[] { GeneralImprovementType.Autoloot, GeneralImprovementType.BreedingLimitLevel,
                GeneralImprovementType.UnitLimitLevel, GeneralImprovementType.SlotAmountBreeding })
            {
                Toggle toggle = Img(type.ToString(), toggles, "toggle").gameObject.AddComponent<Toggle>();
                // The shared ToggleGroup keeps at most one of these toggles on at a time.
                toggle.group = group;
                GeneralImprovementToggleButton button = toggle.gameObject.AddComponent<GeneralImprovementToggleButton>();
                button.improvementRelated = type;
                Listen(toggle.onValueChanged, button, "OnToggle");
            }
            UnitRequirementController requirement = Ui("UnitRequirement", panel.transform).AddComponent<UnitRequirementController>();
            Set(requirement, "entityImg", Img("Unit", requirement.transform));
            Set(requirement, "levelTxt", Label("Level", requirement.transform));
            Set(requirement, "levelContainer", requirement.transform);
        }
    }
}
