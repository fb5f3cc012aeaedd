/*
 * Ties a UI button to one board line and cell, and on click asks the slots deploy controller to
 * place a unit there.
 */
using UnityEngine;
using UnityEngine.UI;

public class CellButton : MonoBehaviour
{
    [SerializeField]
    private Line lineRef;
    [SerializeField]
    private int cellNro;
    [SerializeField]
    private Button button;
    private SlotsDeployController deployController;

    public Line LineRef { get { return lineRef; } }
    public int CellNro { get { return cellNro; } }
    public Button Button { get { return button; } }
    public SlotsDeployController DeployController { get { return deployController; } set { deployController = value; } }

    public void setCell(int line, int cell)
    {
        // Looks up the Line object from its number now, so later clicks use that stored reference.
        lineRef = Line.getLineByNumber(line);
        cellNro = cell;
    }

    /* DEPLOY TO WHICH LINE */
    public void OnDeploy() //deploy this unit to the line/cell
    {
        // DeployController must be assigned before a click, because it is called here with no null
        // check.
        deployController.deployUnitInCell(LineRef, CellNro);
    }
    public void setEnabled(bool enable = true)
    {
        button.interactable = enable;
    }

}
