/*
 * Shows a floating damage number taken from a shared pool. It is styled by hit strength and
 * element, animated with DOTween, and handed back to the pool when its horizontal tween ends.
 * Callers get an instance from GetNormalDamageInstance, set Entity, DmgPosition, Damage,
 * Effectiveness, DmgElement, StatusApplied and Bad, then call Initialize, which reads all of them.
 * Effectiveness picks the weak, normal or critical DamageMovementSetting for path, scale, color
 * and timing. The element either tints the text or shows a status icon.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;

public class DamagePopup : MonoBehaviour, IPoolObject
{
    /// <summary>
    /// Prefab loaded from Resources; while it is null, GetNormalDamageInstance treats the pool as
    /// not yet created.
    /// </summary>
    private static DamagePopup normalDamagePref;

    [SerializeField]
    private GameObject damageContainer;

    [SerializeField]
    private Image damageBackground;

    [SerializeField]
    private Text damageTxt;

    private string keyName = "NormalDamage";

    private int damage;

    private bool statusApplied;

    [SerializeField]
    private Entity entity;

    private Vector3 dmgPosition;

    private Element dmgElement;

    private short effectiveness;

    private bool bad;

    [SerializeField]
    private DamageMovementSetting weakDamageSetting;

    [SerializeField]
    private DamageMovementSetting normalDamageSetting;

    [SerializeField]
    private DamageMovementSetting criticalDamageSetting;

    [SerializeField]
    private DamagePopupElementSetting burningSetting;

    [SerializeField]
    private DamagePopupElementSetting frostSetting;

    [SerializeField]
    private DamagePopupElementSetting paralizedSetting;

    [SerializeField]
    private Color badColor;

    /// <summary>
    /// The first call loads the prefab and builds the "NormalDamage" pool with 150 entries. Every
    /// call, the first included, then takes an object from that pool, so this key must match the
    /// one Restore returns to.
    /// </summary>
    public static DamagePopup GetNormalDamageInstance()
    {
        if (normalDamagePref == null)
        {
            normalDamagePref = Resources.Load<DamagePopup>("DamagePopup");
            GeneralPool.Instance.createPool<DamagePopup>("NormalDamage", normalDamagePref, 150);
        }

        return GeneralPool.Instance.getObject<DamagePopup>("NormalDamage");
    }

    [Serializable]
    public class DamagePopupElementSetting
    {
        [SerializeField]
        private Element element;
        public Element Element
        {
            get { return element; }
        }

        [SerializeField]
        private Sprite stateImg;
        public Sprite StateImg
        {
            get { return stateImg; }
        }

        [SerializeField]
        private Color elementColor;
        public Color ElementColor
        {
            get { return elementColor; }
        }
    }

    /// <summary>
    /// Movement profile for one effectiveness level. For weak and normal hits, YDisplacement sets
    /// the first rise above the entity and YDisplacement2 the final height; critical hits add both
    /// to the final height. XDisplacement is doubled for the sideways drift, and the scale runs
    /// from StartScale to EndScale.
    /// </summary>
    [Serializable]
    public class DamageMovementSetting
    {
        [SerializeField]
        private float xDisplacement = 1;

        public float XDisplacement
        {
            get { return xDisplacement; }
        }

        [SerializeField]
        private float yDisplacement = 4;

        public float YDisplacement
        {
            get { return yDisplacement; }
        }

        [SerializeField]
        private float yDisplacement2;

        public float YDisplacement2
        {
            get { return yDisplacement2; }
        }

        [SerializeField]
        private float displacementDuration = 1;
        public float DisplacementDuration
        {
            get { return displacementDuration; }
        }

        [SerializeField]
        private Vector3 startScale = Vector3.one;

        public Vector3 StartScale
        {
            get { return startScale; }
        }

        [SerializeField]
        private Vector3 endScale = Vector3.one;

        public Vector3 EndScale
        {
            get { return endScale; }
        }

        [SerializeField]
        private Color charColor;
        public Color CharColor
        {
            get { return charColor; }
        }
    }

    public string KeyName
    {
        get { return keyName; }
        set { keyName = value; }
    }

    public int Damage
    {
        get { return damage; }
        set
        {
            damage = value;
            damageTxt.text = damage.ToString();
        }
    }

    public bool StatusApplied
    {
        get { return statusApplied; }
        set
        {
            statusApplied = value;
        }
    }

    public Entity Entity
    {
        get { return entity; }
        set { entity = value; }
    }

    public Vector3 DmgPosition
    {
        get { return dmgPosition; }
        set { dmgPosition = value; }
    }

    public Element DmgElement
    {
        get { return dmgElement; }
        set { dmgElement = value; }
    }

    /// <summary>
    /// Stores only the sign: 5 becomes 1 (critical), -3 becomes -1 (weak) and 0 stays 0 (normal),
    /// which is why Initialize only switches on those three cases.
    /// </summary>
    public short Effectiveness
    {
        get { return effectiveness; }
        set { effectiveness = (short)(value > 0 ? 1 : value < 0 ? -1 : 0); }
    }

    public bool Bad
    {
        get { return bad; }
        set { bad = value; }
    }

    /// <summary>
    /// Entity must be set, since its position is read first. Targets are computed first, then the
    /// starting scale and color, then element styling, and only then do the tweens start.
    /// </summary>
    public void Initialize()
    {
        // entityDirection.x picks the drift side: with the entity at x=3 and the hit at x=1 it is
        // 2, so the popup drifts right; zero or negative drifts left.
        Vector3 finalMovement, entityFinalPosition, entityDirection = this.Entity.transform.position - this.DmgPosition;
        switch (this.Effectiveness)
        {
            // Weak hits are measured from the entity: the popup rises to entity.y + YDisplacement,
            // then moves to entity.y + YDisplacement2, and x ends at entity.x ± 2 × XDisplacement,
            // e.g. 3 + 2 × 1 = 5.
            case -1:
                finalMovement = entityFinalPosition = this.Entity.transform.position;
                entityFinalPosition.y += this.weakDamageSetting.YDisplacement;
                finalMovement.y += this.weakDamageSetting.YDisplacement2;
                finalMovement.x += (entityDirection.x > 0 ? 1 : -1) * 2 * this.weakDamageSetting.XDisplacement;
                break;
            // Critical hits are measured from the hit point instead, and the critical tween below
            // reads only finalMovement.
            case 1:
                finalMovement = entityFinalPosition = this.DmgPosition;
                finalMovement.y += this.criticalDamageSetting.YDisplacement;
                finalMovement.y += this.criticalDamageSetting.YDisplacement2;
                finalMovement.x += (entityDirection.x > 0 ? 1 : -1) * 2 * this.criticalDamageSetting.XDisplacement;
                break;
            default:
                finalMovement = entityFinalPosition = this.Entity.transform.position;
                entityFinalPosition.y += this.normalDamageSetting.YDisplacement;
                finalMovement.y += this.normalDamageSetting.YDisplacement2;
                finalMovement.x += (entityDirection.x > 0 ? 1 : -1) * 2 * this.normalDamageSetting.XDisplacement;
                break;
        }

        // Text color is reassigned in full each use, replacing the alpha that DOFade lowered the
        // last time this pooled object ran; Bad always takes precedence.
        switch (this.Effectiveness)
        {
            case -1:
                this.damageContainer.transform.localScale = this.weakDamageSetting.StartScale;
                this.damageTxt.color = this.Bad ? this.badColor : this.weakDamageSetting.CharColor;
                break;
            case 1:
                this.damageContainer.transform.localScale = this.criticalDamageSetting.StartScale;
                this.damageTxt.color = this.Bad ? this.badColor : this.criticalDamageSetting.CharColor;
                break;
            default:
                this.damageContainer.transform.localScale = this.normalDamageSetting.StartScale;
                this.damageTxt.color = this.Bad ? this.badColor : this.normalDamageSetting.CharColor;
                break;
        }

        // The background is hidden and reset to opaque white each time, because an earlier status
        // popup faded its alpha to 0.
        this.damageBackground.enabled = false;
        this.damageBackground.color = Color.white;

        // This runs after the effectiveness color, so a non-status FIRE, ICE or ELECTRIC hit swaps
        // in the element color; any other element keeps the effectiveness color.
        if (this.dmgElement != Element.NEUTRAL)
        {
            switch (this.DmgElement)
            {
                case Element.FIRE:
                    if (StatusApplied)
                    {
                        this.damageBackground.sprite = this.burningSetting.StateImg;
                        this.damageBackground.enabled = true;
                    }
                    else
                    {
                        this.damageTxt.color = this.Bad ? this.badColor : this.burningSetting.ElementColor;
                    }
                    break;

                case Element.ICE:
                    if (StatusApplied)
                    {
                        this.damageBackground.sprite = this.frostSetting.StateImg;
                        this.damageBackground.enabled = true;
                    }
                    else {
                        this.damageTxt.color = this.Bad ? this.badColor : this.frostSetting.ElementColor;
                    }
                    break;

                case Element.ELECTRIC:
                    if (StatusApplied)
                    {
                        this.damageBackground.sprite = this.paralizedSetting.StateImg;
                        this.damageBackground.enabled = true;
                    }
                    else {
                        this.damageTxt.color = this.Bad ? this.badColor : this.paralizedSetting.ElementColor;
                    }
                    break;
            }
        }

        this.transform.position = this.DmgPosition;
        float displacementDuration = Effectiveness > 0 ? this.criticalDamageSetting.DisplacementDuration : Effectiveness < 0 ? this.weakDamageSetting.DisplacementDuration : this.normalDamageSetting.DisplacementDuration;
        // The popup starts at the hit point. The horizontal tween spans the whole duration and its
        // completion calls Restore, so this tween ends the popup's life, and the other tweens are
        // timed to fit within it.
        this.transform.DOMoveX(finalMovement.x, displacementDuration).SetEase(Ease.OutCirc).OnComplete(this.Restore);
        switch (Effectiveness)
        {
            // Weak: a fast rise in the first quarter, then the scale change, final move and fade
            // share the remaining three quarters; status hits use sharper eases.
            case -1:
                this.transform.DOMoveY(entityFinalPosition.y, displacementDuration / 4f).SetEase(this.StatusApplied ? Ease.OutExpo : Ease.OutCubic).OnComplete(() =>
                {
                    this.damageContainer.transform.DOScale(this.weakDamageSetting.EndScale, displacementDuration * 3f / 4f);
                    this.transform.DOMoveY(finalMovement.y, displacementDuration * 3f / 4f).SetEase(this.StatusApplied ? Ease.InSine : Ease.Linear);
                    this.damageTxt.DOFade(0, displacementDuration * 3f / 4f).SetEase(Ease.InSine);
                });
                break;
            // Critical: the scale pops with an elastic ease for two thirds of the duration, and
            // only then does the number move and fade during the last third.
            case 1:
                this.damageContainer.transform.DOScale(this.criticalDamageSetting.EndScale, displacementDuration * 2f / 3f).OnComplete(() =>
                {
                    this.transform.DOMoveY(finalMovement.y, displacementDuration * 1f / 3f).SetEase(Ease.Linear);
                    this.damageTxt.DOFade(0, displacementDuration * 1f / 3f).SetEase(Ease.InQuint);
                }).SetEase(Ease.OutElastic);
                break;
            // Normal: the rise and the final move each take half the duration, while the scale
            // change and fade run across all of it.
            default:
                this.transform.DOMoveY(entityFinalPosition.y, displacementDuration / 2f).SetEase(this.StatusApplied ? Ease.OutExpo : Ease.OutCirc).OnComplete(() =>
                {
                    this.transform.DOMoveY(finalMovement.y, displacementDuration / 2f).SetEase(this.StatusApplied ? Ease.InSine : Ease.InCirc);
                });
                this.damageContainer.transform.DOScale(this.normalDamageSetting.EndScale, displacementDuration);
                this.damageTxt.DOFade(0, displacementDuration).SetEase(Ease.InQuint);
                break;
        }

        if (this.StatusApplied)
        {
            this.damageBackground.DOFade(0, displacementDuration).SetEase(Ease.InQuint);
        }

        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Called when the horizontal tween completes; hides the object and returns it under the same
    /// key used to create the pool.
    /// </summary>
    public void Restore()
    {
        this.gameObject.SetActive(false);
        GeneralPool.Instance.returnObject("NormalDamage", this);
    }
}
