/*
 * Runs the game-over screen. Start fills the description and survey button texts from the current
 * language. The other public methods are UI callbacks that open external pages or load the
 * MainMenu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverController : MonoBehaviour {
    [SerializeField]
    private Text descriptionTxt;

    [SerializeField]
    private Text surveyBtnTxt;

    [SerializeField]
    private Button backgroundBtn;

    void Start() {
        Lang lang = LanguageManager.Instance.GetLang();
        descriptionTxt.text = lang.getString("GameOver_Description");
        surveyBtnTxt.text = lang.getString("GameOver_Survey");
    }

    /// <summary>
    /// Called when the animation finishes, to make the background button clickable.
    /// </summary>
    public void OnAnimationFinished() {
        backgroundBtn.interactable = true;
    }

    public void GoToSurvey() {
        Application.OpenURL("https://survey.example/game-over");
    }

    public void GoToNotSoDeadPage() {
        Application.OpenURL("http://velraro.com/not-so-dead.html");
    }

    public void GoToMainMenu()
    {
        SceneManager.LoadScene("MainMenu");
    }
}
