/*
 * Passes a UI toggle switching on to the scene's GeneralImprovementController, selecting this
 * button's type; switching off does nothing.
 */
using UnityEngine;

public class GeneralImprovementToggleButton : MonoBehaviour {
    
    public GeneralImprovementType improvementRelated;
    private GeneralImprovementController controller;
	// Use this for initialization
	void Start () {
        // Looked up once at Start; the first GeneralImprovementController found is used.
        controller = FindObjectOfType<GeneralImprovementController>();
	}
	
	public void OnToggle(bool toggle) {
        if (toggle) {
            controller.selectImprovement(improvementRelated);
        }
    }
}
