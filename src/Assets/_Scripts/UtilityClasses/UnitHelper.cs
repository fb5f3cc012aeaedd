using UnityEngine;

/*
  Helper autocontenido de forma muy poco eficiente, necesita ser editado siempre que se crean tipos de entities nuevas
 */

public class UnitHelper
{

    /*
     * Acepta un conjunto de argumentos que permite definir si guarda los valores construidos.
     */
    public static int getUnitsAmount(bool builded = true, bool building = false)
    {
        var inventory = UnitsInventory.getUnitsInventory();
        var amount = 0;
        if (builded)
        {
            var units = inventory.UnitDetails;
            foreach (UnitDetail u in units)
            {
                amount += u.Quantity;
            }
        }

        if (building)
        {
            var unitsB = inventory.UnitsBeingCreated;
            foreach (UnitCreation uc in unitsB)
            {
                amount += uc.Amount;
            }
        }

        return amount;
    }

    public static int getUnitsAmountOfType(EntityData entityData, bool builded = true, bool building = false)
    {
        var inventory = UnitsInventory.getUnitsInventory();
        var amount = 0;
        if (builded)
        {
            var units = inventory.UnitDetails;
            foreach (UnitDetail u in units)
            {
                if (u.EntityDataRelated == entityData)
                {
                    amount += u.Quantity;
                }
            }
        }

        if (building)
        {
            var unitsB = inventory.UnitsBeingCreated;
            foreach (UnitCreation uc in unitsB)
            {
                if (uc.EntityDataRelated == entityData)
                {
                    amount += uc.Amount;
                }
            }
        }

        return amount;
    }
}
