/*
 * Switches between two MenuControllers, either instantly or with a zoom-and-fade. Both paths
 * deactivate the source menu, call its OnTransitionFrom with the target, activate the target and
 * call its OnTransitionTo with the source; that call lets the target menu repoint its back button
 * and set its music parameter. When fixedDirection is true, the FromGO and ToGO setters ignore new
 * values, so other menus can only redirect buttons that are not fixed. The animated path uses
 * DOTween for the scale and colour changes.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TransitionBtn : MonoBehaviour
{
    /// <summary>
    /// Si es una dirección fija No se puede asignar el objeto desde el que se viene ni hacia el que se va mediante las propiedades.
    /// </summary>
    [SerializeField]
    bool fixedDirection = true;
    [SerializeField]
    TransitionType transitionType = TransitionType.FROM_ENLARGE_TO_REDUCE;
    [SerializeField]
    float transitionDuration = .6f;
    [SerializeField]
    MenuController fromGO;
    [SerializeField]
    MenuController toGO;

    public MenuController FromGO
    {
        get
        {
            return fromGO;
        }
        set
        {
            // While the direction is fixed, the assignment is ignored without any error.
            if (!fixedDirection)
                fromGO = value;
        }
    }
    public MenuController ToGO
    {
        get
        {
            return toGO;
        }
        set
        {
            if (!fixedDirection)
                toGO = value;
        }
    }

    public void Transition()
    {
        // Transition types other than these two cases do nothing.
        switch (transitionType)
        {
            case TransitionType.SIMPLE_TRANSITION:
                SimpleTransition();
                break;
            case TransitionType.FROM_ENLARGE_TO_REDUCE:
                FromEnlargeToReduceTransition();
                break;
        }
    }

    private void SimpleTransition()
    {
        fromGO.gameObject.SetActive(false);
        fromGO.OnTransitionFrom(ToGO);
        toGO.gameObject.SetActive(true);
        toGO.OnTransitionTo(FromGO);
    }

    private void FromEnlargeToReduceTransition()
    {
        Image img;
        Text txt;

        List<Transform> childsFrom = fromGO.transform.getAllChildren(true);
        List<Transform> childsTo = toGO.transform.getAllChildren(true);
        // The menu's own transform is added so that an Image or Text on the menu root fades as
        // well.
        childsFrom.Add(fromGO.transform);
        childsTo.Add(toGO.transform);

        fromGO.OnTransitionFrom(ToGO);

        // Deactivation waits for OnComplete so the outgoing menu stays visible while it grows to
        // double size and fades.
        fromGO.transform
            .DOScale(new Vector3(2, 2, 1), transitionDuration)
            .OnComplete(delegate
            {
                fromGO.gameObject.SetActive(false);
            });

        foreach (Transform tf in childsFrom)
        {
            img = tf.GetComponent<Image>();
            if (img != null)
            {
                // Only fully opaque images fade out, so partly transparent images keep their
                // alpha. Texts fade whatever their alpha.
                if (img.color.a == 1f)
                {
                    img.DOColor(new Color(img.color.r, img.color.g, img.color.b, 0), transitionDuration);
                }
            }

            txt = tf.GetComponent<Text>();
            if (txt != null)
            {
                txt.DOColor(new Color(txt.color.r, txt.color.g, txt.color.b, 0), transitionDuration);
            }
        }

        toGO.gameObject.SetActive(true);
        // The incoming menu starts at the scale the outgoing one grows to, then shrinks to normal
        // size over the same duration.
        toGO.transform.localScale = new Vector3(2, 2, 1);

        toGO.OnTransitionTo(FromGO);
        toGO.transform
            .DOScale(new Vector3(1, 1, 1), transitionDuration)
            .OnComplete(delegate
            {

            });

        foreach (Transform tf in childsTo)
        {
            img = tf.GetComponent<Image>();
            if (img != null)
            {
                // Images at alpha 0 are included so that those left invisible by an earlier
                // fade-out come back fully opaque. An image at 0.5 is left as it is.
                if (img.color.a == 1f || img.color.a == 0)
                {
                    img.color = new Color(img.color.r, img.color.g, img.color.b, 0);
                    img.DOColor(new Color(img.color.r, img.color.g, img.color.b, 1), transitionDuration);
                }
            }

            txt = tf.GetComponent<Text>();
            if (txt != null)
            {
                // Texts are always reset to transparent and faded up to full opacity, whatever
                // alpha they had before.
                txt.color = new Color(txt.color.r, txt.color.g, txt.color.b, 0);
                txt.DOColor(new Color(txt.color.r, txt.color.g, txt.color.b, 1), transitionDuration);
            }
        }
    }
}
