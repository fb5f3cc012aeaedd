using System.Collections.Generic;
using UnityEngine;

public class BossPowersController : MonoBehaviour {
    public GameObject container;
    public List<BossPowerButton> powerButtons;
    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}

    public void Show()
    {
        container.SetActive(true);
    }

    public void Hide()
    {
        container.SetActive(false);
    }
}
