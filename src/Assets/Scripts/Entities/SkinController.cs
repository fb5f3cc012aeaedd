/*
 * On Start, applies mainSkin by setting each listed part's sprite on the child bone found by its
 * BoneName.
 */
using General.Extensions;
using UnityEngine;

public class SkinController : MonoBehaviour
{
    public SkinData mainSkin;

    void Start()
    {
        if (mainSkin != null)
        {
            setSkin();
        }
    }

    private void setSkin()
    {
        Transform bodyPart;
        foreach (SkinData.SkinPart part in mainSkin.Parts)
        {
            bodyPart = transform.FindDeepChild(part.BoneName);
            // Parts without a matching bone are skipped.
            if (bodyPart != null)
            {
                bodyPart.GetComponent<SpriteRenderer>().sprite = part.spriteRef;
            }
        }
    }
}
