/*
 * Shows how much glug the shared glug creator holds, pulses the bar while it is full, and lets the
 * player collect it. Start takes the creator from the resources inventory, sets the localized
 * title and registers for language changes. Update recomputes the fill ratio every frame and
 * starts an endless yo-yo scale tween when the bar first reaches full. RecollectGlug empties the
 * creator, stops that tween, restores the bar's scale and pops a coloured message with the amount
 * collected.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class GlugMachineController : MonoBehaviour, LanguageManager.ILanguageChange, IMonoBehaviour
{
    [SerializeField]
    Text titleTxt;
    [SerializeField]
    Transform glugBar;
    [SerializeField]
    Image glugFiller;
    [SerializeField]
    Color glugColor;

    GlugCreator glugCreator;
    Tween filledTween;

    // Start is called before the first frame update
    void Start()
    {
        glugCreator = ResourcesInventory.getResourcesInventory().GlugCreator;
        OnLanguageChanged();
        LanguageManager.Instance.AddObserver(this);
    }

    // Update is called once per frame
    void Update()
    {
        glugFiller.fillAmount = (float)glugCreator.Amount / (float)glugCreator.MaxAmount;
        // The null check keeps a single pulse tween; the field stays set until RecollectGlug
        // clears it, so a full bar does not start a new tween each frame.
        if (glugFiller.fillAmount == 1 && filledTween == null)
        {
            filledTween = glugBar
                .DOScale(1.1f, .25f)
                .SetLoops(-1, LoopType.Yoyo)
                .SetEase(Ease.OutCubic);
        }
    }

    public void RecollectGlug()
    {
        // The amount is read before Recollect so the message can report how much was taken.
        int collected = glugCreator.Amount;
        if (collected < 1)
            return;

        glugCreator.Recollect();
        filledTween.Kill();
        // Killing the looping tween leaves the bar at whatever scale it had reached, so the scale
        // is set back to one.
        glugBar.localScale = Vector3.one;
        filledTween = null;

        Lang lang = LanguageManager.Instance.GetLang();

        // The localized text carries an "@1" placeholder that is replaced by the collected count,
        // for example 12.
        ShowMessage txt = ShowMessage.createMessage(lang.getString("GlugMachine_GlugCollected").Replace("@1", collected.ToString()), glugBar);
        txt.Text.color = glugColor;
    }

    public void OnLanguageChanged()
    {
        Lang lang = LanguageManager.Instance.GetLang();

        titleTxt.text = lang.getString("GlugMachine_Title");
    }

    public bool exists()
    {
        return this != null;
    }
}
