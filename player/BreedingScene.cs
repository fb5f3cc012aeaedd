/*
 * Builds the main menu's breeding section at run time by creating UI objects under given parents
 * and filling controller members that are named by strings through the Build helpers. BreedingMenu
 * fills a BreedingMenuController with the new unit slots and the building list, then adds the
 * older list set and finally the popup with its mask. GlugAndResources is separate: it hangs the
 * glug machine under the start menu and the resource bars under a canvas. Unit and resource names
 * double as object names and as asset paths under Units/ and GameResources/, so the arrays must
 * match the asset names.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static NotSoDead.Player.Build;

namespace NotSoDead.Player
{
    /// <summary>MainMenu: the breeding menu's contents, the glug machine and the resource bars.</summary>
    public static partial class Scenes
    {
        /// <summary>
        /// Both breeding lists read this array, so adding a name adds a create slot to each of them
        /// and needs an EntityData at Units/&lt;name&gt;.
        /// </summary>
        static readonly string[] BreedingUnits = { "Zombie", "Runner", "Brute" };
        /// <summary>
        /// Each name becomes one cost row in the popup, linked to the Resource asset at
        /// GameResources/&lt;name&gt;.
        /// </summary>
        static readonly string[] BreedingResources = { "Glug", "Bones", "Brains" };
        const int BreedingSlots = 3;   // SlotAmountBreeding's highest level

        static void BreedingMenu(BreedingMenuController menu)
        {
            Transform t = menu.transform;
            Set(menu, "titleTxt", Label("Title", t));

            Transform units = Ui("Units", t).transform;
            // Each instance is named after its unit and pointed at that unit's EntityData.
            // Resources.Load returns null for a path with no asset, so a wrong name does not fail
            // on this line.
            foreach (string unit in BreedingUnits)
                Set(Prefab<SlotCreateUnit2>("Prefabs/Breeding/SlotCreateUnit2", units, unit), "entityRelated", Resources.Load<EntityData>("Units/" + unit));

            SlotBuildingController2 building = Ui("Building", t).AddComponent<SlotBuildingController2>();
            building.slotsContainer = Ui("Slots", building.transform).transform;
            // The bound is inclusive, so the loop makes Slot1, Slot2 and Slot3 under the slots
            // container.
            for (int i = 1; i <= BreedingSlots; i++) Prefab<SlotBuildingUnit2>("Prefabs/Breeding/SlotBuildingUnit2", building.slotsContainer, "Slot" + i);
            Set(menu, "slotBuildingController", building);

            // These lists are created before the mask and the popup. Those two are added later as
            // siblings, so they draw over the lists.
            OlderBreedingLists(t);

            GameObject mask = Img("PopupMask", t, "popup_mask", false).gameObject;
            // The popup is created after the mask, so it draws above it. The building controller
            // keeps the popup, and the popup keeps the mask.
            building.popup = BreedingPopup(t, mask);
        }

        static BreedingPopUpController BreedingPopup(Transform parent, GameObject mask)
        {
            GameObject go = Img("BreedingPopup", parent, "popup", false).gameObject;
            Transform t = go.transform;
            BreedingPopUpController popup = go.AddComponent<BreedingPopUpController>();
            Set(popup, "popupMask", mask);
            Set(popup, "titleTxt", Label("Title", t));
            Set(popup, "icon", Img("Icon", t));
            Set(popup, "iconRefRectTransform", Img("IconRef", t, "popup_icon_ref", false).rectTransform);
            // The Built and Max labels are children of this image, so moving or hiding it moves or
            // hides both counts.
            Image amount = Img("Amount", t, "breeding_amount");
            Set(popup, "amountBackgroundImg", amount);
            Set(popup, "builtTxt", Label("Built", amount.transform));
            Set(popup, "MaxTxt", Label("Max", amount.transform));
            Set(popup, "MaxBackgroundSprite", EngineDriver.Placeholder("breeding_amount_max"));
            Set(popup, "levelTxt", Label("Level", t));
            Set(popup, "hpTxt", Label("HP", t));
            Set(popup, "buildAmountTxt", Label("BuildAmount", t));
            Set(popup, "buildTimeTxt", Label("BuildTime", t));
            // Plus, minus, breed, info and close name popup methods as strings, so renaming one of
            // those methods is not caught at compile time.
            Set(popup, "plusBtn", Btn("PlusBtn", t, popup, "AddUnit"));
            Set(popup, "minusBtn", Btn("MinusBtn", t, popup, "TakeUnit"));
            Button breed = Btn("BreedBtn", t, popup, "Breed");
            Set(popup, "breedBtn", breed);
            Set(popup, "breedBtnTxt", Label("Text", breed.transform));
            Btn("InfoBtn", t, popup, "getInfo");
            Btn("CloseBtn", t, popup, "Close");

            RectTransform costs = (RectTransform)Ui("Resources", t).transform;
            foreach (string resource in BreedingResources)
                Set(Prefab<ResourceForBreedingController>("Prefabs/Breeding/ResourceForBreeding", costs, resource), "resourceRelated", Resources.Load<Resource>("GameResources/" + resource));
            Set(popup, "resourcesContainer", costs);
            Set(popup, "guiMaterial", Resources.Load<Material>("Prefabs/Breeding/GuiMaterial"));
            return popup;
        }

        /// <summary>The first breeding lists: create one unit at a time, the units being built, the units owned.</summary>
        static void OlderBreedingLists(Transform menu)
        {
            var entities = new List<EntityData>();
            foreach (string unit in BreedingUnits) entities.Add(Resources.Load<EntityData>("Units/" + unit));

            SlotCreateController create = Ui("CreateList", menu).AddComponent<SlotCreateController>();
            create.slotsContainer = create.transform;
            create.availableEntities = entities;
            // If no asset exists at the path, Resources.Load returns null and GetComponent then
            // throws. The same holds for the other two prefab loads below.
            create.slotCreateUnitPrefab = Resources.Load<GameObject>("Prefabs/Breeding/SlotCreateUnit").GetComponent<SlotCreateUnit>();

            SlotBuildingController building = Ui("BuildingList", menu).AddComponent<SlotBuildingController>();
            building.slotsContainer = Ui("Slots", building.transform).transform;
            building.slotBuildingUnitPrefab = Resources.Load<GameObject>("Prefabs/Breeding/SlotBuildingUnit").GetComponent<SlotBuildingUnit>();

            SlotCreatedController created = Ui("CreatedList", menu).AddComponent<SlotCreatedController>();
            created.maxUnitAmountText = Label("Limit", created.transform);
            created.slotsContainer = Ui("Slots", created.transform).transform;
            created.slotCreatedUnitPrefab = Resources.Load<GameObject>("Prefabs/Breeding/SlotUnitCreated").GetComponent<SlotUnitCreated>();
        }

        static void GlugAndResources(StartMenuController start, Transform canvas)
        {
            GlugMachineController glug = Ui("GlugMachine", start.transform).AddComponent<GlugMachineController>();
            Set(glug, "titleTxt", Label("Title", glug.transform));
            Image bar = Img("GlugBar", glug.transform, "glug_bar");
            Set(glug, "glugBar", bar.transform);
            Image filler = Img("Filler", bar.transform, "glug_filler");
            // Filled type lets the image's fill amount crop the sprite, which is how a partly full
            // glug bar can show.
            filler.type = Image.Type.Filled;
            Set(glug, "glugFiller", filler);
            Set(glug, "glugColor", new Color(0.4f, 0.9f, 0.2f, 1f));
            Btn("CollectBtn", glug.transform, glug, "RecollectGlug");

            // The resource bars hang from the given canvas, not from the start menu object that
            // holds the glug machine.
            ResourcesController bars = Ui("ResourcesBar", canvas).AddComponent<ResourcesController>();
            bars.resourcesContainer = bars.transform;
            bars.resourceInMMPrefab = Resources.Load<GameObject>("Prefabs/Breeding/ResourceInMM").GetComponent<ResourceInMM>();
        }
    }
}
